/*
 * Teaches the aim and movement gestures on the first level, index 0, after the level objective
 * popup or another tutorial closes. register subscribes those triggers, and unsubscribe_and_show
 * shows the tutorial once the UI is free. While it is shown, ball-state and pause events call
 * refresh, which shows both displays only while the ball awaits launch and the world is not
 * paused. Once the ball is in play, refresh destroys the aim display, unsubscribes and dismisses.
 */
using UnityEngine;

public class TutorialInputGesture : TutorialBase
{
	[SerializeField] GameObject m_display_aim;
	[SerializeField] GameObject m_display_movement;

	public static void register()
	{
		if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialInputGesture>())
		{
			return;
		}

		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

	protected override void setup_listeners()
	{
		base.setup_listeners();

		BallManager.on_ball_state_changed_event += on_ball_state_change_listener;
		Main.on_world_pause_event += on_world_pause_listener;
		Main.on_world_unpause_event += on_world_unpause_listener;
	}

	void refresh()
	{
		BallState state = BallManager.Instance.BallState;

		if (state == BallState.InPlay)
		{
			// Once the ball is launched, the aim display is no longer needed and is removed before
			// the visibility update below.
			GameHelper.destroy(m_display_aim);
		}

		// Example: with the ball pending launch and the world paused, both displays are hidden
		// until the world unpauses.
		NGUITools.SetActive(m_display_aim, 
			state == BallState.PendingLaunch && !Main.IsWorldPaused);
		NGUITools.SetActive(m_display_movement,
			state == BallState.PendingLaunch && !Main.IsWorldPaused);

		// once the ball is launched, future states do not require this tutorial
		if (state == BallState.InPlay)
		{
			BallManager.on_ball_state_changed_event -= on_ball_state_change_listener;
			Main.on_world_pause_event -= on_world_pause_listener;
			Main.on_world_unpause_event -= on_world_unpause_listener;

			dismiss();
		}
	}

	void on_ball_state_change_listener(BallState ball_state)
	{
		refresh();
	}

	void on_world_pause_listener()
	{
		refresh();
	}

	void on_world_unpause_listener()
	{
		refresh();
	}

	static void on_popup_dismiss_listener(PopupBase popup)
	{
		// Waits until the destroy-all tutorial is completed, so the two do not compete after the
		// objective popup.
		if (!MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialLevelTypeDestroyAll>())
		{
			return;
		}

		if (popup is PopupLevelObjective)
		{
			unsubscribe_and_show();
		}
	}

	static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		unsubscribe_and_show();
	}

	static void unsubscribe_and_show()
	{
		// A null definition or any index above 0 stops here, so only the first level shows the
		// tutorial.
		if (LevelManager.Instance.CurrentLevelDefinition == null ||
			LevelManager.Instance.CurrentLevelDefinition.Index > 0)
		{
			return;
		}

		if (is_ui_busy())
		{
			return;
		}

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialInputGesture>();
    }
}
