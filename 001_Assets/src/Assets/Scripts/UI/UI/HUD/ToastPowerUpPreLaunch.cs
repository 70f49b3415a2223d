using UnityEngine;

using System;
using System.Collections.Generic;

public class ToastPowerUpPreLaunch : ToastBase
{
	[SerializeField] Transform m_widget_power_up_parent;

	List<PowerUpBase> m_power_ups;
	WidgetPowerUp[] m_widgets_power_up;

	public void show()
	{
		// initialize on-demand
		if (m_widgets_power_up == null)
		{
			init();
		}

		// make sure the toast should be displayed
		if (!m_power_ups[0].IsUnlocked)
		{
			return;
		}

		NGUITools.SetActive(gameObject, true);

		for (int i = 0; i < m_widgets_power_up.Length; i++)
		{
			if (m_power_ups.is_index_valid(i))
			{
				m_widgets_power_up[i].populate(m_power_ups[i]);
			}
			else
			{
				NGUITools.SetActive(m_widgets_power_up[i], false);
			}
		}

		// stop any existing coroutines
		StopAllCoroutines();

		// play the show animation
		play_tweens();
	}

	public Transform get_widget_transform(PlayerResourceType player_resource_type)
	{
		WidgetPowerUp match = Array.Find(m_widgets_power_up,
			x => x.PowerUp.PlayerResourceType == player_resource_type);

		return match == null ? null : match.transform;
	}

	void init()
	{
		m_widgets_power_up = m_widget_power_up_parent.get_sorted_components_in_direct_children<WidgetPowerUp>();

		// cache a sorted list of 'pre launch' powerups
		// note - we ignore player resource type here to ensure power up progress returns true
		// once all *pre launch* power ups have been unlocked
		m_power_ups = MonoBehaviourSingleton<PowerUpManager>.Instance.PowerUps.FindAll(
			x => x.PowerUpActivationType == PowerUpActivationType.PreLaunch);

		m_power_ups.Sort((x, y) => x.RequiredProgressionIndex.CompareTo(y.RequiredProgressionIndex));
	}

	void on_ball_state_changed_listener(BallState state)
	{
		// bail if we are between levels
		if (LevelManager.Instance.CurrentLevel == null)
		{
			return;
		}

		if (state == BallState.PendingLaunch)
		{
			show();
		}
		else
		{
			dismiss();
		}
	}

	void on_ball_trajectory_toggled_listener(bool enabled)
	{
		// bail if we are between levels
		if (LevelManager.Instance.CurrentLevel == null)
		{
			return;
		}

		if (enabled)
		{
			dismiss();
		}
		else
		{
			show();
		}
	}

	void on_level_celebration_start_listener()
	{
		dismiss();
	}

	//
	// ui
	//


	protected override void Awake()
	{
		base.Awake();

		BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
		BallTrajectory.on_ball_trajectory_toggled_event += on_ball_trajectory_toggled_listener;
		LevelCelebration.on_level_celebration_start_event += on_level_celebration_start_listener;
	}
}
