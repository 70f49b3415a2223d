/*
 * Shows the daily-gift map-button tutorial once the map screen is active, the button is visible
 * and no popup or tutorial is busy. register subscribes three triggers unless the tutorial is
 * done, and each trigger calls unsubscribe_and_show, which drops all three subscriptions only
 * after its checks pass.
 */
using UnityEngine;

public class TutorialDailyGift : TutorialScreenMapButton
{
	public static void register()
	{
		if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialDailyGift>())
		{
			return;
		}

		PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
		ScreenMap.on_button_refresh_event += on_button_refresh_listener;
		TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
	}

	protected override Transform fetch_widget_transform()
	{
		return MonoBehaviourSingleton<ScreenManager>.Instance.@get<ScreenMap>().TransformDailyGift;
	}

	static void on_button_refresh_listener()
	{
		unsubscribe_and_show();
	}

	static void on_popup_dismiss_listener(PopupBase popup)
	{
		unsubscribe_and_show();
	}

	static void on_tutorial_dismiss_listener(TutorialBase tutorial)
	{
		unsubscribe_and_show();
	}

	static void unsubscribe_and_show()
	{
		if (!MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>())
		{
			return;
		}

		// bail if the button is not being displayed (e.g. - player not unlocked)
		if (!MonoBehaviourSingleton<ScreenManager>.Instance.@get<ScreenMap>().TransformDailyGift.gameObject.activeSelf)
		{
			// Failing any check keeps the listeners, so a later trigger retries.
			return;
		}

		// Screens are not counted here, so the map screen itself does not block the tutorial.
		if (is_ui_busy())
		{
			return;
		}

		PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
		ScreenMap.on_button_refresh_event -= on_button_refresh_listener;
		TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

		// The listeners are already removed, so when this variable is off the tutorial is never
		// retried.
		if (!ABVariables.DAILY_GIFT_TUTORIAL.Value)
		{
			return;
		}

		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialDailyGift>();
    }
}
