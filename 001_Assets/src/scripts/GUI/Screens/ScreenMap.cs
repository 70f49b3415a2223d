/*
 * Drives the world map screen. Showing it runs load_map_coroutine once, which blocks input, snaps
 * to the kingdom holding the current progression index and centers on its pip, and poll_coroutine,
 * which refreshes buttons and the request badge every second. The static IsLoading flag is shared
 * between the two coroutines and other classes. refresh_buttons decides which side buttons are
 * visible from the progression index and other conditions. Celebration and cloud-save listeners
 * re-center the map or restart both coroutines. Input blocking uses disable_input and enable_input
 * calls keyed by an owner object.
 */
using UnityEngine;
using System;
using System.Collections;

public class ScreenMap : ScreenScrollable
{
    [SerializeField] private UITexture m_texture_cross_promo;
    [SerializeField] private GameObject m_display_cross_promo;
    [SerializeField] private GameObject m_display_facebook_inbox;
    [SerializeField] private GameObject m_display_facebook_invite;
    [SerializeField] private GameObject m_display_facebook_notif;
    [SerializeField] private GameObject m_display_daily_gift;
    [SerializeField] private GameObject m_display_daily_gift_locked;
    [SerializeField] private GameObject m_display_starter_pack;
    [SerializeField] private GameObject m_display_tapjoy;
    [SerializeField] private UIGrid m_grid_left;
    [SerializeField] private UIGrid m_grid_right;
    [SerializeField] private WidgetMapHero m_widget_hero;

    public static event Action on_button_refresh_event;
    public static event Action on_cross_promo_clicked_event;
    public static event Action on_cross_promo_toggled_event;
    public static event Action on_daily_gift_clicked_event;
    public static event Action on_load_map_start_event;
    public static event Action on_load_map_complete_event;
    public static event Action on_starter_pack_clicked_event;
    public static event Action on_tapjoy_clicked_event;

    /// <summary>
    /// Filled in Awake from the direct children of the scroll grid. get_pip searches these in array
    /// order.
    /// </summary>
    private WidgetMapScrollable[] m_widgets_map_scrollable;
    private UILabel m_label_facebook_notif;
    /// <summary>
    /// One-shot flag for the automatic invite in poll_coroutine. Nothing in this class sets it back
    /// to true.
    /// </summary>
    private bool m_auto_show_invite = true;

    /// <summary>
    /// True from the start of load_map_coroutine until input is re-enabled. poll_coroutine idles
    /// while it is set.
    /// </summary>
    public static bool IsLoading
    {
        get;
        private set;
    }

    public Transform TransformDailyGift
    {
        get
        {
            // When the unlocked gift button is hidden, the locked one's transform is returned,
            // even if that one is hidden too.
            return m_display_daily_gift.activeSelf ? m_display_daily_gift.transform : m_display_daily_gift_locked.transform;
        }
    }

    public Transform TransformStarterPack
    {
        get
        {
            return m_display_starter_pack.transform;
        }
    }

    public Transform TransformTapjoy
    {
        get
        {
            return m_display_tapjoy.transform;
        }
    }

    /*****************************************
     * PUBLIC ScreenBase
     *****************************************/
    public override bool navigate_backwards()
    {
        // Back navigation is refused while any input-disable request remains, for example the one
        // load_map_coroutine holds under this screen as key.
        validate_disable_input_requests();
        if (m_disable_input_requests.Count > 0)
        {
            return false;
        }
        
        ScreenManager.Instance.get<ScreenLogin>().show();
        return true;
    }
    
    /*****************************************
     * PUBLIC
     *****************************************/
    public override void refresh()
    {
        // base.refresh refreshes the scrollable contents, and the side buttons are then
        // recomputed.
        base.refresh();
        refresh_buttons();
    }

    /*****************************************
     * PUBLIC LISTENERS
     *****************************************/
    public void on_cross_promo_click()
    {
        PopupManager.Instance.get<PopupCrossPromo>().show();
        if (on_cross_promo_clicked_event != null)
        {
            on_cross_promo_clicked_event();
        }
    }

    public void on_facebook_inbox_click()
    {
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.Instance.get<PopupNoInternet>().show();
            return;
        }

