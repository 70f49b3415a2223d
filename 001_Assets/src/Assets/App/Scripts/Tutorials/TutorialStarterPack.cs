/*
 * Shows the starter pack tutorial on the map screen once its button is visible. register listens
 * to popup dismissals, map button refreshes and tutorial dismissals, and each reruns the same
 * checks. The first pass with the map active, the button shown and no UI busy removes all three
 * listeners. Only then is the STARTER_PACK_TUTORIAL flag read.
 */
using UnityEngine;


public class TutorialStarterPack : TutorialScreenMapButton
{
    /** Static */
    public static void register()
    {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialStarterPack>())
            return;

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ScreenMap.on_button_refresh_event += on_button_refresh_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }


    /** Interactions */
    protected override Transform fetch_widget_transform()
    {
        return MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().TransformStarterPack;
    }

    
    /** Events */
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
            return;

        // An inactive button is skipped; a later button refresh reruns the check.
        if (!MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().TransformStarterPack.gameObject.activeSelf)
            return;

        if(is_ui_busy())
            return;

        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ScreenMap.on_button_refresh_event -= on_button_refresh_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // The listeners are already removed, so a false flag ends the wait without showing
        // anything until register runs again.
        if(!ABVariables.STARTER_PACK_TUTORIAL.Value)
            return;

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialStarterPack>();
    }
}
