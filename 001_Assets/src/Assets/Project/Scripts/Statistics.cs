using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A container for game-specific statistics that are stored to disk and used to trigger certain events.
/// </summary>
public static class Statistics
{
    #region Properties

    public static float AverageDamagePerNormalBall
    {
        // Zero launches yield 0 instead of dividing by zero. For example, 500 damage over 20
        // normal launches gives 25.
        get { return NumNormalBallsLaunched == 0 ? 0.0f : (float)TotalDamageNormalBall / (float)NumNormalBallsLaunched; }
    }

    public static float AverageDamagePerExplosiveBarrel
    {
        get { return NumExplosiveBarrels == 0 ? 0.0f : (float)TotalDamageExplosive / (float)NumExplosiveBarrels; }
    }

    public static float AverageDamagePerFireBall
    {
        get
        {
            // Activations are power ups spent plus elemental world objects activated for the same
            // type. For example, 300 damage over 2 spent and 1 elemental activation gives 100.
            int num_activations = get_num_spent(PlayerResourceType.PowerUpFireball) + get_num_elemental_objects_activated(PlayerResourceType.PowerUpFireball);
            return num_activations == 0 ? 0.0f : (float)TotalDamageFireBall / (float)num_activations;
        }
    }

    public static float AverageDamagePerLightningBall
    {
        get
        {
            // Same denominator rule as the fireball average: spent count plus elemental
            // activations of this type.
            int num_activations = get_num_spent(PlayerResourceType.PowerUpLightningBall) + get_num_elemental_objects_activated(PlayerResourceType.PowerUpLightningBall);
            return num_activations == 0 ? 0.0f : (float)TotalDamageLightningBall / (float)num_activations;
        }
    }

    public static float AverageLostBallLifetime
    {
        // Lifetime is summed as a float while the count is an int. For example, 90 seconds over 3
        // lost balls gives 30.
        get { return NumBallsLost == 0 ? 0.0f : SaveSystem.get_float(TOTAL_LOST_BALL_LIFE_TIME_SAVE_KEY, 0.0f) / (float)NumBallsLost; }
    }

    public static float AveragePaddleBouncesPerBall
    {
        // Zero launches yield 0. For example, 30 bounces over 12 launches gives 2.5.
        get { return NumBallsLaunched == 0 ? 0.0f : (float)NumPaddleBounces / (float)NumBallsLaunched; }
    }

    public static int NumBallsLost
    {
        get { return SaveSystem.get_int(NUM_BALLS_LOST_SAVE_KEY, 0); }
    }

    public static int NumExplosiveBarrels
    {
        get { return SaveSystem.get_int(NUM_EXPLOSIVE_BARRELS_SAVE_KEY, 0); }
    }

    public static int NumLevelCelebrationLootAquired
    {
        // Formats the shared acquired key with the celebration loot keyword.
        get { return SaveSystem.get_int(string.Format(NUM_ACQUIRED_SAVE_KEY, KEY_WORD_EOLC_LOOT), 0); }
    }

    public static int NumLevelCelebrationLootSpawned
    {
        get { return SaveSystem.get_int(NUM_LOOT_SPAWNED_EOLC_SAVE_KEY, 0); }
    }

    public static int NumLootAquired
    {
        // Formats the shared acquired key with the plain loot keyword.
        get { return SaveSystem.get_int(string.Format(NUM_ACQUIRED_SAVE_KEY, KEY_WORD_LOOT), 0); }
    }

    public static int NumLootSpawned
    {
        get { return SaveSystem.get_int(NUM_LOOT_SPAWNED_SAVE_KEY, 0); }
    }

    public static int NumBallsLaunched
    {
        get { return SaveSystem.get_int(NUM_BALLS_LAUNCHED_SAVE_KEY, 0); }
    }

    public static int NumNormalBallsLaunched
    {
        get { return SaveSystem.get_int(NUM_NORMAL_BALLS_LAUNCHED_SAVE_KEY, 0); }
    }

