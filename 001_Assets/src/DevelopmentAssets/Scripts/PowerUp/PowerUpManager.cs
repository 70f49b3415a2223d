/*
 * Keeps two queues of power-ups the player has switched on and raises events as each is toggled or
 * finished. Pre-level entries are activated one after another once level setup completes, and
 * pre-launch entries all fire when the ball goes into play. The pre-level work is a chain: setup
 * sorts the queue and, once pauses end, activates the entry given by last(). Each completion event
 * pops that queue into the used list and activates the next entry, until an empty queue sends the
 * setup-done events. The class also decides whether to offer a rewarded-ad power-up, picked from a
 * weighted loot table, and runs a timed wait for the ad's result before counting the grant against
 * a daily cap kept in the save system.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AudioSystem;

// Description
// This class is in charge of managing the power-ups available to the player.
// It also toggles them on and off in order to activate them before or during the level.
public class PowerUpManager : MonoBehaviourSingleton<PowerUpManager>
{
    #region PUBLIC

    /// <summary>
    /// Raised when the ad wait ends on the interrupt flag, which is set by a failed ad result or by
    /// the ball entering play.
    /// </summary>
    public static event System.Action on_incent_interupted_event;
    /// <summary>
    /// Raised once the ad wait finishes and the count, date and cooldown have been saved, passing
    /// the power-up that was requested.
    /// </summary>
    public static event System.Action<PowerUpBase> on_incent_activated_event;
    /// <summary>
    /// Passes true when a power-up was added to its queue and false when it was removed; it is also
    /// sent as true for each queued pre-launch entry once the pre-level chain ends.
    /// </summary>
    public static event System.Action<PowerUpBase, bool> on_power_up_toggled_event;
    /// <summary>
    /// Raised when the pre-level queue has been drained, before the pre-launch toggle events are
    /// re-sent.
    /// </summary>
    public static event System.Action on_pre_level_power_ups_activated_event;

	// Public properties
    // --------------------------------------------------

    public List<PowerUpBase> PowerUps
    {
        get
        {
            // Built from the child PowerUpBase components the first time it is read and cached
            // after that, so children added later are not included.
            if (m_power_ups == null)
            {
                m_power_ups = new List<PowerUpBase>(GetComponentsInChildren<PowerUpBase>());
            }
            return m_power_ups;
        }
    }
    public bool HasPendingPreLevelPowerUps { get { return m_pending_pre_level_power_ups.Count > 0; } }
    public int NumPendingPreLevelPowerUps { get { return m_pending_pre_level_power_ups.Count; } }

    /// <summary>
    /// Total-attempt mark that Statistics.TotalAttempts must reach before another ad offer; stored
    /// in the save system, 0 when absent.
    /// </summary>
    public int IncentLevelAttempts
    {
        get { return SaveSystem.get_int(INCENT_LEVEL_ATTEMPTS_SAVE_KEY, 0); }
        private set { SaveSystem.set_int(INCENT_LEVEL_ATTEMPTS_SAVE_KEY, value); }
    }

    /// <summary>
    /// Ad grants in the current day window; get_incent_power_up resets it to 0 once more than 24
    /// hours have passed since the last saved grant date.
    /// </summary>
    public int NumIncentActivated
    {
        get { return SaveSystem.get_int(INCENT_COUNT_SAVE_KEY, 0); }
        private set { SaveSystem.set_int(INCENT_COUNT_SAVE_KEY, value); }
    }

    /// <summary>
    /// Remote daily cap minus grants used, clamped at zero: a cap of 3 with 5 used gives 0, not -2.
    /// </summary>
    public int NumRemainingIncent { get { return UnityEngine.Mathf.Max(0, ABVariables.INCENT_POWER_UP_DAILY_CAP.Value - NumIncentActivated); } }

	// Public member methods 
    // --------------------------------------------------

    public void dequeue_all()
    {
        // Toggling a queued entry removes it, so each loop shrinks its queue by one until it is
        // empty, raising the toggled event with false for each entry.
        while (m_pending_pre_launch_power_ups.Count > 0) { toggle_power_up(m_pending_pre_launch_power_ups[0]); }
        while (m_pending_pre_level_power_ups.Count > 0) { toggle_power_up(m_pending_pre_level_power_ups[0]); }
    }

    public bool is_queued(PowerUpBase power_up)
    {
        // Only PreLevel and PreLaunch power-ups have queues; any other activation type reports
        // false.
        switch (power_up.PowerUpActivationType)
        {
            case PowerUpActivationType.PreLevel: return m_pending_pre_level_power_ups.Contains(power_up);
            case PowerUpActivationType.PreLaunch: return m_pending_pre_launch_power_ups.Contains(power_up);
            default: return false;
        }
    }

    public bool is_queued<T>() where T : PowerUpBase
    {
        // Matches the exact runtime type, so subclasses of T are not found; the pre-level queue is
        // checked first, then the pre-launch queue.
        if (m_pending_pre_level_power_ups.Find(x => x.GetType() == typeof(T)) != null) { return true; }
        return m_pending_pre_launch_power_ups.Find(x => x.GetType() == typeof(T)) != null;
    }

    public void toggle_power_up(PowerUpBase power_up)
    {
        // Loot power-ups are activated by resource changes instead of being queued, so toggling
        // them does nothing.
        if (power_up == null || power_up.PowerUpActivationType == PowerUpActivationType.Loot) { return; }

        bool result = false;
        List<PowerUpBase> queue = get_queue_for_power_up(power_up);
        // A second toggle of the same power-up undoes the first: if present it is removed and the
        // result is false, if absent it is appended and the result is true.
        if (queue.Contains(power_up)) { queue.Remove(power_up); }
        else { queue.Add(power_up); result = true; }

        if (on_power_up_toggled_event != null) { on_power_up_toggled_event(power_up, result); }
    }

    public PowerUpBase get_power_up(PlayerResourceType player_resource_type)
    {
        // Returns the first power-up whose resource type matches, or null.
        return PowerUps.Find(x => x.PlayerResourceType == player_resource_type);
    }

    public T get_power_up<T>() where T : PowerUpBase
    {
        return PowerUps.Find(x => x.GetType() == typeof(T)) as T;
    }

    public List<PowerUpTimed> get_active_timed_power_ups()
    {
        // Collects the timed power-ups with more than zero time remaining; the capacity of 3 is
        // only a starting size.
        List<PowerUpTimed> power_ups = new List<PowerUpTimed>(3);
        foreach (PowerUpBase power_up in PowerUps)
        {
            PowerUpTimed power_up_timed = power_up as PowerUpTimed;
            if (power_up_timed != null && power_up_timed.TimeRemaining > 0) { power_ups.Add(power_up_timed); }
        }
        return power_ups;
    }

    /// <summary>
    /// Calls are removed from builds where neither DEBUG nor UNITY_EDITOR is defined. It zeroes the
    /// daily count and sets the attempt mark to the current total, so both of those gates pass on
    /// the next check.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_ready_incent()
    {
        NumIncentActivated = 0;
        IncentLevelAttempts = Statistics.TotalAttempts;
    }

    public void incent_video_successful(bool successful)
    {
        // Only sets flags; incent_time_out_coroutine reads them every 0.1 s.
        if (successful) { m_incent_callback_received = true; }
        else { m_incent_interupted = true; }
    }

    public PowerUpBase get_incent_power_up()
    {
        // The gates run in order and any failure returns null: a level must be loaded with
        // objectives progress not at 1, the progression index must reach the remote threshold, and
        // total attempts must have reached the saved mark.
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null) { return null; }
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.ObjectivesProgress == 1f) { return null; }
        int progression_index = MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex;
        if (progression_index < ABVariables.INCENT_POWER_UP_RPI.Value) { return null; }
        if (Statistics.TotalAttempts < IncentLevelAttempts) { return null; }

        System.DateTime last_incent_date = SaveSystem.get_date(INCENT_DATE_SAVE_KEY);
        // More than 24 hours (1440 minutes) since the last grant starts a new day window by
        // zeroing the count; the date itself is written only when a grant completes.
        if ((Main.LastConfirmedDate - last_incent_date).TotalMinutes > 60.0 * 24.0) { NumIncentActivated = 0; }
        if (NumRemainingIncent == 0) { return null; }

        PowerUpBase power_up = null;

        // First-time reward
        if (Statistics.NumIncentPowerUpActivated == 0)
        {
            // Before any ad power-up has ever been used, the remotely chosen first reward is
            // offered if it is unlocked. It is refused when it unlocks at exactly this index and
            // the level has no fails yet. A locked or missing first reward falls through to the
            // random pick.
            power_up = get_power_up(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_player_resource_type(ABVariables.INCENT_POWER_UP_FIRST_REWARD.Value));
            if (power_up != null)
            {
                if (power_up.RequiredProgressionIndex == progression_index &&
                    MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelNumFails == 0)
                {
                    return null;
                }
                if (power_up.IsUnlocked) { return power_up; }
            }
        }

        // Remote blacklist
        if (!string.IsNullOrEmpty(ABVariables.INCENT_POWER_UP_BLACKLIST.Value))
        {
            // A comma list of progression indices where no offer is made; entries that fail to
            // parse are skipped, so "4,x,7" blocks 4 and 7.
            string[] blacklisted_indices = ABVariables.INCENT_POWER_UP_BLACKLIST.Value.Split(',');
            for (int i = 0; i < blacklisted_indices.Length; ++i)
            {
                int index = -1;
                if (int.TryParse(blacklisted_indices[i], out index) && index == progression_index) { return null; }
            }
        }

        // The table component is created on first use; later calls run its setup() instead of
        // rebuilding it, before any weights are zeroed.
        if (m_incent_loot_table == null) { build_incent_loot_table(); }
        else { m_incent_loot_table.setup(); }

        // Filter out power-ups already used before this level.
        foreach (PowerUpBase powerup in m_used_pre_level_power_ups)
        {
            // Zeroes the weight of each power-up already used before this level, so the pick
            // cannot repeat one of them.
            m_incent_loot_table.zero_out_weight(powerup.PlayerResourceType);
        }

        // Select a power-up from the loot-table.
        LootTable.Entry selected_entry = WeightedObjectHelper.get_random_weighted_entry(m_incent_loot_table.Entries);
        // No pickable entry means no offer.
        if (selected_entry == null) { return null; }
        // The picked entry is mapped back to a power-up through its dominant resource type.
        power_up = get_power_up(selected_entry.get_dominant_player_resource_type());

        // Filter out reacquired power-ups during progression-index range.
        if (power_up != null &&
            power_up.RequiredProgressionIndex == progression_index &&
            MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelNumFails == 0)
        {
            // The same rule as for the first-time reward: there is no offer for a power-up that
            // unlocks at this index while the level has no fails yet.
            return null;
        }
        return power_up;
    }

    public void request_incent_power_up(PowerUpBase power_up)
    {
        // Starts the wait for the ad result; the StopAllCoroutines call on level quit cancels it.
        StartCoroutine(incent_time_out_coroutine(power_up));
    }

    #endregion
    #region PRIVATE

	// Private/protected methods 
    // --------------------------------------------------

    private void build_incent_loot_table()
    {
        // Added as a component on this object and kept in m_incent_loot_table, so it is built only
        // once; each entry grants one unit of its resource with a remotely set weight.
        m_incent_loot_table = gameObject.AddComponent<LootTable>();
        List<LootTable.Entry> entries = m_incent_loot_table.Entries;
        List<LootTable.Entry> incent_entries = new List<LootTable.Entry>();
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpExplosiveBarrel, 1), ABVariables.INCENT_POWER_UP_EXPLOSIVE_BARREL.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpFireball, 1), ABVariables.INCENT_POWER_UP_FIREBALL.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpLevelBalls, 1), ABVariables.INCENT_POWER_UP_LEVEL_BALLS.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpLightningBall, 1), ABVariables.INCENT_POWER_UP_LIGHTNING_BALL.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpMagicMissile, 1), ABVariables.INCENT_POWER_UP_MAGIC_MISSILE.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpMagnetPaddle, 1), ABVariables.INCENT_POWER_UP_MAGNET_PADDLE.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpMeteorStorm, 1), ABVariables.INCENT_POWER_UP_METEOR_STORM.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpMultiBall, 1), ABVariables.INCENT_POWER_UP_MULTI_BALL.Value));
        incent_entries.Add(new LootTable.Entry(new PlayerResourceChangeData(PlayerResourceType.PowerUpSlowField, 1), ABVariables.INCENT_POWER_UP_SLOW_FIELD.Value));
        // Appended to the table's own Entries list, which the weighted pick reads.
        entries.AddRange(incent_entries);
    }

    private IEnumerator incent_time_out_coroutine(PowerUpBase power_up)	// Failsafe in case the ad doesn't come.
    {
		// The 15 s limit is measured against Main.LastConfirmedDate, not frame time.
		System.DateTime time_out = Main.LastConfirmedDate.AddSeconds(15f);
        // Both flags are cleared before waiting, so a result from an earlier request is not
        // reused.
        m_incent_callback_received = false;
        m_incent_interupted = false;
        // Empties both queues before the wait, raising the toggled event with false for each
        // removed entry.
        dequeue_all();
        // Polls every 0.1 s. Reaching the deadline without a callback leaves the loop and carries
        // on to the grant, the same as a received callback.
        while (time_out > Main.LastConfirmedDate && !m_incent_callback_received)
        {
			yield return new WaitForSeconds (0.1f);
            // A null or destroyed power-up ends the wait with no grant and no event.
            if (power_up == null) { yield break; }
            // While the world is paused the interrupt check is skipped, but the deadline keeps
            // running.
            if (Main.IsWorldPaused) { continue; }
            if (m_incent_interupted)
            {
                if (on_incent_interupted_event != null) { on_incent_interupted_event(); }
                yield break;
            }
		}
        // A power-up that is not PreLevel waits until BallManager has a launch ball.
        if (power_up.PowerUpActivationType != PowerUpActivationType.PreLevel)
        {
            while (MonoBehaviourSingleton<BallManager>.Instance.LaunchBall == null) { yield return new WaitForFixedUpdate(); }
        }
        while (Main.IsWorldPaused) { yield return new WaitForFixedUpdate(); }
        // Drains the queues again in case the player queued something during the wait.
        dequeue_all();
        ++NumIncentActivated;
        SaveSystem.set_date(INCENT_DATE_SAVE_KEY, Main.LastConfirmedDate);
        // The next offer needs a random number of further attempts between the remote min and max.
        // The int Random.Range excludes max, so min 2 and max 5 give 2 to 4 more attempts.
        IncentLevelAttempts = Statistics.TotalAttempts + UnityEngine.Random.Range(ABVariables.INCENT_POWER_UP_COOLDOWN_MIN.Value, ABVariables.INCENT_POWER_UP_COOLDOWN_MAX.Value);
        if (on_incent_activated_event != null) { on_incent_activated_event(power_up); }
	}

    private void on_ball_state_changed_listener(BallState state)
    {
        // Runs only when the ball enters play. It sets the interrupt flag so a pending ad wait
        // stops, then activates every pre-launch entry in Sort() order and empties that queue.
        if (state != BallState.InPlay) { return; }
        m_incent_interupted = true;
        m_pending_pre_launch_power_ups.Sort();
        m_pending_pre_launch_power_ups.ForEach(x => x.activate());
        m_pending_pre_launch_power_ups.Clear();
    }

    private List<PowerUpBase> get_queue_for_power_up(PowerUpBase power_up)
    {
        switch (power_up.PowerUpActivationType)
        {
            case PowerUpActivationType.PreLevel: return m_pending_pre_level_power_ups;
            case PowerUpActivationType.PreLaunch: return m_pending_pre_launch_power_ups;
            default: return null;
        }
    }

    /// <summary>
    /// Each call activates one entry. on_power_up_activation_complete_listener calls back here, so
    /// the chain ends when the queue is empty and the setup events are sent.
    /// </summary>
    private void activate_next_pre_level_power_up()
    {
        if (m_pending_pre_level_power_ups.Count == 0)
        {
            send_level_setup_power_up_events();
            return;
        }
        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.PowerUpCastSpell, 0f);
        // The entry stays in the queue until its completion event pops it.
        m_pending_pre_level_power_ups.last().activate();
    }

    private void send_level_setup_power_up_events()
    {
        if (on_pre_level_power_ups_activated_event != null) { on_pre_level_power_ups_activated_event(); }
        if (on_power_up_toggled_event != null)
        {
            // Re-sends true for each pre-launch power-up that is still queued.
            foreach (PowerUpBase power_up in m_pending_pre_launch_power_ups)
            {
                on_power_up_toggled_event(power_up, true);
            }
        }
    }

    private void on_level_progression_listener(int current_index, int delta)
    {
        // Covers every index passed in this step. With current 5 and delta 2 it checks 3, 4 and 5,
        // giving each non-loot power-up that unlocks there its gift amount if it was never
        // acquired.
        for (int i = current_index - delta; i <= current_index; ++i)
        {
            for (int j = 0; j < PowerUps.Count; ++j)
            {
                PowerUpBase power_up = PowerUps[j];
                if (power_up.PowerUpActivationType == PowerUpActivationType.Loot) { continue; }
                if (power_up.RequiredProgressionIndex != i) { continue; }
                if (Statistics.get_num_acquired(power_up.PlayerResourceType) > 0) { continue; }
                MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(power_up.PlayerResourceType, power_up.UnlockGiftAmount, PlayerResourceSource.UnlockLevel);
            }
        }
    }

    private void on_level_setup_complete_listener()
    {
        // Clears the previous level's used list, then starts the pre-level chain once
        // GameHelper.wait_while_paused lets it through.
        m_used_pre_level_power_ups.Clear();
        m_pending_pre_level_power_ups.Sort();
        GameHelper.wait_while_paused(this, activate_next_pre_level_power_up, 0.1f, false);
    }

    private void on_level_quit_listener(LevelQuitSource source)
    {
        // Stops any ad wait, clears all three lists without raising toggled events, and
        // deactivates every power-up.
        StopAllCoroutines();
        m_used_pre_level_power_ups.Clear();
        m_pending_pre_level_power_ups.Clear();
        m_pending_pre_launch_power_ups.Clear();
        m_power_ups.ForEach(power_up => power_up.deactivate());
    }

    private void on_power_up_activation_complete_listener(PowerUpBase power_up)
    {
        // Only pre-level completions advance the chain; the popped entry is recorded as used so
        // the ad pick skips it.
        if (power_up.PowerUpActivationType != PowerUpActivationType.PreLevel) { return; }
        m_used_pre_level_power_ups.Add(m_pending_pre_level_power_ups.pop());
        activate_next_pre_level_power_up();
    }

    private void on_player_resource_power_up_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceSource source)
    {
        PowerUpBase power_up = get_power_up(resource_type);
        // Any change to a loot power-up's resource activates it at once, whatever the delta.
        if (power_up.PowerUpActivationType == PowerUpActivationType.Loot) { power_up.activate(); }
    }

    private void on_incentivized_reward_granted_listener(ref RewardGrantedInfo info)
    {
        // Counts as success only for a positive reward amount when the ad was opened from the
        // IncentPowerUp source.
        if (info.m_reward_amount > 0 && Main.LastWebRedirectSource == WebRedirectSource.IncentPowerUp) { m_incent_callback_received = true; }
    }

	void Awake()
    {
        // Registers the instance and subscribes to the events that drive the queues, the unlock
        // gifts and the ad wait.
        Instance = this;
        AdSystem.OnRewardGrantedEvent += on_incentivized_reward_granted_listener;
        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        LevelManager.on_level_progression_event += on_level_progression_listener;
        LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
        LevelManager.on_level_quit_event += on_level_quit_listener;
        PlayerResource.on_power_up_changed_event += on_player_resource_power_up_changed_listener;
        PowerUpBase.on_power_up_activation_complete_event += on_power_up_activation_complete_listener;
    }

	// Hidden/internal variables 
    // --------------------------------------------------

    private const string INCENT_LEVEL_ATTEMPTS_SAVE_KEY = "PowerUpManager::IncentAttempts";
    private const string INCENT_COUNT_SAVE_KEY = "PowerUpManager::IncentCount";
    private const string INCENT_DATE_SAVE_KEY = "PowerUpManager::IncentDate";

    /// <summary>
    /// Cache behind PowerUps.
    /// </summary>
    private List<PowerUpBase> m_power_ups;
    private LootTable m_incent_loot_table;
    /// <summary>
    /// Set by a successful ad result or a reward callback; ends the wait loop and leads to the
    /// grant.
    /// </summary>
    private bool m_incent_callback_received;
    /// <summary>
    /// Set by a failed ad result or by the ball entering play; ends the wait with the interrupted
    /// event.
    /// </summary>
    private bool m_incent_interupted;
    /// <summary>
    /// Pre-level power-ups already activated this level; cleared at setup and quit, and read when
    /// weighting the ad pick.
    /// </summary>
    private List<PowerUpBase> m_used_pre_level_power_ups = new List<PowerUpBase>(3);
    /// <summary>
    /// Toggled pre-level selections, activated one at a time after level setup.
    /// </summary>
    private List<PowerUpBase> m_pending_pre_level_power_ups = new List<PowerUpBase>(3);
    /// <summary>
    /// Toggled pre-launch selections, all activated together when the ball goes into play.
    /// </summary>
    private List<PowerUpBase> m_pending_pre_launch_power_ups = new List<PowerUpBase>(3);

    #endregion
}
