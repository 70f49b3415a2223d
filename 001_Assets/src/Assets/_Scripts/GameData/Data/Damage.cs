/*
 * Damage event payload; the position and direction vectors are null when not supplied.
 */
using UnityEngine;

public struct DamageEventData
{
	public MonoBehaviour Victim;
	public MonoBehaviour Culprit;

	public DamageType DamageType;
	public int Amount;
	public int HPDelta;

	public Vector2? Direction;
	public Vector2? Normal;
	public Vector2? ContactPoint;
}