        PopupManager.Instance.get<PopupFacebookInbox>().show();
    }

    public void on_facebook_invite_click()
    {
        // Both Facebook buttons require a connection; without one only the no-internet popup
        // appears.
        if (!NetworkStateManager.isConnected)
        {
            PopupManager.Instance.get<PopupNoInternet>().show();
            return;
        }

        // When invites are not allowed, the limit popup is shown instead of the request.
        if (SocialManager.Instance.can_send_invites())
        {
            GCFacebookManager.Instance.show_app_invite_request(
                "Come play BoA with me!",
                "Come play BoA with me!",
                "AppInvite",
                null
                );
        }
        else
        {
            PopupManager.Instance.get<PopupFacebookLimitReached>().show(true);
        }
    }

    public void on_daily_gift_click()
    {
        PopupManager.Instance.get<PopupDailyGift>().show();
        if (on_daily_gift_clicked_event != null)
        {
            on_daily_gift_clicked_event();
        }
    }

    public void on_starter_pack_click()
    {
        PopupManager.Instance.get<PopupStarterPack>().show();
        if (on_starter_pack_clicked_event != null)
        {
            on_starter_pack_clicked_event();
        }
    }

    public void on_tapjoy_click()
    {
        // The redirect happens straight away when the pending popup is suppressed or its A/B flag
        // is off. Otherwise the pending popup is shown. The clicked event fires in both cases.
        if (PopupTapjoyPending.IsSuppressed || !ABVariables.TAPJOY_POPUP_PENDING.Value)
        {            
            PopupManager.Instance.web_redirect(this, WebRedirectDestination.Tapjoy, WebRedirectSource.FreeCurrencyPremium);
        }
        else
        {
            PopupManager.Instance.get<PopupTapjoyPending>().show();
        }
        if (on_tapjoy_clicked_event != null)
        {
            on_tapjoy_clicked_event();
        }
    }

    /// <summary>
    /// Because of the Conditional attributes, calls to this method are removed unless DEBUG or
    /// UNITY_EDITOR is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_click_pip(int index)
    {
        WidgetMapPip pip = get_pip(index);
        if (pip != null)
        {
            pip.on_click();
        }
    }

    /*****************************************
     * PROTECTED
     *****************************************/
    protected override void on_show_start()
    {
        base.on_show_start();
        start_coroutines();
    }

    /// <summary>
    /// Kingdom definitions become the scroll data, and load_map_coroutine later casts each item
    /// back to KingdomDefinition. The base Awake calls this method.
    /// </summary>
    protected override ISortable[] fetch_data()
    {
        return KingdomManager.Instance.KingdomDefinitions.ToArray();
    }

    protected override void setup_listeners()
    {
        base.setup_listeners();

        BoACloudSaveManager.on_load_complete_event += on_cloud_save_load_complete_listener;
        LevelManager.on_level_progression_event += on_level_progression_listener;
        WidgetMap.on_map_celebration_start_event += on_map_celebration_start_listener;
        WidgetMap.on_map_celebration_complete_event += on_map_celebration_complete_listener;
    }

    protected override void on_level_setup_start_listener()
    {
        base.on_level_setup_start_listener();

        // The hero is hidden and moved under the scroll view transform so it scrolls with the map
        // while the level is set up.
        m_widget_hero.gameObject.SetActive(false);
        m_widget_hero.transform.parent = m_scrollable_base.ScrollViewTransform;
    }

    /*****************************************
     * PRIVATE
     *****************************************/
    private void start_coroutines()
    {
        // Buttons are refreshed at once, because load_map_coroutine waits 0.1 seconds before its
        // own refresh.
        refresh_buttons();

        StartCoroutine(load_map_coroutine());
        StartCoroutine(poll_coroutine());
    }    

    private void refresh_buttons()
    {
        bool has_facebook_invite = true;
        // rpi is the current progression index. Every button threshold below is compared against
        // it.
        int rpi = LevelManager.Instance.CurrentProgressionIndex;

        bool is_cross_promo_active = CrossPromo.ButtonTexture != null && rpi >= ABVariables.CROSS_PROMO_RPI.Value && NetworkStateManager.isConnected;
        // This is true only on an off-to-on change, so it is read before SetActive. For example,
        // hidden on the last refresh and eligible now gives true, and the toggled event fires
        // once. The next poll finds it already active and gives false.
        bool cross_promo_activated = !m_display_cross_promo.activeSelf && is_cross_promo_active;
        NGUITools.SetActive(m_display_cross_promo, is_cross_promo_active);
        m_texture_cross_promo.mainTexture = CrossPromo.ButtonTexture;
        m_texture_cross_promo.MakePixelPerfect();

        // The A/B value is compared with true, so the invite button needs both a login and that
        // flag.
        NGUITools.SetActive(m_display_facebook_invite, GCFacebookManager.Instance.IsLoggedIn && ABVariables.FACEBOOK_INVITE_AVAILABILITY.Value == has_facebook_invite);
        NGUITools.SetActive(m_display_facebook_inbox, GCFacebookManager.Instance.IsLoggedIn);

        bool is_daily_gift_active = rpi >= ABVariables.DAILY_GIFT_RPI.Value;
        // Once the gift tier is reached, exactly one of the two gift buttons is active. A
        // readiness time of 0 or less shows the unlocked one; a positive time shows the locked
        // one.
        NGUITools.SetActive(m_display_daily_gift, is_daily_gift_active && PopupDailyGift.SecondsUntilGiftReady <= 0.0f);
        NGUITools.SetActive(m_display_daily_gift_locked, is_daily_gift_active && PopupDailyGift.SecondsUntilGiftReady > 0.0f);

        bool is_starter_pack_active = StarterPack.IsAvailable && rpi >= ABVariables.STARTER_SCREEN_MAP_RPI.Value;
        NGUITools.SetActive(m_display_starter_pack, is_starter_pack_active);

        bool is_tapjoy_active = rpi >= ABVariables.TAPJOY_REQUIRED_PROGRESSION_INDEX.Value;
        NGUITools.SetActive(m_display_tapjoy, is_tapjoy_active);

        // Each grid is laid out now, after the visibility changes, and its component is then
        // disabled.
        m_grid_left.Reposition();
        m_grid_left.enabled = false;

        m_grid_right.Reposition();
        m_grid_right.enabled = false;

        if (on_button_refresh_event != null)
        {
            on_button_refresh_event();
        }

        // The toggled event fires only on activation, after the general refresh event.
        if (cross_promo_activated && on_cross_promo_toggled_event != null)
        {
            on_cross_promo_toggled_event();
        }
    }

    /// <summary>
    /// Returns the first non-null pip any map widget reports for the index, or null when none has
    /// it.
    /// </summary>
    private WidgetMapPip get_pip(int absolute_index)
    {
        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            WidgetMapPip pip = m_widgets_map_scrollable[i].get_pip(absolute_index);
            if (pip != null)
            {
                return pip;
            }
        }

        return null;
    }

    /*****************************************
     * LISTENERS
     *****************************************/
    private void on_map_celebration_start_listener(WidgetMap widget_map)
    {
        // The widget map itself is the input-disable key. on_map_celebration_complete_listener
        // releases input with the same key.
        disable_input(widget_map);

        // Center on the level peg to celebrate.
        StartCoroutine(m_scrollable_base.center_on_transform_coroutine(widget_map.CelebrationCenter));
    }

    private void on_map_celebration_complete_listener(WidgetMap widget_map)
    {
        // Re-center the map.
        WidgetMapPip pip = get_pip(LevelManager.Instance.CurrentProgressionIndex);
        if (pip != null)
        {
            // The map re-centers on the pip of the progression index current after the
            // celebration.
            StartCoroutine(m_scrollable_base.center_on_transform_coroutine(pip.transform));
        }

        // Popups queued during the celebration are shown before input is re-enabled.
        PopupManager.Instance.show_pending_popups();

        enable_input(widget_map);
    }

    /*****************************************
     * COROUTINES
     *****************************************/
    private IEnumerator load_map_coroutine()
    {
        if (on_load_map_start_event != null)
        {
            on_load_map_start_event();
        }

        IsLoading = true;
        // Input is blocked under this screen as key and the scroll panel is disabled until loading
        // ends.
        disable_input(this);
        m_scrollable_base.Panel.enabled = false;

        yield return new WaitForSeconds(0.1f);  // For some reason this coroutine must start delayed.
        refresh();

        KingdomDefinition kingdom_definition = null;
        // The loop stops at the first kingdom containing the current index. If none contains it,
        // the last kingdom visited stays selected.
        foreach (ISortable data in m_scrollable_base.Data)
        {
            kingdom_definition = (KingdomDefinition)data;
            if (kingdom_definition.contains_level_index(LevelManager.Instance.CurrentProgressionIndex))
            {
                break;
            }
        }

        // Snap to kingdom.
        yield return StartCoroutine(m_scrollable_base.snap_to_data_coroutine(kingdom_definition));

        // The widget of the kingdom snapped to is refreshed before the pip lookup that follows.
        WidgetMapScrollable widget = Array.Find(m_widgets_map_scrollable, delegate(WidgetMapScrollable x)
        {
            return x.KingdomType == kingdom_definition.KingdomType;
        });

        widget.refresh();

        // Center on pip.
        WidgetMapPip pip = get_pip(LevelManager.Instance.CurrentProgressionIndex);
        if (pip != null)
        {
            yield return StartCoroutine(m_scrollable_base.center_on_transform_coroutine(pip.transform));
        }

        // Refresh everything else.
        widget = Array.Find(m_widgets_map_scrollable, delegate(WidgetMapScrollable x)
        {
            return x.KingdomType != kingdom_definition.KingdomType;
        });

        widget.refresh();

        // If the pip was not found before the second refresh, the lookup and centering are tried
        // once more.
        if (pip == null)
        {
            pip = get_pip(LevelManager.Instance.CurrentProgressionIndex);
            if (pip != null)
            {
                yield return StartCoroutine(m_scrollable_base.center_on_transform_coroutine(pip.transform));
            }
        }

        // One fixed update passes before the panel and input come back. Another passes before the
        // complete event, so its listeners see a screen that already accepts input.
        yield return new WaitForFixedUpdate();
        
        SoundManager.Instance.play_music(SoundType.MusicOverworld00);
        m_scrollable_base.Panel.enabled = true;
        enable_input(this);
        IsLoading = false;

        yield return new WaitForFixedUpdate();
        if (on_load_map_complete_event != null)
        {
            on_load_map_complete_event();
        }
    }

    private IEnumerator poll_coroutine()
    {
        while (true)
        {
            // Polling waits one fixed update at a time while loading, a popup or a tutorial is
            // active, so no button or invite changes happen underneath them.
            if (IsLoading || PopupManager.Instance.is_any_active() || TutorialManager.Instance.is_any_active())
            {
                yield return new WaitForFixedUpdate();
                continue;
            }

            int index = LevelManager.Instance.CurrentProgressionIndex;

            // Facebook.
            if (m_auto_show_invite && SocialManager.Instance.can_send_invites() && !PopupManager.Instance.is_any_active() && index >= ABVariables.FACEBOOK_INVITE_POPUP_RPI.Value)
            {
                GCFacebookManager.Instance.show_app_invite_request(
                    "Come play BoA with me!",
                    "Come play BoA with me!",
                    "AppInvite",
                    null
                    );
                m_auto_show_invite = false;
            }

            // Potentially refresh notification text.
            SocialManager.Instance.clean_up_requests();
            NGUITools.SetActive(m_display_facebook_notif, GCFacebookManager.Instance.Requests.Count > 0);
            // The badge count is clamped to 0–99. For example, 150 pending requests display as
            // "99", and 0 requests hides the badge.
            m_label_facebook_notif.text = Mathf.Clamp(GCFacebookManager.Instance.Requests.Count, 0, 99).ToString();

            refresh_buttons();
            // Outside the blocked states the loop runs once per second.
            yield return new WaitForSeconds(1.0f);
        }
    }

    /*****************************************
     * EVENT LISTENERS
     *****************************************/
    private void on_level_progression_listener(int current_index, int delta)
    {
        if (IsShowing)
        {
            // A progression change refreshes the screen only while it is showing.
            refresh();
        }
    }

    private void on_cloud_save_load_complete_listener(bool has_index_changed)
    {
        if (!IsShowing)
        {
            return;
        }

        if (has_index_changed)
        {
            // StopAllCoroutines also stops poll_coroutine and any centering in progress.
            // start_coroutines then reloads the map for the new index and restarts polling.
            StopAllCoroutines();
            start_coroutines();
        }
        else
        {
            refresh();
        }
    }

    /*****************************************
     * UNITY
     *****************************************/
    protected override void Awake()
    {
        base.Awake();

        // The badge label is looked up once here and written by poll_coroutine.
        m_label_facebook_notif = m_display_facebook_notif.GetComponentInChildren<UILabel>();

        // Give map scrollables a ref to hero.
        m_widgets_map_scrollable = GameHelper.get_components_in_direct_children<WidgetMapScrollable>(m_scrollable_base.GridTransform, false);
        for (int i = 0; i < m_widgets_map_scrollable.Length; i++)
        {
            // Each map widget receives the same hero reference.
            m_widgets_map_scrollable[i].Hero = m_widget_hero;
        }
    }
}
