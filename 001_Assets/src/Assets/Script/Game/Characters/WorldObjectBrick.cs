/*
 * Marks a world object as a brick by reporting the Brick type.
 */
using UnityEngine;

public class WorldObjectBrick : WorldObjectBase
{
	public override WorldObjectType WorldObjectType { get { return WorldObjectType.Brick; } }
}
