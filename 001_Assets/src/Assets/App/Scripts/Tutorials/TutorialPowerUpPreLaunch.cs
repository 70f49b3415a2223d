/*
 * Locates the highlighted widget in the pre-launch toast by the shared power-up type.
 */
using UnityEngine;


public abstract class TutorialPowerUpPreLaunch : TutorialPowerUpPre
{
    protected override Transform fetch_widget_transform()
    {
        return UIManager.Toaster.ToastPowerUpPreLaunch.get_widget_transform(s_player_resource_type);
    }
}
