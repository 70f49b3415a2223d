/*
 * Level ball flyoff that, once the base finish succeeds, broadcasts its icon's world position with
 * z set to zero through a static event.
 */
using System;
using UnityEngine;

public class FlyoffScreenLevelBall : FlyoffBase
{
	public static event Action<Vector3> on_flyoff_screen_level_ball_finished_event;

	protected override bool on_finished()
	{
		if (!base.on_finished())
		{
			return false;
		}

		Vector3 position = m_icon.transform.world_position();
		position.z = 0.0f;

		if (on_flyoff_screen_level_ball_finished_event !=null)
		{
			on_flyoff_screen_level_ball_finished_event(position);
		}

		return true;
	}
}
