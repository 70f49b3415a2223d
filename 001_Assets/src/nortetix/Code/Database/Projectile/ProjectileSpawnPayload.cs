/*
 * Bundles what a projectile needs at spawn. The constructor takes type and homing from a launcher
 * and resolves its difficulty-scaled speed and status duration to plain floats at that moment.
 */
using UnityEngine;

public struct ProjectileSpawnPayload
{
	public ProjectileType			ProjectileType;
	public ProjectileHomingType		HomingType;
	public SpawnSource				Source;
	public Vector3					Origin;
	public Vector2					Direction;
	public Quaternion				Rotation;
	public Transform				Target;
	public float					Speed;
	public float                    StatusEffectDuration;

	public ProjectileSpawnPayload(ProjectileLauncherData launcher_data, Vector3 origin_position, SpawnSource source)
	{
		ProjectileType = launcher_data.ProjectileType;
		HomingType = launcher_data.ProjectileHomingType;
		Source = source;
		Origin = origin_position;
		// Defaults to straight down, with no rotation and no target.
		Direction = new Vector2(0.0f, -1.0f);
		Rotation = Quaternion.identity;
		Target = null;
		Speed = launcher_data.ProjectileSpeed.Value;
		StatusEffectDuration = launcher_data.StatusEffectDuration.Value;
	}
}