    public static int NumPaddleBounces
    {
        get { return SaveSystem.get_int(NUM_PADDLE_BOUNCES_SAVE_KEY, 0); }
    }

    public static int NumDailyGiftCollected
    {
        get { return SaveSystem.get_int(NUM_DAILY_GIFT_COLLECTED_SAVE_KEY, 0); }
    }

    public static int NumIncentPowerUpActivated
    {
        get { return SaveSystem.get_int(NUM_INCENT_POWER_UP_COLLECTED_SAVE_KEY, 0); }
    }

    public static float PercentLevelCelebrationLootAquired
    {
        // Returns a fraction, not a percentage: 3 acquired of 4 spawned gives 0.75. Zero spawned
        // gives 0.
        get { return NumLevelCelebrationLootSpawned == 0 ? 0.0f : (float)NumLevelCelebrationLootAquired / (float)NumLevelCelebrationLootSpawned; }
    }

    public static float PercentLootAquired
    {
        // Fraction in the same form as the celebration ratio; zero spawned gives 0.
        get { return NumLootSpawned == 0 ? 0.0f : (float)NumLootAquired / (float)NumLootSpawned; }
    }

    public static int TotalAttempts
    {
        get { return SaveSystem.get_int(TOTAL_ATTEMPTS_SAVE_KEY, 0); }
    }

    public static int TotalDamageNormalBall
    {
        get { return SaveSystem.get_int(TOTAL_DAMAGE_NORMAL_SAVE_KEY, 0); }
    }

    public static int TotalDamageExplosive
    {
        get { return SaveSystem.get_int(TOTAL_DAMAGE_EXPLOSIVE_SAVE_KEY, 0); }
    }

    public static int TotalDamageFireBall
    {
        get { return SaveSystem.get_int(TOTAL_DAMAGE_FIREBALL_SAVE_KEY, 0); }
    }

    public static int TotalDamageLightningBall
    {
        get { return SaveSystem.get_int(TOTAL_DAMAGE_LIGHTNING_SAVE_KEY, 0); }
    }

    public static float TotalPlayTime
    {
        // A float total of seconds summed from BallManager.PlayTime.
        get { return SaveSystem.get_float(TOTAL_PLAY_TIME_SAVE_KEY, 0.0f); }
    }

    public static float TotalPowerUpTime
    {
        // Accumulates only non-overlapping timed power up time.
        get { return SaveSystem.get_float(TOTAL_TIME_POWER_UP_SAVE_KEY, 0.0f); }
    }

    #endregion

    #region Methods

    #region Public

    /// <summary>
    /// Wires up event listeners that will update the statistic records to disk.
    /// </summary>
    public static void setup()
    {
        // Each += adds another delegate, so calling setup twice would record every event twice.
        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        LootManager.on_loot_spawned_event += on_loot_spawned_listener;
        LootBase.on_loot_acquired_event += on_loot_acquired_listener;
        PlayerResource.on_resource_changed_event += on_player_resource_changed_listener;
        PowerUpBase.on_power_up_activation_complete_event += on_power_up_activation_complete_listener;
        LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
        LevelManager.on_level_quiting_event += on_level_quiting_listener;
        LevelManager.on_level_quit_event += on_level_quit_listener;
        LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
        WorldObjectActive.on_world_object_activated_event += on_world_object_activated_listener;
        // Damage and murder events share one listener, so a murder's HPDelta is totalled with
        // ordinary damage.
        WorldObjectBase.on_world_object_damage_event += on_world_object_damage_or_murder_listener;
        WorldObjectBase.on_world_object_murder_complete_event += on_world_object_damage_or_murder_listener;
        WorldObjectBase.on_world_object_spawned_complete_event += on_world_object_spawned_complete_listener;
    }

    /// <summary>
    /// Gets the number of DDA assist points the player received for the specified level.
    /// </summary>
    /// <param name="level">The level to query DDA assist points for.</param>
    /// <returns>The number of assist points the player received on the specified level.</returns>
    public static int get_assist_points(LevelDefinition level)
    {
        // Keyed by level ObjectName, so levels sharing a name share one value. A null level throws
        // when ObjectName is read.
        return SaveSystem.get_int(string.Format(ASSIST_POINTS_SAVE_KEY, level.ObjectName), 0);
    }

