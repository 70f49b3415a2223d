/*
 * Waits for a moment to show the lightning ball pre-launch tutorial. register subscribes to popup
 * and tutorial dismissals, and each dismissal reruns the checks in unsubscribe_and_show. When
 * every check passes, both listeners are removed and the shared resource type is set before
 * showing, so the inherited widget lookup finds the right toast entry.
 */
using UnityEngine;


public class TutorialPowerUpLightningBall : TutorialPowerUpPreLaunch
{
    const PlayerResourceType POWER_UP_TYPE = PlayerResourceType.PowerUpLightningBall;


    /** Static */
    public static void register()
    {
        // A finished tutorial subscribes nothing, so it is never retriggered.
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialPowerUpLightningBall>())
            return;

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }


    /** Events */
    static void on_popup_dismiss_listener(PopupBase popup)
    {
        if (popup is PopupPowerUpUnlocked)
            unsubscribe_and_show();
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        // Gesture tutorial dismissals are ignored; any other tutorial dismissal triggers a check.
        if (tutorial is TutorialInputGesture)
            return;

        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        PowerUpBase power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpLightningBall);
        if (!power_up.IsUnlocked)
            return;

        if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(power_up.PlayerResourceType, 1))
            return;

        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
            return;

        if (is_ui_busy())
            return;

        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        s_player_resource_type = PlayerResourceType.PowerUpLightningBall;
        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialPowerUpLightningBall>();
    }
}
