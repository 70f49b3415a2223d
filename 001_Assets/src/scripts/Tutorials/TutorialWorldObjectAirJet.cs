/// <summary>
/// Shows a one-time tutorial for the air jet world object. register subscribes two listeners unless
/// the tutorial is already completed. The check runs after the level objective popup closes or any
/// tutorial is dismissed. The tutorial shows only when an air jet is spawned and the UI is free.
/// </summary>
public class TutorialWorldObjectAirJet : TutorialBase {
    #region Static

    public static void register() {
        if (MonoBehaviourSingleton<TutorialManager>.Instance.has_completed_tutorial<TutorialWorldObjectAirJet>()) {
            return;
        }

        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event += on_tutorial_dismiss_listener;
    }

    private static void on_popup_dismiss_listener(PopupBase popup) {
        // Other popup types are ignored, so the check waits for the level objective popup to
        // close.
        if (popup is PopupLevelObjective) {
            unsubscribe_and_show();
        }
    }

    private static void on_tutorial_dismiss_listener(TutorialBase tutorial) {
        unsubscribe_and_show();
    }

    private static void unsubscribe_and_show() {
        if (!MonoBehaviourSingleton<WorldObjectManager>.Instance.is_spawned(WorldObjectType.AirJet)) {
            return;
        }

        if (TutorialBase.is_ui_busy()) {
            return;
        }

        // Listeners are removed only after both checks pass; a failed check leaves them subscribed
        // for the next event.
        PopupBase.on_popup_dismiss_event -= on_popup_dismiss_listener;
        TutorialBase.on_tutorial_dismiss_event -= on_tutorial_dismiss_listener;

        MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial<TutorialWorldObjectAirJet>();
    }

    #endregion
}
