/*
 * Spawns a wave of boulders spaced evenly along an ellipse around the volcano boss each time the
 * state loops or finishes, giving each boulder a random release delay. The orbit direction flips
 * with every wave. Live boulders are tracked through the static projectile death and out-of-bounds
 * events, and the state stays invalid while any tracked boulder remains. The event subscriptions
 * made in init are dropped when the level quits.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AIStateSpawnBoulders : AIStateProjectile
{
	[SerializeField] int m_boulder_spawn_count;
	[SerializeField] float m_radius_x;
	[SerializeField] float m_radius_y;
	[SerializeField] float m_orbit_period = 1.0f;
	[SerializeField] DynamicDifficultyFloat m_min_time_to_release;
	[SerializeField] DynamicDifficultyFloat m_max_time_to_release;

	List<ProjectileVolcanoBoulder> m_projectiles;
	EllipsePath m_orbit_path;
	bool m_orbit_clockwise;

	//-------------------------------------------------------------------------
	public override bool IsValid
	{
		// Keeps the state from being picked again until every boulder from the previous wave has
		// been removed by the listener below.
		get { return base.IsValid && m_projectiles.Count == 0; }
	}

	//-------------------------------------------------------------------------
	public override void init( WorldObjectEnemy enemy )
	{
		base.init( enemy );

		// Assumes the enemy is a WorldObjectBossVolcano, because the cast result is used without a
		// null check.
		WorldObjectBossVolcano volcano = Enemy as WorldObjectBossVolcano;
		// The serialized radii are scaled by 0.75, so m_radius_x = 4 gives an ellipse radius of 3.
		m_orbit_path = new EllipsePath { Center = volcano.BoulderOrbitCenter, RadiusX = m_radius_x * 0.75f, RadiusY = m_radius_y * 0.75f };
		m_projectiles = new List<ProjectileVolcanoBoulder>( m_boulder_spawn_count );

		// These are static events, so this state hears about every projectile and must filter for
		// its own boulders.
		ProjectileBase.on_projectile_murder_event += on_projectile_murder_or_out_of_bounds_listener;
		ProjectileBase.on_projectile_out_of_bounds_event += on_projectile_murder_or_out_of_bounds_listener;
		LevelManager.on_level_quit_event += on_level_quit_listener;
	}

	//-------------------------------------------------------------------------
	public override List<DynamicDifficultyFloat> fetch_dynamic_difficulty_floats()
	{
		List<DynamicDifficultyFloat> floats = base.fetch_dynamic_difficulty_floats();

		floats.Add( m_min_time_to_release );
		floats.Add( m_max_time_to_release );

		return floats;
	}

	//-------------------------------------------------------------------------
	protected override void on_loop()
	{
		spawn_projectiles();
	}

	//-------------------------------------------------------------------------
	protected override void on_finished()
	{
		spawn_projectiles();
	}

	//-------------------------------------------------------------------------
	void spawn_projectiles()
	{
		if ( m_launcher_data == null )
		{
			return;
		}

		for ( int i = 0; i < m_boulder_spawn_count; ++i )
		{
			// With 4 boulders this gives 0, 0.25, 0.5 and 0.75, so the positions spread evenly and
			// never reach 1. A count of 0 skips the loop.
			float percent_position = (float)i / m_boulder_spawn_count;
			Vector3 world_position = m_orbit_path.evaluate( percent_position );

			// The launcher data must spawn a ProjectileVolcanoBoulder, because the cast result is
			// used directly.
			ProjectileVolcanoBoulder projectile = ProjectileManager.Instance.spawn( m_launcher_data, world_position, SpawnSource.Normal ) as ProjectileVolcanoBoulder;

			float time_to_release = UnityEngine.Random.Range( m_min_time_to_release.Value, m_max_time_to_release.Value );
			projectile.set_orbit( m_orbit_path, percent_position, m_orbit_period, time_to_release, m_orbit_clockwise );
			m_projectiles.Add( projectile );
		}

		// Each following wave orbits in the opposite direction.
		m_orbit_clockwise = !m_orbit_clockwise;
	}

	//-------------------------------------------------------------------------
	void on_projectile_murder_or_out_of_bounds_listener( ProjectileBase projectile )
	{
		ProjectileVolcanoBoulder boulder = projectile as ProjectileVolcanoBoulder;
		if ( boulder == null )
		{
			return;
		}

		// Boulders from other states or enemies are ignored.
		if ( !m_projectiles.Contains( boulder ) )
		{
			return;
		}

		m_projectiles.Remove( boulder );
	}

	//-------------------------------------------------------------------------
	void on_level_quit_listener( LevelQuitSource source )
	{
		m_orbit_path = null;
		if ( m_projectiles != null )
		{
			m_projectiles.Clear();
		}

		// Unsubscribing stops the static events from calling back into this state after the level
		// ends.
		ProjectileBase.on_projectile_murder_event -= on_projectile_murder_or_out_of_bounds_listener;
		ProjectileBase.on_projectile_out_of_bounds_event -= on_projectile_murder_or_out_of_bounds_listener;
		LevelManager.on_level_quit_event -= on_level_quit_listener;
	}
}