    /// <summary>
    /// Gets the number of elemental world objects of the specified type that have been activated.
    /// </summary>
    /// <param name="power_up_type">The type of PlayerResourceType.PowerUpElemental to query for.</param>
    /// <returns>If the specified type exists, returns the number of elemental world objects of the specified type that have been activated. Otherwise returns zero.</returns>
    public static int get_num_elemental_objects_activated(PlayerResourceType power_up_type)
    {
        // Elemental power up types are ordered after the __PowerUpElemental__ marker. The marker
        // and anything before it return zero without reading the save.
        if (power_up_type <= PlayerResourceType.__PowerUpElemental__)
        {
            return 0;
        }

        // The key uses the enum's name, so renaming a PlayerResourceType member leaves earlier
        // saved counts under the old key.
        return SaveSystem.get_int(string.Format(NUM_ELEMENTAL_ACTIVATED_SAVE_KEY, power_up_type.ToString()), 0);
    }

    /// <summary>
    /// Gets the number of balls the player has lost on the specified level.
    /// </summary>
    /// <param name="level">The level to query on.</param>
    /// <returns>The number of balls the player has lost on the specified level.</returns>
    public static int get_num_balls_lost(LevelDefinition level)
    {
        return SaveSystem.get_int(string.Format(NUM_BALLS_LOST_PER_LEVEL_SAVE_KEY, level.ObjectName), 0);
    }

    /// <summary>
    /// Gets the amount of loot of the specified type that has been acquired on the current level.
    /// </summary>
    /// <param name="resource_type">The loot type to check for the current level.</param>
    /// <returns>Returns the amount of loot of the specified type on the current level. If the specified type is not found zero is returned.</returns>
    public static int get_num_loot_acquired_current_level(PlayerResourceType resource_type)
    {
        int acquired_count = 0;
        // TryGetValue leaves 0 when the type has no entry this level.
        s_current_level_loot.TryGetValue(resource_type, out acquired_count);
        return acquired_count;
    }

    /// <summary>
    /// Gets the amount of power ups of the specified type that has activated during the current level.
    /// </summary>
    /// <param name="resource_type">The power up type to check for the current level.</param>
    /// <returns>Returns the amount of the specified power up type activated during the current level. If the specified type is not found zero is returned.</returns>
    public static int get_num_activated_current_level(PlayerResourceType resource_type)
    {
        int activated_count = 0;
        // Missing types report 0, the same as the loot lookup.
        s_current_level_power_ups.TryGetValue(resource_type, out activated_count);
        return activated_count;
    }

    /// <summary>
    /// Gets the number of times the player has acquired the specified resource type.
    /// </summary>
    /// <param name="resource_type">The resource type to query.</param>
    /// <returns>The total amount acquired of the resource type.</returns>
    public static int get_num_acquired(PlayerResourceType resource_type)
    {
        // A missing key reads as 0. Values are stored only through
        // on_player_resource_changed_listener.
        return SaveSystem.get_int(string.Format(NUM_ACQUIRED_SAVE_KEY, resource_type.ToString()), 0);
    }

    /// <summary>
    /// Gets the number of times the player has spent the specified resource type.
    /// </summary>
    /// <param name="resource_type">The resource type to query.</param>
    /// <returns>The total amount spent of the resource type.</returns>
    public static int get_num_spent(PlayerResourceType resource_type)
    {
        // Holds positive totals, because spends are stored negated.
        return SaveSystem.get_int(string.Format(NUM_SPENT_SAVE_KEY, resource_type.ToString()), 0);
    }

    /// <summary>
    /// Gets the number of times the player has attempted to play (not complete) the specified level.
    /// </summary>
    /// <param name="level">The level definition to get the attempt count for.</param>
    /// <returns>The number of attempts for the level.</returns>
    public static int get_times_attempted(LevelDefinition level)
    {
        return SaveSystem.get_int(string.Format(TIMES_ATTEMPTED_SAVE_KEY, level.ObjectName), 0);
    }

