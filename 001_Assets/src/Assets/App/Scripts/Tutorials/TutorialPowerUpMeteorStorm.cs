/*
 * Shows the meteor storm tutorial over the level-ready popup. It checks when that popup appears,
 * and again whenever a pre-level power-up tutorial is dismissed, so it can follow one that was
 * already showing. The power-up must be unlocked and owned, and no tutorial may be active. On
 * success both listeners are dropped and the shared resource type is set for the widget lookup.
 */
using UnityEngine;


public class TutorialPowerUpMeteorStorm : TutorialPowerUpPreLevel
{
    static PlayerResourceType POWER_UP_TYPE = PlayerResourceType.PowerUpMeteorStorm;


    /** Static */
    public static void register()
    {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialPowerUpMeteorStorm>())
            return;

        PopupBase.on_popup_show_event += on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }


    /** Events */
    static void on_popup_show_listener(PopupBase popup)
    {
        if (popup is PopupLevelReady)
            unsubscribe_and_show();
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialPowerUpPreLevel)
            unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        PowerUpBase power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(POWER_UP_TYPE);
        if (!power_up.IsUnlocked)
            return;

        if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(power_up.PlayerResourceType, 1))
            return;

        // Prevents stacking on another tutorial; the pre-level dismissal listener retries
        // afterward.
        if (MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
            return;

        PopupBase.on_popup_show_event -= on_popup_show_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        s_player_resource_type = POWER_UP_TYPE;
        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialPowerUpMeteorStorm>();
    }
}
