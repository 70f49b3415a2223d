/*
 * Shows the magic missile tutorial at the first chance after the power-up is unlocked, while a
 * level is loaded and no UI is busy. Unlocked-popup dismissals and non-gesture tutorial dismissals
 * each trigger the check. A passing check removes both listeners so it fires once, and dismissing
 * the tutorial suppresses the unlocked popup for this power-up.
 */
using UnityEngine;


public class TutorialPowerUpMagicMissile : TutorialBase
{
    static PlayerResourceType POWER_UP_TYPE = PlayerResourceType.PowerUpMagicMissile;


    /** Static */
    public static void register()
    {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialPowerUpMagicMissile>())
            return;

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }


    /** Tutorials */
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        // Runs after the base dismiss work, marking this power-up's unlocked popup as suppressed.
        PopupPowerUpUnlocked.set_suppressed(POWER_UP_TYPE);
    }


    /** Events */
    static void on_popup_dismiss_listener(PopupBase popup)
    {
        if (popup is PopupPowerUpUnlocked)
            unsubscribe_and_show();
    }

    static void on_tutorial_dismiss_listener(TutorialBase tutorial)
    {
        if (tutorial is TutorialInputGesture)
            return;

        unsubscribe_and_show();
    }

    static void unsubscribe_and_show()
    {
        PowerUpBase power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(POWER_UP_TYPE);
        // Unlike the pre-launch check, no owned amount is required here.
        if (!power_up.IsUnlocked)
            return;

        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
            return;

        if (is_ui_busy())
            return;

        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialPowerUpMagicMissile>();
    }
}