    /// <summary>
    /// Gets the number of times the player has completed the specified level.
    /// </summary>
    /// <param name="level">The level definition to get the completed count for.</param>
    /// <returns>The number of completions for the level.</returns>
    public static int get_times_completed(LevelDefinition level)
    {
        return SaveSystem.get_int(string.Format(TIMES_COMPLETED_SAVE_KEY, level.ObjectName), 0);
    }

    /// <summary>
    /// Gets the play time spent on the specified level.
    /// </summary>
    /// <param name="level">The level definition to get the play time for.</param>
    /// <returns>The play time spent on the specified level.</returns>
    public static float get_play_time(LevelDefinition level)
    {
        return SaveSystem.get_float(string.Format(PLAY_TIME_PER_LEVEL_SAVE_KEY, level.ObjectName), 0.0f);
    }

    #endregion

    #region Private

    /// <summary>
    /// Updates total play time statistics.
    /// </summary>
    /// <param name="state">The state the ball has transitioned to.</param>
    private static void on_ball_state_changed_listener(BallState state)
    {
        // Lifetime is recorded only on a transition out of InPlay while a level is loaded. For
        // example, InPlay sets the flag and returns, then Lost falls through and records PlayTime
        // once. A second Lost in a row finds the flag false and records nothing. With no current
        // level the flag just follows the new state.
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition == null || state == BallState.InPlay || !s_ball_was_in_play)
        {
            s_ball_was_in_play = state == BallState.InPlay;
            return;
        }

        // Clear the flag before recording so a repeated non-InPlay state cannot add the same
        // PlayTime twice.
        s_ball_was_in_play = false;

        // Track total play time.
        increment_value(TOTAL_PLAY_TIME_SAVE_KEY, MonoBehaviourSingleton<BallManager>.Instance.PlayTime);
        // The same PlayTime is added to the all-time total and to this level's total, keyed by
        // ObjectName.
        increment_value(string.Format(PLAY_TIME_PER_LEVEL_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName), MonoBehaviourSingleton<BallManager>.Instance.PlayTime);

