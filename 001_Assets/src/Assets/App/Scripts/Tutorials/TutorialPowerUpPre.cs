/*
 * Base for power-up highlight tutorials that close when any power-up is toggled and then suppress
 * the unlocked popup for the stored type.
 */
using UnityEngine;


public abstract class TutorialPowerUpPre : TutorialInteractionHighlight 
{
    /// <summary>
    /// Static, so all subclasses share one value; subclasses set it right before showing.
    /// </summary>
    protected static PlayerResourceType s_player_resource_type = PlayerResourceType.Invalid;


    /** Tutorials */
    protected override void on_show_start()
    {
        base.on_show_start();
        PowerUpManager.on_power_up_toggled_event += on_power_up_toggled_listener;
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        PopupPowerUpUnlocked.set_suppressed(s_player_resource_type);
    }


    /** Events */
    void on_power_up_toggled_listener(PowerUpBase power_up, bool queued)
    {
        PowerUpManager.on_power_up_toggled_event -= on_power_up_toggled_listener;
        dismiss();
    }
}
