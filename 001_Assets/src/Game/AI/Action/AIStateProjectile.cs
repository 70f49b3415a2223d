/*
 * An AI state that fires a projectile from the enemy using the ProjectileLauncherData on the same
 * object. It fires once on each loop and once more on finish. It also adds the launcher's
 * difficulty-tuned values to the ones the base state reports.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( ProjectileLauncherData ) )]
public class AIStateProjectile : AIStateBase
{
	[SerializeField] bool m_use_visual_position;

	protected ProjectileLauncherData m_launcher_data;

	//-------------------------------------------------------------------------
	public override List<DynamicDifficultyFloat> fetch_dynamic_difficulty_floats()
	{
		List<DynamicDifficultyFloat> floats = new List<DynamicDifficultyFloat>();
		floats = base.fetch_dynamic_difficulty_floats();

		// Difficulty values may be requested before Awake has cached the launcher data, so it is
		// looked up here when still missing.
		if ( m_launcher_data == null )
		{
			m_launcher_data = GetComponent<ProjectileLauncherData>();
		}

		if ( m_launcher_data != null )
		{
			floats.AddRange( m_launcher_data.fetch_dynamic_dificulty_floats() );
		}

		return floats;
	}

	//-------------------------------------------------------------------------
	protected override void on_loop()
	{
		if ( m_launcher_data != null )
		{
			Enemy.launch_projectile( m_launcher_data, m_use_visual_position );
		}
	}

	//-------------------------------------------------------------------------
	protected override void on_finished()
	{
		if ( m_launcher_data != null )
		{
			Enemy.launch_projectile( m_launcher_data, m_use_visual_position );
		}
	}

	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// Cached once here so on_loop and on_finished can skip GetComponent on every shot.
		m_launcher_data = GetComponent<ProjectileLauncherData>();
	}
}