        // Track total lost ball life span.
        if (!LevelCelebration.IsPlaying)
        {
            // Note the additional ball life time gained during the level celebration should not count against the player.
            increment_value(TOTAL_LOST_BALL_LIFE_TIME_SAVE_KEY, MonoBehaviourSingleton<BallManager>.Instance.PlayTime);
        }
    }

    /// <summary>
    /// Updates the num activated count for the specific power up type.
    /// </summary>
    /// <param name="power_up">The power up that activated.</param>
    private static void on_power_up_activation_complete_listener(PowerUpBase power_up)
    {
        int current_count = 0;
        // An absent type reads as 0, so the first activation stores 1.
        s_current_level_power_ups.TryGetValue(power_up.PlayerResourceType, out current_count);
        s_current_level_power_ups[power_up.PlayerResourceType] = current_count + 1;

        // Untimed power ups are only counted per level; they add no active time.
        PowerUpTimed timed_power_up = power_up as PowerUpTimed;

        if (timed_power_up == null)
        {
            return;
        }

        // Check and see if more power ups are active; If not accumulate active time.
        List<PowerUpTimed> active_power_ups = MonoBehaviourSingleton<PowerUpManager>.Instance.get_active_timed_power_ups();
        // Drop the completing power up from the list so it is not measured against its own
        // remaining time.
        active_power_ups.Remove(timed_power_up);
        // Starts at zero, so with no other timed power up active the full ActivationDuration is
        // recorded.
        float longest_active_duration = 0.0f;
        active_power_ups.ForEach(x => longest_active_duration = Mathf.Max(longest_active_duration, x.TimeRemaining));
        
        // Time that overlaps other timed power ups still running is left for them to count when
        // they complete, so overlap is not counted twice. For example, a 10s activation with
        // another power up at 4s remaining records 6s. If another outlasts it, the result is zero
        // or negative and nothing is recorded.
        float power_up_active_time = timed_power_up.ActivationDuration - longest_active_duration;
        
        if (power_up_active_time > 0.0f)
        {
            increment_value(TOTAL_TIME_POWER_UP_SAVE_KEY, power_up_active_time);
        }
    }

    /// <summary>
    /// Updates the total loot spawned count.
    /// </summary>
    /// <param name="loot">The loot that just spawned.</param>
    private static void on_loot_spawned_listener(LootBase loot)
    {
        increment_value(NUM_LOOT_SPAWNED_SAVE_KEY, 1);

        // Celebration spawns are also included in the overall spawn count above, so the
        // celebration count is a subset of the total.
        if (LevelCelebration.IsPlaying)
        {
            increment_value(NUM_LOOT_SPAWNED_EOLC_SAVE_KEY, 1);
        }
    }

    /// <summary>
    /// Updates the total loot acquired count.
    /// </summary>
    /// <param name="loot_event_data">Event data for the looted looted.</param>
    private static void on_loot_acquired_listener(LootEventData loot_event_data)
    {
        increment_value(string.Format(NUM_ACQUIRED_SAVE_KEY, KEY_WORD_LOOT), 1);

        // Celebration loot is counted in both the overall and celebration totals.
        if (LevelCelebration.IsPlaying)
        {
            increment_value(string.Format(NUM_ACQUIRED_SAVE_KEY, KEY_WORD_EOLC_LOOT), 1);
        }

        // Adds one per resource entry in the loot, not the entry's amount.
        foreach (PlayerResourceChangeData data in loot_event_data.PlayerResources)
        {
            int loot_count = 0;
            s_current_level_loot.TryGetValue(data.PlayerResourceType, out loot_count);
            s_current_level_loot[data.PlayerResourceType] = loot_count + 1;
        }
    }

    /// <summary>
    /// Updates the total acquired and spent values for the resource type based on the change.
    /// </summary>
    /// <param name="resource_type">The resource type that changed.</param>
    /// <param name="amount">The new amount of resource.</param>
    /// <param name="delta">The change in the amount of resource.</param>
    /// <param name="source">The source that triggered the resource change.</param>
    private static void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceSource source)
    {
        // A zero delta records neither acquired nor spent.
        if (delta > 0)
        {
            increment_value(string.Format(NUM_ACQUIRED_SAVE_KEY, resource_type.ToString()), delta);
        }
        else if (delta < 0)
        {
            // Negate so the spent total stays a positive count.
            increment_value(string.Format(NUM_SPENT_SAVE_KEY, resource_type.ToString()), -delta);
        }

        // Track daily gifts.
        if (source == PlayerResourceSource.DailyGift)
        {
            increment_value(NUM_DAILY_GIFT_COLLECTED_SAVE_KEY, 1);
        }
        // Track rewarded ads.
        else if (source == PlayerResourceSource.AdVideo && resource_type > PlayerResourceType.__PowerUpPassive__)
        {
            increment_value(NUM_INCENT_POWER_UP_COLLECTED_SAVE_KEY, 1);
        }

        // Check for ball launch requests.
        if (resource_type == PlayerResourceType.LevelBalls && source == PlayerResourceSource.BallLaunch)
        {
            // Counts every launch, with or without power ups. AveragePaddleBouncesPerBall divides
            // by this.
            increment_value(NUM_BALLS_LAUNCHED_SAVE_KEY, 1);

            // Only power ups that launch with the regular ball will be tracked in the normal launch count.
            if (!MonoBehaviourSingleton<BallManager>.Instance.LaunchBall.IsAnyPowerUpActive)
            {
                increment_value(NUM_NORMAL_BALLS_LAUNCHED_SAVE_KEY, 1);
            }
        }
    }

    /// <summary>
    /// When the level setup is complete update the number of times attempted for the active level and save the level's assist points.
    /// </summary>
    private static void on_level_setup_complete_listener()
    {
        // Attempts are counted whenever setup completes. Assist points are stored only when the
        // current level is being played, and set_int overwrites the previous value rather than
        // adding to it.
        increment_value(string.Format(TIMES_ATTEMPTED_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName), 1);

        if (MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel)
        {
            SaveSystem.set_int(string.Format(ASSIST_POINTS_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName), MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelAssistPoints);
        }
    }

    /// <summary>
    /// When the level is quiting update stats that require cleanup.
    /// </summary>
    /// <param name="source">The source of the level quit event.</param>
    private static void on_level_quiting_listener(LevelQuitSource source)
    {
        // These are added once per quit, so they are totals across all attempts.
        increment_value(NUM_PADDLE_BOUNCES_SAVE_KEY, MonoBehaviourSingleton<Paddle>.Instance.BallBounces);
        increment_value(NUM_BALLS_LOST_SAVE_KEY, MonoBehaviourSingleton<BallManager>.Instance.LostBallCount);
        increment_value(TOTAL_ATTEMPTS_SAVE_KEY, 1);

        // When the player has completed the level but quits early before the level rewards popup is displayed it counts as an
        // additional completed level, check that option here.
        int times_completed = get_times_completed(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition);
        // On a LevelComplete quit this run's completion has already been added by
        // on_all_objectives_complete_listener, so only a count above 1 means an earlier
        // completion. For example, a first clear has times_completed == 1 and still records
        // per-level lost balls. Any other quit source treats any completion as earlier.
        bool already_completed = source == LevelQuitSource.LevelComplete ? times_completed > 1 : times_completed > 0;

        // All time balls lost should not include repeat plays.
        if (!already_completed)
        {
            // Per-level lost balls count only runs before the level's first completion. The
            // all-time total above counts every run.
            increment_value(string.Format(NUM_BALLS_LOST_PER_LEVEL_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName), MonoBehaviourSingleton<BallManager>.Instance.LostBallCount);
        }
    }

    /// <summary>
    /// Clean up collected loot and activated power ups.
    /// </summary>
    private static void on_level_quit_listener(LevelQuitSource source)
    {
        // The per-level tallies reset on quit so the next level starts from zero.
        s_current_level_loot.Clear();
        s_current_level_power_ups.Clear();
    }

    /// <summary>
    /// When all objectives are complete update the level completion counts.
    /// </summary>
    private static void on_all_objectives_complete_listener(ObjectiveBase final_objective)
    {
        increment_value(string.Format(TIMES_COMPLETED_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.ObjectName), 1);
    }

    /// <summary>
    /// When a world object is activated update the related stats.
    /// </summary>
    private static void on_world_object_activated_listener(WorldObjectBase world_object)
    {
        // Only elemental world objects are counted; other activations are ignored.
        WorldObjectElemental world_object_elemental = world_object as WorldObjectElemental;

        if (world_object_elemental == null)
        {
            return;
        }

        increment_value(string.Format(NUM_ELEMENTAL_ACTIVATED_SAVE_KEY, world_object_elemental.PowerUpType.ToString()), 1);
    }

    /// <summary>
    /// Records when world object's take damage.
    /// </summary>
    /// <param name="damage_event_data">Damage event data.</param>
    private static void on_world_object_damage_or_murder_listener(DamageEventData damage_event_data)
    {
        // Track damage from explosive world objects.
        if (damage_event_data.DamageType == DamageType.Explosive)
        {
            increment_value(TOTAL_DAMAGE_EXPLOSIVE_SAVE_KEY, damage_event_data.HPDelta);
        }
        else if (damage_event_data.Culprit is PowerUpLightningBallLogic)
        {
            increment_value(TOTAL_DAMAGE_LIGHTNING_SAVE_KEY, damage_event_data.HPDelta);
        }
        else
        {
            // Damage from any other culprit that is not a Ball is not recorded.
            Ball ball = damage_event_data.Culprit as Ball;

            if (ball == null)
            {
                return;
            }

            // No power ups are active, this is the normal ball.
            if (!ball.IsAnyPowerUpActive)
            {
                increment_value(TOTAL_DAMAGE_NORMAL_SAVE_KEY, damage_event_data.HPDelta);
            }
            else
            {
                // The fireball and lightning checks are independent. A ball with both active adds
                // the same HPDelta to both totals.
                if (ball.is_power_up_active(MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up<PowerUpFireball>()))
                {
                    increment_value(TOTAL_DAMAGE_FIREBALL_SAVE_KEY, damage_event_data.HPDelta);
                }

                if (ball.is_power_up_active(MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up<PowerUpLightningBall>()))
                {
                    increment_value(TOTAL_DAMAGE_LIGHTNING_SAVE_KEY, damage_event_data.HPDelta);
                }
            }
        }
    }

    /// <summary>
    /// Tracks world object spawn statistics.
    /// </summary>
    /// <param name="world_object">The world object that just spawned.</param>
    private static void on_world_object_spawned_complete_listener(WorldObjectBase world_object)
    {
        // Track explosive world objects that have spawn into the level.
        if (world_object.WorldObjectType == WorldObjectType.Explosive)
        {
            // The int overload defaults delta to 1.
            increment_value(NUM_EXPLOSIVE_BARRELS_SAVE_KEY);
        }
    }

    /// <summary>
    /// Increments the int value associated with the specific key by delta.
    /// </summary>
    /// <param name="save_key">The key that identifies the save value to increment.</param>
    /// <param name="delta">The amount to increment the value.</param>
    private static void increment_value(string save_key, int delta = 1)
    {
        // Read, add, write; a missing key starts from 0. Int addition is unchecked by default, so
        // a total past int.MaxValue wraps.
        SaveSystem.set_int(save_key, SaveSystem.get_int(save_key, 0) + delta);
    }

    /// <summary>
    /// Increments the float value associated with the specific key by delta.
    /// </summary>
    /// <param name="save_key">The key that identifies the save value to increment.</param>
    /// <param name="delta">The amount to increment the value.</param>
    private static void increment_value(string save_key, float delta)
    {
        // Float totals lose precision as they grow large. A missing key starts from 0.
        SaveSystem.set_float(save_key, SaveSystem.get_float(save_key, 0.0f) + delta);
    }

    #endregion

    #region EOLC = End Of Level Celebration

    /// <summary>
    /// Constant key to look up number of times the player has attempted a level.
    /// </summary>
    public const string TOTAL_ATTEMPTS_SAVE_KEY = "Statistics::TotalAttempts";

    /// <summary>
    /// Key to look up the number of assist points the player received on the specified level.
    /// </summary>
    private const string ASSIST_POINTS_SAVE_KEY = "Statistics::AssistPoints{0}";

    /// <summary>
    /// Increments the number of resources acquired for the resource type specified in the key.
    /// </summary>
    private const string NUM_ACQUIRED_SAVE_KEY = "Statistics::Num{0}Acquired";

    /// <summary>
    /// Saves the number of balls the player lost per level.
    /// </summary>
    private const string NUM_BALLS_LOST_PER_LEVEL_SAVE_KEY = "Statistics::NumBallsLost{0}";

    /// <summary>
    /// Increments the number of balls lost in the game.
    /// </summary>
    private const string NUM_BALLS_LOST_SAVE_KEY = "Statistics::NumBallsLost";

    /// <summary>
    /// Increments the number of times the player has collected daily gifts.
    /// </summary>
    private const string NUM_DAILY_GIFT_COLLECTED_SAVE_KEY = "Statistics::NumDailyGiftCollected";

    /// <summary>
    /// Increments the number of times the player has activated an incent power up.
    /// </summary>
    private const string NUM_INCENT_POWER_UP_COLLECTED_SAVE_KEY = "Statistics::NumIncentPowerUpCollected";

    /// <summary>
    /// Increments the number of times the player has activated a world object elemental.
    /// </summary>
    private const string NUM_ELEMENTAL_ACTIVATED_SAVE_KEY = "Statistics::Num{0}ElementalActivated";

    private const string NUM_EXPLOSIVE_BARRELS_SAVE_KEY = "Statistics::Num{0}ElementalActivated";

    private const string NUM_LOOT_SPAWNED_SAVE_KEY = "Statistics::NumLootSpawned";

    private const string NUM_LOOT_SPAWNED_EOLC_SAVE_KEY = "Statistics::NumLootSpawnedEOLC";

    private const string NUM_BALLS_LAUNCHED_SAVE_KEY = "Statistics::NumBallsLaunched";

    private const string NUM_NORMAL_BALLS_LAUNCHED_SAVE_KEY = "Statistics::NumNormalBallsLaunched";

    private const string NUM_PADDLE_BOUNCES_SAVE_KEY = "Statistics::NumPaddleBounces";

    /// <summary>
    /// Increments the number of resources spent for the resource type specified in the key.
    /// </summary>
    private const string NUM_SPENT_SAVE_KEY = "Statistics::Num{0}Spent";

    /// <summary>
    /// Saves the play time a player levels on each level.
    /// </summary>
    private const string PLAY_TIME_PER_LEVEL_SAVE_KEY = "Statistics::PlayTime{0}";

    /// <summary>
    /// Constant key to look up number of times the player has attempted a particular level.
    /// </summary>
    private const string TIMES_ATTEMPTED_SAVE_KEY = "Statistics::Times{0}Attempted";

    /// <summary>
    /// Constant key to look up number of times the player has completed a particular level.
    /// </summary>
    private const string TIMES_COMPLETED_SAVE_KEY = "Statistics::Times{0}Completed";

    /// <summary>
    /// Increments damage the player has acquired from a bal with no active power ups.
    /// </summary>
    private const string TOTAL_DAMAGE_NORMAL_SAVE_KEY = "Statistics::DamageNormal";

    /// <summary>
    /// Increments damage the player has acquired from an explosive barrel.
    /// </summary>
    private const string TOTAL_DAMAGE_EXPLOSIVE_SAVE_KEY = "Statistics::DamageExplosive";

    /// <summary>
    /// Increments damage the player has acquired while fireball is active.
    /// </summary>
    private const string TOTAL_DAMAGE_FIREBALL_SAVE_KEY = "Statistics::DamageFireball";

    /// <summary>
    /// Increments damage the player has acquired from lightning.
    /// </summary>
    private const string TOTAL_DAMAGE_LIGHTNING_SAVE_KEY = "Statistics::DamageLightning";

    /// <summary>
    /// Stored with set_float, so it must only be read with get_float.
    /// </summary>
    private const string TOTAL_PLAY_TIME_SAVE_KEY = "Statistics::PlayTime";

    /// <summary>
    /// Read with get_float by AverageLostBallLifetime.
    /// </summary>
    private const string TOTAL_LOST_BALL_LIFE_TIME_SAVE_KEY = "Statistics::LostBallLifeTime";

    /// <summary>
    /// Read with get_float by TotalPowerUpTime.
    /// </summary>
    private const string TOTAL_TIME_POWER_UP_SAVE_KEY = "Statistics::PowerUpTime";

    /// <summary>
    /// These keywords fill the same format as resource type names in get_num_acquired, so they must
    /// stay distinct from every PlayerResourceType name.
    /// </summary>
    private const string KEY_WORD_LOOT = "Loot";

    private const string KEY_WORD_EOLC_LOOT = "EOLCLoot";

    /// <summary>
    /// Tracks the loot the player has collected on the current level.
    /// </summary>
    private static Dictionary<PlayerResourceType, int> s_current_level_loot = new Dictionary<PlayerResourceType, int>(5);

    /// <summary>
    /// Tracks the power ups the player has collected on the current level.
    /// </summary>
    private static Dictionary<PlayerResourceType, int> s_current_level_power_ups = new Dictionary<PlayerResourceType, int>(9);

    /// <summary>
    /// Tracks whether the ball was last in play so its lifetime is recorded when it leaves play.
    /// </summary>
    private static bool s_ball_was_in_play = false;

    #endregion
    #endregion
}
