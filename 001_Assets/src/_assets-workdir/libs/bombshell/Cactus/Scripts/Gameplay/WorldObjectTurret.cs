/*
 * Fires projectiles from its launcher data on a repeating timer. After spawning, the first shot
 * waits a random fraction of the launch delay, so turrets with the same settings do not fire in
 * step; each later shot waits the full delay. Shots fire only while the ball is in play, and
 * rescheduling stops once the turret has no HP left unless it is invulnerable.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ProjectileLauncherData))]
public class WorldObjectTurret : WorldObjectActive
{
	public override WorldObjectType	WorldObjectType			 		{ get { return WorldObjectType.Turret; } }
	
	public 		ProjectileLauncherData ProjectileLauncherData		{ get { return m_projectile_launcher_data; } }
	
	private ProjectileLauncherData	m_projectile_launcher_data;
	private float					m_launch_timer;
	
	protected override void on_spawned()
	{
		base.on_spawned();
		
		// Launcher data is set only when apply_sub_class_data succeeded; without it, no timer
		// starts.
		if (m_projectile_launcher_data == null)
		{
			return;
		}
		
		m_launch_timer = Random.Range(0.0f, m_projectile_launcher_data.LaunchDelay.Value);
		
		GameHelper.wait_while_paused(this, launch_projectile, m_launch_timer, false);
	}
	
	protected override bool apply_sub_class_data(WorldObjectSaveData data)
	{
		if (!data.ProjectileData.IsValid)
			return false;
		
		m_projectile_launcher_data = GetComponent<ProjectileLauncherData>();
		
		m_projectile_launcher_data.apply_data(data.ProjectileData);
		
		return true;
	}
	
	protected override void fetch_dynamic_dificulty_floats()
	{
		base.fetch_dynamic_dificulty_floats();
		
		DynamicDifficultyFloats.AddRange(m_projectile_launcher_data.fetch_dynamic_dificulty_floats());
	}
	
	protected override void on_activate()
	{
		MonoBehaviourSingleton<ProjectileManager>.Instance.spawn(m_projectile_launcher_data,
																 Position,
																 SpawnSource.Normal);
	}
	
	private void launch_projectile()
	{
		if (Vitality != Vitality.Invulnerable && CurrentHP <= 0)
		{
			return;
		}
		
		if (MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.InPlay)
		{
			activate();
			
			m_launch_timer = m_projectile_launcher_data.LaunchDelay.Value;
		}
		
		// When the ball is not in play, the current interval is simply retried.
		GameHelper.wait_while_paused(this, launch_projectile, m_launch_timer, false);
	}
}
