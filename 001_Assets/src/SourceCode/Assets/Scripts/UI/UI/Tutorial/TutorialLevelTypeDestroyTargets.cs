/*
 * Shows the destroy-targets tutorial on a DestroyTargets level after the objective popup or
 * another tutorial closes, provided treasure chests exist and the UI is free. The triggers stay
 * subscribed until every check passes, so later dismissals retry.
 */
using UnityEngine;


public class TutorialLevelTypeDestroyTargets : TutorialBase
{
	/// <summary>
	/// The world-object type counted before the tutorial may show.
	/// </summary>
	const WorldObjectType WORLD_OBJECT_TYPE = WorldObjectType.TreasureChest;

	public static void register()
	{
		if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialLevelTypeDestroyTargets>())
		{
			return;
		}

		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

	static void on_popup_dismiss_listener(PopupBase popup)
	{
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
		if (LevelManager.Instance.CurrentLevelDefinition == null ||
			LevelManager.Instance.CurrentLevelDefinition.LevelType != LevelType.DestroyTargets)
		{
			return;
		}

		// the destroy targets tutorial involves treasure chests - if there are none active
		// then we cant show the tutorial
		if (WorldObjectManager.Instance.get_world_objects(WORLD_OBJECT_TYPE).Count == 0)
		{
			return;
		}

		if (is_ui_busy())
		{
			return;
		}

		// Unsubscribing only here makes the tutorial show once per registration.
		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialLevelTypeDestroyTargets>();
    }
}
