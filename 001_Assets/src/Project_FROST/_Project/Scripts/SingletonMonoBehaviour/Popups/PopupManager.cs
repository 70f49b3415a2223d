/*
 * Owns every popup. Each popup type is instantiated on first request under one root and cached,
 * and a stack of shown popups is driven by the show and dismiss events from PopupBase. Showing a
 * new popup tombstones the current top, dismissing one re-shows the popup below it, and a faded
 * background stays on while the stack is non-empty. It also runs incentivized ad and offer-wall
 * redirects: it dismisses all popups, checks connectivity, and pauses the world behind a spinner
 * until a reward, failure or resume event or a timeout. The result then goes to the requesting UI
 * or into pending popup flags. Many game events set pending flags that show_pending_popups acts on
 * once nothing else is active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : MonoBehaviourSingleton<PopupManager>
{
    /// <summary>
    /// Records whether the premium-currency sale popup was seen for the current sale. The
    /// SaveSystem calls below use the same text as a literal.
    /// </summary>
    private const string POPUP_SALE_CURRENCY_PREMIUM_VIEWED_SAVE_KEY = "PopupManager::PopupSaleCurrencyPremiumViewed";

    [SerializeField]
    private Transform m_popups_root;

    [SerializeField]
    private UISprite m_loading_spinner;

    /// <summary>
    /// Seconds the spinner waits for an ad result before giving up, counted down by Time.deltaTime
    /// once per fixed update.
    /// </summary>
    [SerializeField]
    private float m_web_redirect_timeout;

    /// <summary>
    /// One cached instance per popup type, filled only by instantiate_popup.
    /// </summary>
    private Dictionary<Type, PopupBase> m_popups = new Dictionary<Type, PopupBase>();

    /// <summary>
    /// Shown popups in show order, with the last entry on top. Only the show and dismiss listeners
    /// change it.
    /// </summary>
    private List<PopupBase> m_popup_stack = new List<PopupBase>();

    private bool m_pending_popups_coroutine_active;

    /// <summary>
    /// UI that started the current redirect. It gets the result at most once and is then cleared.
    /// </summary>
    private UIBase m_web_redirect_requester;

    /// <summary>
    /// True while web_redirect_timeout_coroutine waits. Reward, failure and resume events clear it
    /// to end the wait early.
    /// </summary>
    private bool m_waiting_for_web_redirect;

    public T get<T>() where T : PopupBase
    {
        PopupBase value = null;
        // A missed lookup instantiates the popup, and this can still return null if the prefab
        // cannot be created.
        if (!m_popups.TryGetValue(typeof(T), out value))
        {
            value = instantiate_popup<T>();
        }
        return value as T;
    }

    public bool is_active<T>() where T : PopupBase
    {
        return MonoBehaviourSingleton<UIManager>.Instance.is_active<T>(m_popups_root);
    }

    public bool is_any_active()
    {
        foreach (PopupBase popup in m_popup_stack)
        {
            if (popup.IsShowing)
            {
                return true;
            }
        }
        // Falls back to UIManager's check under the popup root, so a popup active there counts
        // even when no stacked popup reports IsShowing.
        return is_active<PopupBase>();
    }

    public PopupBase debug_get_top_popup()
    {
        // Always null outside debug builds.
        if (!Debug.isDebugBuild)
        {
            return null;
        }
        if (m_popup_stack.Count == 0)
        {
            return null;
        }
        return m_popup_stack[m_popup_stack.Count - 1];
    }

    /// <summary>
    /// Acts only on the top popup. The requester is passed through so enabling and disabling are
    /// tracked per caller. Returns false when the stack is empty.
    /// </summary>
    public bool toggle_input_top_popup(MonoBehaviour requester, bool enable)
    {
        if (m_popup_stack.Count > 0)
        {
            PopupBase popupBase = m_popup_stack[m_popup_stack.Count - 1];
            if (enable)
            {
                popupBase.enable_input(requester);
            }
            else
            {
                popupBase.disable_input(requester);
            }
            return true;
        }
        return false;
    }

    public void web_redirect(UIBase requester, WebRedirectDestination destination, WebRedirectSource source)
    {
        // While the ad system is busy, the request is dropped without storing the requester.
        if (AdSystem.IsBusy)
        {
            return;
        }
        m_web_redirect_requester = requester;
        Main.LastWebRedirectDestination = destination;
        Main.LastWebRedirectSource = source;
        if (destination == WebRedirectDestination.Tapjoy)
        {
            StartCoroutine(prep_for_web_redirect(show_tapjoy));
        }
        else if (destination == WebRedirectDestination.VideoProvider)
        {
            StartCoroutine(prep_for_web_redirect(show_video_provider));
        }
        else
        {
            m_web_redirect_requester = null;
        }
    }

    public void show_pending_popups()
    {
        // Starts only when no popup and no tutorial is active.
        if (!is_any_active() && !MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
        {
            StartCoroutine(show_pending_popups_coroutine());
        }
    }

    public void navigate_backwards()
    {
        if (m_popup_stack.Count > 0)
        {
            m_popup_stack[m_popup_stack.Count - 1].navigate_backwards();
        }
    }

    public void dismiss_all(Action on_complete = null)
    {
        StartCoroutine(dismiss_all_coroutine(on_complete));
    }
    private IEnumerator dismiss_all_coroutine(Action on_complete = null)
    {
        // The first wait is one fixed update. Each later pass then dismisses the top popup and
        // waits again.
        yield return new WaitForFixedUpdate();
        while (m_popup_stack.Count > 0)
        {
            PopupBase popup = GameHelper.last(m_popup_stack);
            // Stops at a popup whose input is disabled, and in that case on_complete is never
            // called.
            if (popup.InputDisabled)
            {
                yield break;
            }
            popup.dismiss();
            yield return new WaitForFixedUpdate();
        }
        if (on_complete != null)
        {
            on_complete();
        }
    }

    /// <summary>
    /// There is no yield after the guard, so the whole run happens inside StartCoroutine. The flag
    /// only blocks re-entry from a show_pending_popups call triggered during one of these checks.
    /// </summary>
    private IEnumerator show_pending_popups_coroutine()
    {
        if (m_pending_popups_coroutine_active)
        {
            yield break;
        }
        m_pending_popups_coroutine_active = true;
        // Each popup class decides from its own pending state whether to show, in this order.
        PopupUnlockLevelComplete.show_if_pending();
        PopupStoryProgression.show_if_pending();
        PopupPowerUpUnlocked.show_if_pending();
        PopupPowerUpIncent.show_if_pending();
        PopupStarterPack.show_if_pending();
        PopupSaleCurrencyPremium.show_if_pending();
        PopupTapjoyPending.show_if_pending();
        PopupTapjoySuccess.show_if_pending();
        PopupDailyGiftReward.show_if_pending();
        PopupVideoNotReady.show_if_pending();
        PopupStarterPack.show_if_pending();
        PopupFacebookShare.show_if_pending();
        PopupRateUs.show_if_pending();
        PopupLivesMaxIAP.show_if_pending();
        m_pending_popups_coroutine_active = false;
    }

    private bool inform_web_redirect_requester(int points = 0)
    {
        // Returns false when no UI is waiting. Otherwise the requester's answer decides whether
        // the default reward or failure handling below is skipped.
        if (m_web_redirect_requester == null)
        {
            return false;
        }
        bool result = m_web_redirect_requester.on_web_redirect_complete(points);
        m_web_redirect_requester = null;
        return result;
    }

    private IEnumerator prep_for_web_redirect(Action on_success)
    {
        // Popups are cleared before the redirect. Without a connection, PopupNoInternet is shown
        // and no timeout, spinner or pause is started.
        yield return StartCoroutine(dismiss_all_coroutine(null));
        if (!NetworkStateManager.isConnected)
        {
            get<PopupNoInternet>().show();
            yield break;
        }
        MonoBehaviourSingleton<UIManager>.Instance.enable_faded_background(this);
        // The timeout is started before the ad is opened, so the world is paused and the spinner
        // is visible when the ad appears.
        StartCoroutine(web_redirect_timeout_coroutine());
        on_success();
    }

    /// <summary>
    /// Waits in fixed steps until the flag is cleared or the time runs out. For example, a timeout
    /// of 5 with a 0.02 step ends after about 250 steps if no result arrives.
    /// </summary>
    private IEnumerator web_redirect_timeout_coroutine()
    {
        Main.pause_world(this);
        NGUITools.SetActive(m_loading_spinner, true);
        m_waiting_for_web_redirect = true;
        float timeout = m_web_redirect_timeout;
        while (timeout > 0f && m_waiting_for_web_redirect)
        {
            yield return new WaitForFixedUpdate();
            timeout -= Time.deltaTime;
        }
        NGUITools.SetActive(m_loading_spinner, false);
        Main.unpause_world(this);
        // The flag still being set means time ran out. Only a video-provider redirect then shows
        // PopupVideoNotReady.
        if (m_waiting_for_web_redirect && Main.LastWebRedirectDestination == WebRedirectDestination.VideoProvider)
        {
            get<PopupVideoNotReady>().show();
        }
        m_waiting_for_web_redirect = false;
        // If a popup is active, the background is left for it. Otherwise pending popups get a
        // chance, and the background is removed only if none is active one fixed update later.
        if (is_active<PopupBase>())
        {
            yield break;
        }
        show_pending_popups();
        yield return new WaitForFixedUpdate();
        if (!is_active<PopupBase>())
        {
            MonoBehaviourSingleton<UIManager>.Instance.disable_faded_background(this);
        }
    }

    private void show_tapjoy()
    {
        // In the editor, a confirmation popup appears after 1 second instead of an ad call. Its
        // answer comes back through the editor confirmation listeners, which match this exact
        // title and message.
        if (Application.isEditor)
        {
            GameHelper.wait_to_call(this, delegate
            {
                get<PopupConfirmation>().show("Offer Wall", "Did you complete\nan offer?");
            }, 1f);
        }
        else
        {
            AdSystem.show_incentivized("offer_wall");
        }
    }

    private void show_video_provider()
    {
        if (Application.isEditor)
        {
            GameHelper.wait_to_call(this, delegate
            {
                get<PopupConfirmation>().show("Video Ad", "Did you watch\nthe video ad?");
            }, 1f);
        }
        else
        {
            AdSystem.show_incentivized("default_video");
        }
    }

    private void on_popup_show_listener(PopupBase popup)
    {
        // A popup already on the stack is not moved when it shows again. A new one tombstones the
        // previous top and becomes the top.
        if (popup != null && !m_popup_stack.Contains(popup))
        {
            if (m_popup_stack.Count > 0)
            {
                m_popup_stack[m_popup_stack.Count - 1].tombstone(this);
            }
            m_popup_stack.Add(popup);
        }
        // The background is switched on when the stack has exactly one popup, which includes the
        // first push.
        if (m_popup_stack.Count == 1)
        {
            MonoBehaviourSingleton<UIManager>.Instance.enable_faded_background(this);
        }
    }

    private void on_popup_dismiss_listener(PopupBase popup)
    {
        // Removing the popup re-shows the new top. That popup is already stacked, so the show
        // listener does not push it again.
        if (popup != null && m_popup_stack.Contains(popup))
        {
            m_popup_stack.Remove(popup);
            if (m_popup_stack.Count > 0)
            {
                m_popup_stack[m_popup_stack.Count - 1].show();
            }
        }
        if (m_popup_stack.Count == 0)
        {
            MonoBehaviourSingleton<UIManager>.Instance.disable_faded_background(this);
        }
        if (popup is PopupSaleCurrencyPremium)
        {
            SaveSystem.set_bool("PopupManager::PopupSaleCurrencyPremiumViewed", true);
        }
        if (popup is PopupLevelObjective)
        {
            PopupPowerUpUnlocked.check_status();
        }
        // A full collection runs after every dismiss, followed by a check for pending popups.
        GC.Collect();
        show_pending_popups();
    }

    private T instantiate_popup<T>() where T : PopupBase
    {
        PopupBase popupBase = UIPrefabReferences.instantiate<T>(true);
        // Nothing is cached on failure, so the next get<T> tries to instantiate again.
        if (popupBase == null)
        {
            return null;
        }
        GameHelper.add_child_to_parent(popupBase.transform, m_popups_root, true);
        m_popups[typeof(T)] = popupBase;
        return popupBase as T;
    }

    /// <summary>
    /// Dismisses all popups and clears the pending offers, Tapjoy points and share options before a
    /// saved game state loads.
    /// </summary>
    private void on_load_game_state_started_event()
    {
        dismiss_all();
        PopupStarterPack.Pending = false;
        PopupSaleCurrencyPremium.Pending = false;
        PopupTapjoyPending.Pending = false;
        PopupTapjoySuccess.PendingPoints = 0;
        PopupFacebookShare.PendingOptions = default(PopupFacebookShare.Options);
    }

    private void on_toast_dismiss_tweens_finished_listener(ToastBase toast)
    {
        show_pending_popups();
    }

    private void on_level_celebration_complete_listener()
    {
        get<PopupLevelWon>().show();
    }

    private void on_level_lock_unlocked_listener(LevelLock level_lock)
    {
        PopupUnlockLevelComplete.Pending = true;
    }

    private void on_level_bootstrap_listener()
    {
        get<PopupBootstrap>().show();
    }

    private void on_level_setup_complete_listener()
    {
        get<PopupLevelObjective>().show();
        PopupPowerUpIncent.Pending = true;
    }

    private void on_player_resource_overflow_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceSource source)
    {
        get<PopupGenericMessage>().show("Error", string.Format("You've maxed your resource!\n\n{0}", StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[resource_type]));
    }

    private void on_ball_state_changed_listener(BallState state)
    {
        // Fires only when a ball dies in a loaded level outside the celebration with no level
        // balls left. A locked lightning ball gives the lose popup, objective progress of at least
        // 0.9 gives PopupSoClose, and anything else gives PopupOutOfBalls. For example, progress
        // 0.95 with the lightning ball unlocked shows PopupSoClose.
        if (!(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null) && !LevelCelebration.IsPlaying && state == BallState.Dead && !MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.LevelBalls, 1))
        {
            if (!MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpLightningBall).IsUnlocked)
            {
                get<PopupLevelLose>().show();
            }
            else if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ObjectivesProgress >= 0.9f)
            {
                get<PopupSoClose>().show();
            }
            else
            {
                get<PopupOutOfBalls>().show();
            }
        }
    }

    private void on_pre_level_power_ups_activated_listener()
    {
        show_pending_popups();
    }

    private void on_screen_dismiss_listener(ScreenBase screen)
    {
        show_pending_popups();
    }

    private void on_active_sale_changed_listener(IIAPSale old_sale, IIAPSale new_sale)
    {
        // The end of a sale resets the viewed flag so the next sale can show. A new sale not yet
        // viewed is marked pending and shown at once when no popup is active.
        if (new_sale == null)
        {
            SaveSystem.set_bool("PopupManager::PopupSaleCurrencyPremiumViewed", false);
        }
        else if (!SaveSystem.get_bool("PopupManager::PopupSaleCurrencyPremiumViewed", false))
        {
            PopupSaleCurrencyPremium.Pending = true;
            if (!is_active<PopupBase>())
            {
                PopupSaleCurrencyPremium.show_if_pending();
            }
        }
    }

    private void on_application_resume_listener(bool is_new_session_on_return)
    {
        // Returning to the app ends the redirect wait whether or not a result arrived.
        m_waiting_for_web_redirect = false;
    }

    private void on_login_listener()
    {
        if (!IAPHelper.IsSaleActive)
        {
            SaveSystem.set_bool("PopupManager::PopupSaleCurrencyPremiumViewed", false);
        }
        show_pending_popups();
    }

    private void on_incentivized_reward_granted_listener(ref RewardGrantedInfo info)
    {
        // A reward of zero or less is handled as a failed reward.
        if (info.m_reward_amount <= 0)
        {
            RewardFailedInfo failed_info = new RewardFailedInfo(info.m_provider_name, "Reward was 0");
            on_incentivized_reward_failed_listener(ref failed_info);
            return;
        }
        m_waiting_for_web_redirect = false;
        // The requesting UI gets the amount first. If it handles it, no default credit or popup
        // follows.
        if (inform_web_redirect_requester(info.m_reward_amount))
        {
            return;
        }
        // Tapjoy-named providers credit premium currency. Other providers only mark the daily gift
        // reward as pending when the redirect came from the daily gift.
        if (info.m_provider_name.Contains("Tapjoy"))
        {
            process_points(PlayerResourceType.CurrencyPremium, info.m_reward_amount, PlayerResourceSource.AdOfferWall);
        }
        else if (Main.LastWebRedirectSource == WebRedirectSource.DailyGift)
        {
            PopupDailyGiftReward.Pending = true;
            show_pending_popups();
        }
    }

    private void on_incentivized_display_failed_listener()
    {
        m_waiting_for_web_redirect = false;
        if (inform_web_redirect_requester())
        {
            return;
        }
        // An unhandled display failure turns into a pending notice chosen by the last destination.
        if (Main.LastWebRedirectDestination == WebRedirectDestination.Tapjoy)
        {
            PopupTapjoyPending.Pending = true;
        }
        else if (Main.LastWebRedirectDestination == WebRedirectDestination.VideoProvider)
        {
            PopupVideoNotReady.Pending = true;
        }
        show_pending_popups();
    }

    private void on_incentivized_reward_failed_listener(ref RewardFailedInfo info)
    {
        m_waiting_for_web_redirect = false;
        if (inform_web_redirect_requester())
        {
            return;
        }
        // Uses the same routing as a display failure, so both end in the Tapjoy pending notice or
        // the video-not-ready notice.
        if (Main.LastWebRedirectDestination == WebRedirectDestination.Tapjoy)
        {
            PopupTapjoyPending.Pending = true;
        }
        else if (Main.LastWebRedirectDestination == WebRedirectDestination.VideoProvider)
        {
            PopupVideoNotReady.Pending = true;
        }
        show_pending_popups();
    }

    private void process_points(PlayerResourceType resource_type, int points, PlayerResourceSource source)
    {
        // Only positive amounts are added. The Tapjoy success popup is queued with the points when
        // the last redirect went to Tapjoy.
        if (points > 0)
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(resource_type, points, source);
        }
        if (Main.LastWebRedirectDestination == WebRedirectDestination.Tapjoy)
        {
            PopupTapjoySuccess.PendingPoints = points;
            show_pending_popups();
        }
    }

    private void editor_on_popup_confirmation_confirm_listener(string title, string message)
    {
        // Confirming the editor prompt grants a reward of 1, and declining reports a failure. Both
        // run through the same listeners as real ad events.
        if (title == "Offer Wall" && message == "Did you complete\nan offer?")
        {
            RewardGrantedInfo info = new RewardGrantedInfo("Tapjoy", 1, "offer_wall");
            on_incentivized_reward_granted_listener(ref info);
        }
        else if (title == "Video Ad" && message == "Did you watch\nthe video ad?")
        {
            RewardGrantedInfo info = new RewardGrantedInfo("RandomVideoProvider", 1, "default_video");
            on_incentivized_reward_granted_listener(ref info);
        }
    }

    private void editor_on_popup_confirmation_decline_listener(string title, string message)
    {
        if (title == "Offer Wall" && message == "Did you complete\nan offer?")
        {
            RewardFailedInfo info = new RewardFailedInfo("Tapjoy", "debug user decline");
            on_incentivized_reward_failed_listener(ref info);
        }
        else if (title == "Video Ad" && message == "Did you watch\nthe video ad?")
        {
            RewardFailedInfo info = new RewardFailedInfo("RandomVideoProvider", "debug user decline");
            on_incentivized_reward_failed_listener(ref info);
        }
    }

    private void Start()
    {
        // The starter pack is pending from the start whenever it is available. Every event handler
        // above is wired up here.
        PopupStarterPack.Pending = StarterPack.IsAvailable;
        AdSystem.OnIncentivizedFailedEvent += on_incentivized_display_failed_listener;
        AdSystem.OnRewardFailedToGrantEvent += on_incentivized_reward_failed_listener;
        AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        IAPHelper.on_active_sale_changed_event += on_active_sale_changed_listener;
        LevelCelebration.on_level_celebration_complete_event += on_level_celebration_complete_listener;
        LevelLock.on_level_lock_unlocked_event += on_level_lock_unlocked_listener;
        LevelManager.on_level_bootstrap_event += on_level_bootstrap_listener;
        LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
        Main.on_login_event += on_login_listener;
        PlayerResource.on_resource_overflow_event += on_player_resource_overflow_listener;
        PopupBase.on_popup_show_event += on_popup_show_listener;
        PopupBase.on_popup_dismiss_event += on_popup_dismiss_listener;
        PopupConfirmation.editor_on_popup_confirmation_confirm_event += editor_on_popup_confirmation_confirm_listener;
        PopupConfirmation.editor_on_popup_confirmation_decline_event += editor_on_popup_confirmation_decline_listener;
        PowerUpManager.on_pre_level_power_ups_activated_event += on_pre_level_power_ups_activated_listener;
        SaveSystem.on_load_game_state_started_event += on_load_game_state_started_event;
        ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        ToastBase.on_dismiss_tweens_finished_event += on_toast_dismiss_tweens_finished_listener;
    }

    private void Awake()
    {
        // Registers this component as the singleton instance before Start runs.
        MonoBehaviourSingleton<PopupManager>.Instance = this;
    }
}
