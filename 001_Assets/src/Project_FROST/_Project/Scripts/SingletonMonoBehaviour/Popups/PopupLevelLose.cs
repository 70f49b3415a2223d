/*
 * A lost level plays the game-over music, and closing the popup opens PopupLevelFailed.
 */
using UnityEngine;

public class PopupLevelLose : PopupTimed
{
    protected override void on_show_start()
    {
        base.on_show_start();
        MonoBehaviourSingleton<SoundManager>.Instance.play_music(SoundType.MusicGameOver00);
    }

    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelFailed>().show();
    }
}
