/*
 * Decides whether an interstitial may be shown at each placement and asks AdSystem to show it,
 * keeping the cooldown state between sessions through SaveSystem. Awake registers the singleton
 * and disables the component; setup then subscribes to the ad, level and input events and enables
 * Update, which runs the idle timer. request_interstitial checks its gates in a fixed order and
 * leaves the reason in LastStatus. The cooldowns restart only when AdSystem reports an ad
 * displayed, and a quit waiting on the quit interstitial finishes when that ad is dismissed.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's interstitial ads, shown through AdSystem at the placements the INTERSTITIAL_* AB variables
/// enable, no more often than their cooldowns allow: a global cooldown in seconds, a number of levels
/// between level interstitials, a progression index before any is shown, and an idle timer.
/// </summary>
public class AdManager : MonoBehaviourSingletonVersioned<AdManager>
{
    #region Const

    /// <summary>
    /// Keys under which save and load keep the cooldown state and level counts; renaming one loses
    /// that value for existing players.
    /// </summary>
    private const string DATE_LAST_INTERSTITIAL_SAVE_KEY = "AdManager::DateLastInterstitial";
    private const string LEVELS_ATTEMPTED_SAVE_KEY = "AdManager::LevelsAttempted";
    private const string LEVELS_COMPLETED_SAVE_KEY = "AdManager::LevelsCompleted";
    private const string LEVELS_SINCE_LAST_INTERSTITIAL_SAVE_KEY = "AdManager::LevelsSinceLastInterstitial";

    #endregion

    #region Fields

    /// <summary>
    /// UTC time of the last displayed interstitial. At its default, new DateTime(),
    /// SecondsSinceLastInterstitial is tens of billions of seconds, so the global cooldown does not
    /// block.
    /// </summary>
    private DateTime m_date_last_interstitial;
    /// <summary>
    /// Levels started since the last displayed interstitial. With INTERSTITIAL_LEVEL_COOLDOWN at 3,
    /// a display sets this to 0, three level setups bring it to 3, and the next level placement
    /// passes the level check.
    /// </summary>
    private int m_levels_since_last_interstitial;
    /// <summary>
    /// Seconds until the idle interstitial. Update counts it down with scaled Time.deltaTime, and
    /// it is refilled from INTERSTITIAL_IDLE_TIMER on input, on display, on dismissal and on every
    /// frame inside a level.
    /// </summary>
    private float m_idle_time_remaining;
    /// <summary>
    /// Limits the GameStart request to the first load, as load can run again.
    /// </summary>
    private bool m_is_loaded;

    /// <summary>
    /// Set while the quit interstitial is on screen, so the dismissed listener knows to quit.
    /// </summary>
    private bool m_is_quit_pending;
    private Action m_on_quit_cancelled;

    #endregion

    #region Properties

    public float InterstitialCooldownSeconds
    {
        get { return ABVariables.INTERSTITIAL_GLOBAL_COOLDOWN_SECONDS.Value; }
    }

    public float SecondsSinceLastInterstitial
    {
        // This is correct only while m_date_last_interstitial is in UTC, which is how the
        // displayed listener stores it; a device clock moved back gives a negative value, which
        // keeps the global cooldown on.
        get { return (float)(DateTime.UtcNow - m_date_last_interstitial).TotalSeconds; }
    }

    public float IdleInterstitialTimeRemainingSeconds
    {
        get { return m_idle_time_remaining; }
    }

    public string LastPlacementName { get; private set; }

    public string LastStatus { get; private set; }

    public int LevelsAttempted { get; private set; }

    public int LevelsCompleted { get; private set; }

    public override int SystemVersion
    {
        get { return 1; }
    }

    protected override string SystemSaveKey
    {
        get { return "AdManager"; }
    }

    #endregion

    #region Functions

    public void setup()
    {
        LastPlacementName = string.Empty;
        LastStatus = string.Empty;
        m_idle_time_remaining = ABVariables.INTERSTITIAL_IDLE_TIMER.Value;

        AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
        AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
        LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
        LevelManager.on_level_quit_event += on_level_quit_listener;
        InputHandler.on_input_changed_event += on_input_changed_listener;

        // the idle timer runs from here on
        enabled = true;
    }

    public override void load()
    {
        base.load();

        m_date_last_interstitial = SaveSystem.get_date(DATE_LAST_INTERSTITIAL_SAVE_KEY, new DateTime());
        LevelsAttempted = SaveSystem.get_int(LEVELS_ATTEMPTED_SAVE_KEY, 0);
        LevelsCompleted = SaveSystem.get_int(LEVELS_COMPLETED_SAVE_KEY, 0);
        m_levels_since_last_interstitial = SaveSystem.get_int(LEVELS_SINCE_LAST_INTERSTITIAL_SAVE_KEY, 0);

        // The game starts once its state is loaded the first time.
        if (!m_is_loaded)
        {
            m_is_loaded = true;
            // The game-start ad goes through every gate, so it only shows once the progression
            // index has reached INTERSTITIALS_UNLOCK_LEVEL.
            request_interstitial(InterstitialPlacement.GameStart, false);
        }
    }

    public override void save()
    {
        base.save();

        SaveSystem.set_date(DATE_LAST_INTERSTITIAL_SAVE_KEY, m_date_last_interstitial);
        SaveSystem.set_int(LEVELS_ATTEMPTED_SAVE_KEY, LevelsAttempted);
        SaveSystem.set_int(LEVELS_COMPLETED_SAVE_KEY, LevelsCompleted);
        SaveSystem.set_int(LEVELS_SINCE_LAST_INTERSTITIAL_SAVE_KEY, m_levels_since_last_interstitial);
    }

    // Shows an interstitial at the placement if it is enabled and, unless ignored, its cooldowns are over.
    // Returns whether one is being shown.
    public bool request_interstitial(InterstitialPlacement placement, bool ignore_cooldowns)
    {
        // Set before any gate so that LastStatus always pairs with the placement it was decided
        // for.
        LastPlacementName = placement.ToString();

        // The gates run in this order, and the first one that fails names the status:
        // availability, placement, unlock level, global cooldown, level cooldown, AdSystem busy,
        // show. ignore_cooldowns skips only the three in the middle.
        if (!ABVariables.INTERSTITIAL_AVAILABILITY.Value)
        {
            LastStatus = "Unavailable";
            return false;
        }

        if (!is_placement_enabled(placement))
        {
            LastStatus = "PlacementDisabled";
            return false;
        }

        if (!ignore_cooldowns)
        {
            // With the unlock level at 5, a progression index of 4 gives Locked.
            if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex < ABVariables.INTERSTITIALS_UNLOCK_LEVEL.Value)
            {
                LastStatus = "Locked";
                return false;
            }

            if (SecondsSinceLastInterstitial < InterstitialCooldownSeconds)
            {
                LastStatus = "GlobalCooldown";
                return false;
            }

            // Only the level attempt and level complete placements wait for the level count.
            if (is_level_placement(placement) && m_levels_since_last_interstitial < ABVariables.INTERSTITIAL_LEVEL_COOLDOWN.Value)
            {
                LastStatus = "LevelCooldown";
                return false;
            }
        }

        if (AdSystem.IsBusy)
        {
            LastStatus = "Busy";
            return false;
        }

        if (!AdSystem.show_interstitial(get_placement_id(placement)))
        {
            LastStatus = "NotAvailable";
            return false;
        }

        // A request alone does not start the cooldowns. They restart in
        // on_interstitial_displayed_listener, so a request that never displays leaves them as they
        // were.
        LastStatus = "Requested";
        return true;
    }

    // Quits the app, after the quit interstitial when one is shown. Where the app cannot quit
    // (the editor), the quit is cancelled instead.
    public void show_interstitial_and_quit(Action on_cancelled)
    {
        // Stored before the request because quit runs either right away or later from the
        // dismissed listener, and both paths read the callback from here.
        m_on_quit_cancelled = on_cancelled;

        if (request_interstitial(InterstitialPlacement.OnQuitGame, false))
        {
            m_is_quit_pending = true;
            return;
        }

        quit();
    }

    #endregion

    #region Backend

    private bool is_placement_enabled(InterstitialPlacement placement)
    {
        switch (placement)
        {
            case InterstitialPlacement.Debug:               return true;
            case InterstitialPlacement.GameStart:           return ABVariables.INTERSTITIAL_PLACEMENT_AVAILABILITY_GAME_START.Value;
            case InterstitialPlacement.Idle:                return ABVariables.INTERSTITIAL_PLACEMENT_AVAILABILITY_IDLE.Value;
            case InterstitialPlacement.OnQuitGame:          return ABVariables.INTERSTITIAL_PLACEMENT_AVAILABILITY_ON_QUIT_GAME.Value;
            case InterstitialPlacement.OnLevelAttempted:    return ABVariables.INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_ATTEMPT.Value;
            case InterstitialPlacement.OnLevelCompleted:    return ABVariables.INTERSTITIAL_PLACEMENT_AVAILABILITY_LEVEL_COMPLETE.Value;
        }

        return false;
    }

    private bool is_level_placement(InterstitialPlacement placement)
    {
        return placement == InterstitialPlacement.OnLevelAttempted || placement == InterstitialPlacement.OnLevelCompleted;
    }

    // The ad unit each placement shows; the debug placement uses the game start's.
    private string get_placement_id(InterstitialPlacement placement)
    {
        switch (placement)
        {
            case InterstitialPlacement.Idle:                return ABVariables.INTERSTITIAL_IDLE_MOPUB_ID.Value;
            case InterstitialPlacement.OnQuitGame:          return ABVariables.INTERSTITIAL_QUIT_GAME_MOPUB_ID.Value;
            case InterstitialPlacement.OnLevelAttempted:    return ABVariables.INTERSTITIAL_LEVEL_ATTEMPT_MOPUB_ID.Value;
            case InterstitialPlacement.OnLevelCompleted:    return ABVariables.INTERSTITIAL_LEVEL_COMPLETE_MOPUB_ID.Value;
        }

        // GameStart, Debug and any other value fall through to here.
        return ABVariables.INTERSTITIAL_GAME_START_MOPUB_ID.Value;
    }

    private void quit()
    {
        // Both are cleared before acting, so a later dismissal cannot quit again and the callback
        // runs at most once per show_interstitial_and_quit.
        m_is_quit_pending = false;

        Action on_cancelled = m_on_quit_cancelled;
        m_on_quit_cancelled = null;

        if (Application.isEditor)
        {
            if (on_cancelled != null)
            {
                on_cancelled();
            }
            return;
        }

        Application.Quit();
    }

    private void reset_idle_timer()
    {
        m_idle_time_remaining = ABVariables.INTERSTITIAL_IDLE_TIMER.Value;
    }

    private void on_interstitial_displayed_listener()
    {
        // A display restarts both cooldowns and the idle timer.
        m_date_last_interstitial = DateTime.UtcNow;
        m_levels_since_last_interstitial = 0;
        reset_idle_timer();

        LastStatus = "Displayed";
    }

    private void on_interstitial_dismissed_listener()
    {
        reset_idle_timer();

        LastStatus = "Dismissed";

        if (m_is_quit_pending)
        {
            quit();
        }
    }

    private void on_level_setup_start_listener()
    {
        // Runs at each level setup, so the level cooldown counts levels started rather than levels
        // finished.
        ++LevelsAttempted;
        ++m_levels_since_last_interstitial;
    }

    private void on_level_quit_listener(LevelQuitSource source)
    {
        // A completed level is counted and asks for the complete placement; any other quit source
        // asks for the attempt placement.
        if (source == LevelQuitSource.LevelComplete)
        {
            ++LevelsCompleted;
            request_interstitial(InterstitialPlacement.OnLevelCompleted, false);
        }
        else
        {
            request_interstitial(InterstitialPlacement.OnLevelAttempted, false);
        }
    }

    private void on_input_changed_listener(InputState previous, InputState current)
    {
        reset_idle_timer();
    }

    // The idle interstitial comes when the player has not touched the game for the idle time, outside levels.
    private void Update()
    {
        // Inside a level the timer is held full, so after each level the idle countdown starts
        // again from the full time.
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel != null)
        {
            reset_idle_timer();
            return;
        }

        // This uses scaled time, so while Time.timeScale is 0 the timer does not move.
        m_idle_time_remaining -= Time.deltaTime;

        if (m_idle_time_remaining <= 0.0f)
        {
            // The timer is refilled before the request, so a refused request waits a full idle
            // period before the next try instead of retrying every frame.
            reset_idle_timer();
            request_interstitial(InterstitialPlacement.Idle, false);
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<AdManager>.Instance = this;

        // Keeps Update, and with it the idle timer, off until setup has subscribed the listeners.
        enabled = false;
    }

    #endregion
}
