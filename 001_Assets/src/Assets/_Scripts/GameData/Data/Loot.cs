/*
 * Loot event payload: the loot, its resource changes and optional positions.
 */
using UnityEngine;
using System.Collections.Generic;

public struct LootEventData
{
	public LootBase Loot;
	public List<PlayerResourceChangeData> PlayerResources;
	
	public Vector3? WorldPosition;
	public Vector3? ScreenPosition;
}
