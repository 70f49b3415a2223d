/// <summary>
/// Shows a one-time tutorial pointing at the Tapjoy widget on the map screen. register subscribes
/// three static listeners unless the tutorial is already completed. Any popup dismissal, map button
/// refresh or tutorial dismissal runs the same check. Once the map is active, the widget is visible
/// and the UI is not busy, the listeners are removed and the tutorial is shown if its AB flag
/// allows. Clicking the widget dismisses the tutorial.
/// </summary>
public class TutorialTapjoy : TutorialScreenMapButton {
    #region Static

    public static void register() {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialTapjoy>()) {
            return;
        }

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        ScreenMap.on_button_refresh_event += on_button_refresh_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    protected override UnityEngine.Transform fetch_widget_transform() {
        return MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().TransformTapjoy;
    }

    protected override void setup_listeners() {
        base.setup_listeners();

        // This is added on top of the base listeners, and the handler removes itself on the first
        // click, so later clicks do not call dismiss again.
        ScreenMap.on_tapjoy_clicked_event += on_tapjoy_clicked_listener;
    }

    private void on_tapjoy_clicked_listener() {
        ScreenMap.on_tapjoy_clicked_event -= on_tapjoy_clicked_listener;

        // dismiss this tutorial
        dismiss();
    }

    private static void on_button_refresh_listener() {
        unsubscribe_and_show();
    }

    private static void on_popup_dismiss_listener(PopupBase popup) {
        unsubscribe_and_show();
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        // When any check here fails, the listeners stay subscribed, so the next qualifying event
        // retries.
        if (!MonoBehaviourSingleton<ScreenManager>.Instance.is_active<ScreenMap>()) {
            return;
        }

        // only works if tapjoy widget is visible
        if (!MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().TransformTapjoy.gameObject.activeSelf) {
            return;
        }

        // check is ui busy
        if (TutorialBase.is_ui_busy()) {
            return;
        }

        // Unsubscribing happens before the AB flag check, so with the flag off the tutorial is not
        // offered again until register runs again.
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        ScreenMap.on_button_refresh_event -= on_button_refresh_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        // check to see if enabled
        if (!ABVariables.TAPJOY_TUTORIAL.Value) {
            return;
        }

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialTapjoy>();
    }

    #endregion
}
