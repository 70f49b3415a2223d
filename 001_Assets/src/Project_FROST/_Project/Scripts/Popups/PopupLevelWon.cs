/*
 * Closing the won popup chains straight into PopupLevelComplete.
 */
using UnityEngine;

public class PopupLevelWon : PopupTimed
{
    protected override void on_dismiss_start()
    {
        base.on_dismiss_start();
        MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLevelComplete>().show();
    }
}
