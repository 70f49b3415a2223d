/*
 * Locates the highlighted widget in the level-ready popup by the shared power-up type.
 */
using UnityEngine;


public abstract class TutorialPowerUpPreLevel : TutorialPowerUpPre
{
    protected override Transform fetch_widget_transform()
    {
        return MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelReady>().get_widget_transform(s_player_resource_type);
    }
}
