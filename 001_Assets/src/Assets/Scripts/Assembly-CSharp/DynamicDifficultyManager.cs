/*
 * Scales level difficulty from the player's track record by spending a per-level budget of assist
 * points on making the loaded level easier. Finished levels get a grade from how many balls were
 * launched compared with par. Those grades feed a decayed weighted average, the player rating,
 * which sets how many points each load adds to the budget. When a level's objects load, a
 * weighted-random tuning table of improvable items is built: dynamic floats, ball acceleration,
 * paddle length, swappable world objects and pending loot. Picks from that table are improved
 * until the budget, the table or the iteration cap runs out. Budget, fail and launch counts,
 * rating and grades all live in SaveSystem, so they persist between sessions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Registers itself as the singleton in Awake. Its assist-point tables are set in the inspector and
/// sorted by Awake, so it must be awake before any level loads its objects.
/// </summary>
public class DynamicDifficultyManager : MonoBehaviourSingleton<DynamicDifficultyManager> {
    #region Types
    /// <summary>
    /// One candidate in the tuning table. Payload holds the object the improve handler works on,
    /// and Weight sets its odds in the weighted-random pick.
    /// </summary>
    private class TuningTableEntry : IWeightedObject {
        #region Methods
        public override String ToString() {
            return String.Format("TuningTableEntry: Type={0}, Weight={1}", TuningTableEntryType, Weight);
        }
        #endregion

        #region Properties
        public TuningTableEntryType TuningTableEntryType { get; set; }
        public System.Object Payload { get; set; }
        public Int32 Weight { get; set; }
        #endregion
    }

    /// <summary>
    /// Inspector row giving the pick weight for one kind of tuning table entry. build_tuning_table
    /// reads one row per kind.
    /// </summary>
    [Serializable]
    public class TuningTableEntryWeight {
        #region Properties
        public TuningTableEntryType TuningTableEntryType {
            get { return m_table_entry_type; }
        }

        /// <summary>
        /// BallAcceleration ignores the serialized weight and always reads it from the ABVariables
        /// setting instead.
        /// </summary>
        public Int32 Weight {
            get {
                if (TuningTableEntryType == TuningTableEntryType.BallAcceleration) {
                    return ABVariables.BALL_SPEED_TIMER_WEIGHT.Value;
                }

                return m_weight;
            }
        }
        #endregion

        #region Fields
        [SerializeField]
        private Int32 m_weight;
        [SerializeField]
        private TuningTableEntryType m_table_entry_type = TuningTableEntryType.Invalid;
        #endregion
    }

    /// <summary>
    /// Cost of loot whose dominant resource is this type. A larger AssistPoints value means the
    /// loot helps the player more, so swapping to it costs more of the budget.
    /// </summary>
    [Serializable]
    public class PlayerResourceAssistPoints {
        #region Properties
        public PlayerResourceType PlayerResourceType {
            get { return m_player_resource_type; }
        }

        public Int32 AssistPoints {
            get { return m_assist_points; }
        }
        #endregion

        #region Fields
        [SerializeField]
        private Int32 m_assist_points;
        [SerializeField]
        private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
        #endregion
    }

    /// <summary>
    /// Cost of a world object keyed by both type and vitality, so the same type can appear once per
    /// vitality with a different price.
    /// </summary>
    [Serializable]
    public class WorldObjectAssistPoints {
        #region Properties
        public WorldObjectType WorldObjectType {
            get { return m_world_object_type; }
        }

        /// <summary>
        /// Assignments only take effect in the editor outside play mode. During play the setter
        /// ignores them, so the lookup key cannot shift mid-game.
        /// </summary>
        public Vitality Vitality {
            get { return m_vitality; }
            set { if (Application.isEditor && !Application.isPlaying) { m_vitality = value; } }
        }

        public Int32 AssistPoints {
            get { return m_assist_points; }
        }
        #endregion

        #region Fields
        [SerializeField]
        private Int32 m_assist_points;
        [SerializeField]
        private WorldObjectType m_world_object_type = WorldObjectType.Invalid;
        [SerializeField]
        private Vitality m_vitality = Vitality.One;
        #endregion
    }
    #endregion

    #region Methods
    /// <summary>
    /// The Conditional attributes remove every call to this method unless UNITY_EDITOR or DEBUG is
    /// defined. The PlayerRating setter still clamps the result to 0..1 and raises the change
    /// event.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public void debug_change_player_rating(Single delta) {
        PlayerRating += delta;
    }

    /// <summary>
    /// Debug-only nudge of the saved budget, rounded toward zero and kept within
    /// 0..MaxAssistPoints. It does nothing unless a level is being played.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
    public void debug_change_assist_points(Single delta) {
        if (!MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel) {
            return;
        }

        LevelBase level = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel;
        if (level == null) {
            return;
        }

        CurrentLevelAssistPoints = (Int32)Mathf.Clamp(CurrentLevelAssistPoints + delta, 0, MaxAssistPoints);
    }

    /// <summary>
    /// Returns null when no table exists for the variant. Otherwise it returns a weighted random
    /// entry from that table.
    /// </summary>
    public DynamicWorldObjectTable.Entry get_random_entry(DynamicWorldObjectTableVariant variant) {
        DynamicWorldObjectTable dynamic_world_object_table = m_dynamic_world_object_tables.Find(x => x.DynamicWorldObjectTableVariant == variant);
        if (dynamic_world_object_table == null) {
            return null;
        }

        return WeightedObjectHelper.get_random_weighted_entry<DynamicWorldObjectTable.Entry>(dynamic_world_object_table.Entries);
    }

    /// <summary>
    /// Works out the largest budget the level could absorb, meaning what it would cost to upgrade
    /// everything from its cheapest to its dearest option. As a side effect, it also sorts every
    /// table's entries by cost in descending order, in place.
    /// </summary>
    public void calculate_max_assist_points(LevelBase level, List<WorldObjectBase> world_objects) {
        // Tables must be gathered and set up before their entries are sorted and read.
        setup_dynamic_world_object_tables();

        level.MaxAssistPoints = 0;

        var dynamic_world_object_min_assist_points = new Dictionary<DynamicWorldObjectTableVariant, Int32>();
        var dynamic_world_object_max_assist_points = new Dictionary<DynamicWorldObjectTableVariant, Int32>();

        var loot_entry_counts = new Dictionary<LootTableVariant, Int32>();
        var loot_entry_min_assist_points = new Dictionary<LootTableVariant, Int32>();
        var loot_entry_max_assist_points = new Dictionary<LootTableVariant, Int32>();

        foreach (DynamicWorldObjectTable table in m_dynamic_world_object_tables) {
            // After this descending sort, the first entry is the most expensive and the last is
            // the cheapest, which is how the min and max below are read.
            table.Entries.Sort((x, y) => get_assist_points(y).CompareTo(get_assist_points(x)));
            dynamic_world_object_min_assist_points[table.DynamicWorldObjectTableVariant] = get_assist_points(table.Entries.last());
            dynamic_world_object_max_assist_points[table.DynamicWorldObjectTableVariant] = get_assist_points(table.Entries.first());
        }

        // Loot is counted per variant first and priced after the object loop, because every object
        // using a variant adds the same max-minus-min spread.
        foreach (LootTable table in MonoBehaviourSingleton<LootManager>.Instance.LootTables) {
            table.Entries.Sort((x, y) => get_assist_points(y).CompareTo(get_assist_points(x)));
            loot_entry_min_assist_points[table.LootTableVariant] = get_assist_points(table.Entries.last());
            loot_entry_max_assist_points[table.LootTableVariant] = get_assist_points(table.Entries.first());

            loot_entry_counts[table.LootTableVariant] = 0;
        }

        foreach (WorldObjectBase world_object in world_objects) {
            LootTableEntryData loot_entry_data = world_object.GetComponent<LootTableEntryData>();
            // Variants missing from LootManager's tables are skipped, so their objects add nothing
            // to the maximum.
            if (loot_entry_data != null && loot_entry_counts.ContainsKey(loot_entry_data.LootTableVariant)) {
                loot_entry_counts[loot_entry_data.LootTableVariant]++;
            }

            DynamicWorldObjectTableEntryData dynamic_world_object_table_entry_data = world_object.GetComponent<DynamicWorldObjectTableEntryData>();
            if (dynamic_world_object_table_entry_data != null) {
                DynamicWorldObjectTableVariant variant = dynamic_world_object_table_entry_data.DynamicWorldObjectTableVariant;

                // Adds the spread between the dearest and cheapest entries of the object's table.
                // For example, a variant ranging from 1 to 6 points adds 5 per object.
                if (dynamic_world_object_max_assist_points.ContainsKey(variant) && dynamic_world_object_min_assist_points.ContainsKey(variant)) {
                    level.MaxAssistPoints += (dynamic_world_object_max_assist_points[variant] - dynamic_world_object_min_assist_points[variant]);
                }
            }

            // Each dynamic float adds its full AssistPoints value to the maximum.
            foreach (DynamicDifficultyFloat dynamic_difficulty_float in world_object.DynamicDifficultyFloats) {
                level.MaxAssistPoints += dynamic_difficulty_float.AssistPoints;
            }
        }

        foreach (var pair in loot_entry_counts) {
            // Count times spread. For example, 4 objects on a variant whose loot costs 2 to 7
            // points add 4 × 5 = 20.
            level.MaxAssistPoints += (pair.Value * (loot_entry_max_assist_points[pair.Key] - loot_entry_min_assist_points[pair.Key]));
        }
    }

    /// <summary>
    /// Prices a loot entry by its dominant resource type. A null entry, an Invalid type or a type
    /// with no configured row all count as 0, so these sort as the cheapest.
    /// </summary>
    private Int32 get_assist_points(LootTable.Entry entry) {
        if (entry == null) {
            return 0;
        }

        PlayerResourceType player_resource_type = entry.get_dominant_player_resource_type();
        if (player_resource_type == PlayerResourceType.Invalid) {
            return 0;
        }

        PlayerResourceAssistPoints player_resource_assist_points = m_player_resource_assist_points.Find(x => x.PlayerResourceType == player_resource_type);
        if (player_resource_assist_points == null) {
            return 0;
        }

        return player_resource_assist_points.AssistPoints;
    }

    /// <summary>
    /// Prices a table entry by exact type and vitality match. Null entries, Invalid types and
    /// unmatched pairs cost 0.
    /// </summary>
    private Int32 get_assist_points(DynamicWorldObjectTable.Entry entry) {
        if (entry == null) {
            return 0;
        }

        if (entry.WorldObjectType == WorldObjectType.Invalid) {
            return 0;
        }

        WorldObjectAssistPoints world_object_assist_points = m_world_object_assist_points.Find(x => x.WorldObjectType == entry.WorldObjectType && x.Vitality == entry.Vitality);
        if (world_object_assist_points == null) {
            return 0;
        }

        return world_object_assist_points.AssistPoints;
    }

    /// <summary>
    /// The main spending pass. It tops up the saved budget, builds the table, then repeatedly picks
    /// a weighted random entry and improves it. The budget must be set before build_tuning_table,
    /// because the is_optimal checks used there filter candidates by m_remaining_assist_points.
    /// </summary>
    private void spend_assist_points(List<WorldObjectBase> world_objects) {
        m_remaining_assist_points = calculate_current_assist_points();

        build_tuning_table(world_objects);
        Int32 iteration = 0;
        // Each improve handler subtracts what it spent and removes entries that are now optimal or
        // could not be improved, which is how the loop shrinks the table.
        while (m_remaining_assist_points > 0 && m_tuning_table.Count > 0) {
            TuningTableEntry entry = WeightedObjectHelper.get_random_weighted_entry<TuningTableEntry>(m_tuning_table);
            switch (entry.TuningTableEntryType) {
                case TuningTableEntryType.BallAcceleration:
                case TuningTableEntryType.DynamicFloat:
                case TuningTableEntryType.PaddleLength:
                    improve_dynamic_float_entry(entry);
                    break;
                case TuningTableEntryType.Loot:
                    improve_loot_entry(entry);
                    break;
                case TuningTableEntryType.WorldObject:
                    improve_world_object_entry(entry);
                    break;
            }

            // Caps the number of picks at MAX_SPEND_ITERATIONS. This ends the loop even when picks
            // neither use up the budget nor empty the table.
            if (++iteration == MAX_SPEND_ITERATIONS) {
                break;
            }
        }
    }

    /// <summary>
    /// Reuses the list between levels, clearing it instead of reallocating.
    /// </summary>
    private void build_tuning_table(List<WorldObjectBase> world_objects) {
        if (m_tuning_table == null) {
            m_tuning_table = new List<TuningTableEntry>(1000);
        } else {
            m_tuning_table.Clear();
        }

        Int32 weight_acceleration_timer = m_tuning_table_weights.Find(x => x.TuningTableEntryType == TuningTableEntryType.BallAcceleration).Weight;
        Int32 weight_paddle_length      = m_tuning_table_weights.Find(x => x.TuningTableEntryType == TuningTableEntryType.PaddleLength).Weight;
        Int32 weight_dynamic_float      = m_tuning_table_weights.Find(x => x.TuningTableEntryType == TuningTableEntryType.DynamicFloat).Weight;
        Int32 weight_loot               = m_tuning_table_weights.Find(x => x.TuningTableEntryType == TuningTableEntryType.Loot       ).Weight;
        Int32 weight_world_object       = m_tuning_table_weights.Find(x => x.TuningTableEntryType == TuningTableEntryType.WorldObject).Weight;

        // Ball acceleration and paddle length are always added, whatever their state. Their
        // payloads go to improve_dynamic_float_entry, which drops the entry if the payload isn't a
        // DynamicDifficultyFloat.
        m_tuning_table.Add(new TuningTableEntry { TuningTableEntryType = TuningTableEntryType.BallAcceleration, Payload = MonoBehaviourSingleton<BallManager>.Instance.BallAccelerationTime, Weight = weight_acceleration_timer });
        m_tuning_table.Add(new TuningTableEntry { TuningTableEntryType = TuningTableEntryType.PaddleLength,      Payload = MonoBehaviourSingleton<Paddle>.Instance.ColliderLength,      Weight = weight_paddle_length      });

        foreach (WorldObjectBase world_object in world_objects) {
            List<DynamicDifficultyFloat> dynamic_difficulty_floats = world_object.DynamicDifficultyFloats;
            foreach (DynamicDifficultyFloat dynamic_difficulty_float in dynamic_difficulty_floats) {
                // Only non-optimal floats are listed, so floats already at their easiest never
                // take up a pick.
                if (!dynamic_difficulty_float.IsOptimal) {
                    m_tuning_table.Add(new TuningTableEntry { TuningTableEntryType = TuningTableEntryType.DynamicFloat, Payload = dynamic_difficulty_float, Weight = weight_dynamic_float });
                }
            }

            // World objects are listed only if they belong to a dynamic table and an affordable,
            // strictly costlier replacement exists, as decided by is_optimal.
            if (world_object.DynamicWorldObjectTableEntryData != null && !is_optimal(world_object)) {
                m_tuning_table.Add(new TuningTableEntry { TuningTableEntryType = TuningTableEntryType.WorldObject, Payload = world_object, Weight = weight_world_object });
            }

            if (world_object.LootTableEntryData != null && !is_optimal(world_object.LootTableEntryData)) {
                m_tuning_table.Add(new TuningTableEntry { TuningTableEntryType = TuningTableEntryType.Loot, Payload = world_object.LootTableEntryData, Weight = weight_loot });
            }
        }
    }

    /// <summary>
    /// The payload text is captured before improving so the log can show the state both before and
    /// after.
    /// </summary>
    private void improve_dynamic_float_entry(TuningTableEntry entry) {
        String payload_string = entry.Payload.ToString();
        DynamicDifficultyFloat dynamic_difficulty_float = entry.Payload as DynamicDifficultyFloat;
        if (dynamic_difficulty_float == null) {
            m_tuning_table.Remove(entry);
            return;
        }

        // Int32.MaxValue is the sentinel for an improvement that cannot be made, and the entry is
        // then dropped without changing the budget.
        Int32 used_assist_points = dynamic_difficulty_float.improve(m_remaining_assist_points);
        if (used_assist_points == Int32.MaxValue) {
            m_tuning_table.Remove(entry);
            return;
        }

        // Whatever was spent comes off the shared budget, whether or not the float is now optimal.
        m_remaining_assist_points -= used_assist_points;

        Boolean is_optimal = dynamic_difficulty_float.IsOptimal;
        if (is_optimal) {
            m_tuning_table.Remove(entry);
        }

        if (m_log_point_spending) {
            log_point_spending(used_assist_points, payload_string, entry.Payload.ToString(), is_optimal);
        }
    }

    /// <summary>
    /// Loot is re-checked before improving because earlier picks have reduced the budget. An entry
    /// that is no longer affordable is dropped instead of attempted.
    /// </summary>
    private void improve_loot_entry(TuningTableEntry entry) {
        String payload_string = entry.Payload.ToString();
        LootTableEntryData loot_entry_data = entry.Payload as LootTableEntryData;
        if (loot_entry_data == null) {
            m_tuning_table.Remove(entry);
            return;
        }

        if (is_optimal(loot_entry_data)) {
            m_tuning_table.Remove(entry);

            if (m_log_point_spending) {
                log_optimal(payload_string);
            }
            return;
        }

        // On success, returns the cost difference between the new and old dominant resources. On
        // failure, returns Int32.MaxValue and leaves the budget untouched.
        Int32 used_assist_points = improve(loot_entry_data);
        if (used_assist_points == Int32.MaxValue) {
            m_tuning_table.Remove(entry);
            return;
        }

        m_remaining_assist_points -= used_assist_points;

        Boolean is_now_optimal = is_optimal(loot_entry_data);
        if (is_now_optimal) {
            m_tuning_table.Remove(entry);
        }

        if (m_log_point_spending) {
            log_point_spending(used_assist_points, payload_string, entry.Payload.ToString(), is_now_optimal);
        }
    }

    /// <summary>
    /// Swapping replaces the world object itself, so the entry's payload has to be refreshed
    /// afterwards.
    /// </summary>
    private void improve_world_object_entry(TuningTableEntry entry) {
        String payload_string = entry.Payload.ToString();
        WorldObjectBase world_object = entry.Payload as WorldObjectBase;
        if (world_object == null) {
            m_tuning_table.Remove(entry);
            return;
        }

        if (is_optimal(world_object)) {
            m_tuning_table.Remove(entry);

            if (m_log_point_spending) {
                log_optimal(payload_string);
            }
            return;
        }

        // The root cell is captured before the swap because the old object is gone afterwards.
        // Reading the cell again yields the replacement.
        Cell root_cell = world_object.RootCell;
        Int32 used_assist_points = improve(world_object);
        if (used_assist_points == Int32.MaxValue) {
            m_tuning_table.Remove(entry);
            return;
        }

        m_remaining_assist_points -= used_assist_points;

        // The optimal check and the stored payload must use the replacement object, not the
        // swapped-out one.
        world_object = root_cell.WorldObject;

        Boolean is_now_optimal = is_optimal(world_object);
        if (is_now_optimal) {
            m_tuning_table.Remove(entry);
        }

        entry.Payload = world_object;

        if (m_log_point_spending) {
            log_point_spending(used_assist_points, payload_string, entry.Payload.ToString(), is_now_optimal);
        }
    }

    /// <summary>
    /// Upgrades a world object to a strictly costlier table entry that fits the budget, then swaps
    /// it in. It returns the price difference: for example, going from a 2-point row to a 5-point
    /// row spends 3. Int32.MaxValue means no upgrade was made.
    /// </summary>
    private Int32 improve(WorldObjectBase world_object) {
        // Objects whose type and vitality have no configured row can't be priced, so they are
        // never upgraded.
        WorldObjectAssistPoints current_assist_points = m_world_object_assist_points.Find(x => x.WorldObjectType == world_object.WorldObjectType && x.Vitality == world_object.Vitality);
        if (current_assist_points == null) {
            return Int32.MaxValue;
        }

        DynamicWorldObjectTableVariant variant = world_object.DynamicWorldObjectTableEntryData.DynamicWorldObjectTableVariant;
        List<DynamicWorldObjectTable.Entry> candidate_entries = fetch_candidate_entries(variant, current_assist_points.AssistPoints);
        if (candidate_entries.Count == 0) {
            return Int32.MaxValue;
        }

        // Every candidate came from fetch_candidate_entries, which adds only entries matching a
        // configured row, so this inner Find always finds a row. Removing entries at or below the
        // current price keeps only real upgrades.
        candidate_entries.RemoveAll(x => m_world_object_assist_points.Find(y => x.WorldObjectType == y.WorldObjectType && x.Vitality == y.Vitality).AssistPoints <= current_assist_points.AssistPoints);
        DynamicWorldObjectTable.Entry entry = WeightedObjectHelper.get_random_weighted_entry<DynamicWorldObjectTable.Entry>(candidate_entries);
        if (entry == null) {
            return Int32.MaxValue;
        }

        WorldObjectAssistPoints upgrade_assist_points = m_world_object_assist_points.Find(x => x.WorldObjectType == entry.WorldObjectType && x.Vitality == entry.Vitality);
        if (upgrade_assist_points == null) {
            return Int32.MaxValue;
        }

        // The final argument is passed as true to WorldObjectManager.swap. The swap happens before
        // the cost is returned, so the caller must subtract it.
        MonoBehaviourSingleton<WorldObjectManager>.Instance.swap(world_object, upgrade_assist_points.WorldObjectType, upgrade_assist_points.Vitality, true);
        return upgrade_assist_points.AssistPoints - current_assist_points.AssistPoints;
    }

    /// <summary>
    /// An object counts as optimal when it has no configured row, a zero-point row, or no strictly
    /// costlier candidate within the budget in its table.
    /// </summary>
    private Boolean is_optimal(WorldObjectBase world_object) {
        WorldObjectAssistPoints assist_points = m_world_object_assist_points.Find(x => x.WorldObjectType == world_object.WorldObjectType && x.Vitality == world_object.Vitality);
        if (assist_points == null) {
            return true;
        }

        if (assist_points.AssistPoints == 0) {
            return true;
        }

        // During play, fetch_candidate_entries already skips rows whose extra cost exceeds the
        // remaining budget. This makes the answer depend on the current m_remaining_assist_points.
        List<DynamicWorldObjectTable.Entry> candidate_entries = fetch_candidate_entries(world_object.DynamicWorldObjectTableEntryData.DynamicWorldObjectTableVariant, assist_points.AssistPoints);
        candidate_entries.RemoveAll(x => m_world_object_assist_points.Find(y => x.WorldObjectType == y.WorldObjectType && x.Vitality == y.Vitality).AssistPoints <= assist_points.AssistPoints);
        if (candidate_entries.Count == 0) {
            return true;
        }

        DynamicWorldObjectTable.Entry entry = WeightedObjectHelper.get_random_weighted_entry<DynamicWorldObjectTable.Entry>(candidate_entries);
        if (entry == null) {
            return true;
        }

        return candidate_entries.first().WorldObjectType == world_object.WorldObjectType;
    }

    /// <summary>
    /// Upgrades the pending loot to a resource type that is strictly more valuable yet still within
    /// the budget. It returns the price difference, or Int32.MaxValue if no upgrade happened.
    /// </summary>
    private Int32 improve(LootTableEntryData loot_entry_data) {
        PlayerResourceType player_resource_type = loot_entry_data.PendingLootEntry.get_dominant_player_resource_type();
        PlayerResourceAssistPoints current_assist_points = m_player_resource_assist_points.Find(x => x.PlayerResourceType == player_resource_type);
        if (current_assist_points == null) {
            return Int32.MaxValue;
        }

        // The candidates cover every configured resource type, listed in the descending-cost order
        // set up in Awake.
        List<LootTable.Entry> candidate_entries = MonoBehaviourSingleton<LootManager>.Instance.fetch_matching_entries(loot_entry_data.LootTableVariant, m_tuning_player_resources_types);
        if (candidate_entries.Count == 0) {
            return Int32.MaxValue;
        }
        candidate_entries.RemoveAll(x => {
            PlayerResourceType x_player_resource_type = x.get_dominant_player_resource_type();
            Int32 assist_points = m_player_resource_assist_points.Find(y => x_player_resource_type == y.PlayerResourceType).AssistPoints;
            // A candidate is kept only if it is strictly costlier than the current loot and its
            // full point value fits the remaining budget.
            return assist_points <= current_assist_points.AssistPoints || assist_points > m_remaining_assist_points;
        });

        LootTable.Entry entry = WeightedObjectHelper.get_random_weighted_entry<LootTable.Entry>(candidate_entries);
        if (entry == null) {
            return Int32.MaxValue;
        }

        PlayerResourceType upgrade_type = entry.get_dominant_player_resource_type();
        PlayerResourceAssistPoints upgrade_assist_points = m_player_resource_assist_points.Find(x => x.PlayerResourceType == upgrade_type);
        // A zero-cost target is rejected as a failed upgrade.
        if (upgrade_assist_points.AssistPoints == 0) {
            return Int32.MaxValue;
        }

        // The budget is charged only after the loot data accepts the new resource type.
        if (!loot_entry_data.improve_pending_loot(upgrade_type)) {
            return Int32.MaxValue;
        }

        return upgrade_assist_points.AssistPoints - current_assist_points.AssistPoints;
    }

    /// <summary>
    /// Loot counts as optimal when nothing is pending, when the current resource has no configured
    /// price, or when no strictly more valuable candidate is left.
    /// </summary>
    private Boolean is_optimal(LootTableEntryData loot_entry_data) {
        if (loot_entry_data.PendingLootEntry == null) {
            return true;
        }

        PlayerResourceType player_resource_type = loot_entry_data.PendingLootEntry.get_dominant_player_resource_type();
        PlayerResourceAssistPoints current_assist_points = m_player_resource_assist_points.Find(x => x.PlayerResourceType == player_resource_type);
        if (current_assist_points == null) {
            return true;
        }

        List<LootTable.Entry> candidate_entries = MonoBehaviourSingleton<LootManager>.Instance.fetch_matching_entries(loot_entry_data.LootTableVariant, m_tuning_player_resources_types);
        candidate_entries.RemoveAll(x => {
            PlayerResourceType x_player_resource_type = x.get_dominant_player_resource_type();
            return m_player_resource_assist_points.Find(y => x_player_resource_type == y.PlayerResourceType).AssistPoints <= current_assist_points.AssistPoints;
        });

        // An empty list here means no resource type in the variant is priced above the current
        // one.
        if (candidate_entries.Count == 0) {
            return true;
        }

        // In play mode, candidates whose extra cost exceeds the remaining budget are also removed.
        // Outside play mode, affordability is ignored.
        if (Application.isPlaying) {
            candidate_entries.RemoveAll(x => {
                PlayerResourceType x_player_resource_type = x.get_dominant_player_resource_type();
                Int32 assist_points = m_player_resource_assist_points.Find(y => x_player_resource_type == y.PlayerResourceType).AssistPoints;
                return assist_points - current_assist_points.AssistPoints > m_remaining_assist_points;
            });

            if (candidate_entries.Count == 0) {
                return true;
            }
        }

        LootTable.Entry entry = WeightedObjectHelper.get_random_weighted_entry<LootTable.Entry>(candidate_entries);
        if (entry == null) {
            return true;
        }

        return candidate_entries.first().get_dominant_player_resource_type() == player_resource_type;
    }

    private void log_point_spending(Int32 assist_points, String original_payload, String new_payload, Boolean is_optimal) {
    }

    private void log_optimal(String payload) {
    }

    /// <summary>
    /// Gathers the table entries for a variant that match a configured type-and-vitality row and
    /// have a positive weight. They come in the rows' descending-cost order. The result is empty
    /// when the variant has no table.
    /// </summary>
    public List<DynamicWorldObjectTable.Entry> fetch_candidate_entries(DynamicWorldObjectTableVariant table_variant, Int32 current_assist_points) {
        var valid_assists = new List<DynamicWorldObjectTable.Entry>(10);

        DynamicWorldObjectTable dynamic_world_object_table = m_dynamic_world_object_tables.Find(x => x.DynamicWorldObjectTableVariant == table_variant);
        if (dynamic_world_object_table == null) {
            return valid_assists;
        }

        foreach (WorldObjectAssistPoints wap in m_world_object_assist_points) {
            // In play, a row is skipped when upgrading to it would cost more than the remaining
            // budget. For example, with 3 points left and a current cost of 2, a 6-point row
            // (extra 4) is skipped.
            if (Application.isPlaying && wap.AssistPoints - current_assist_points > m_remaining_assist_points) {
                continue;
            }

            valid_assists.AddRange(dynamic_world_object_table.Entries.FindAll(x => x.WorldObjectType == wap.WorldObjectType && x.Vitality == wap.Vitality && x.Weight > 0));
        }

        return valid_assists;
    }

    /// <summary>
    /// Player rating is the weighted average of the grades for all levels before the current
    /// progression index. It is left unchanged when no weights add up, such as at index 0.
    /// </summary>
    private void calculate_player_rating() {
        Single total_score = 0;
        Single total_weight = 0;

        for (Int32 i = 0; i < MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex; ++i) {
            Single level_weight = get_level_weight(i);

            // Grades are in 0..1, so the weighted average stays in 0..1. The setter also clamps
            // it.
            total_score += get_level_grade(i) * level_weight;
            total_weight += level_weight;
        }

        if (total_weight == 0) {
            return;
        }

        PlayerRating = total_score / total_weight;
    }

    /// <summary>
    /// A level with no saved grade is given the current rating and saved, so it neither pulls the
    /// average up nor down.
    /// </summary>
    private Single get_level_grade(Int32 level_index) {
        String level_grade_key = String.Format(LEVEL_GRADE_SAVE_KEY, level_index);
        if (!SaveSystem.has_key(level_grade_key)) {
            SaveSystem.set_float(level_grade_key, PlayerRating);
        }

        return SaveSystem.get_float(level_grade_key);
    }

    /// <summary>
    /// The most recent level, at a distance of 0, gets weight 1 when the exponent is positive.
    /// Older levels lose decay × distance^exponent and never drop below 0. For example, with decay
    /// 0.1 and exponent 1, a level 4 behind weighs 0.6.
    /// </summary>
    private Single get_level_weight(Int32 level_index) {
        return Mathf.Max(0, 1 - Mathf.Pow(MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex - level_index - 1, m_weight_decay_exponent) * m_weight_decay);
    }

    /// <summary>
    /// Starts a level's budget from its base points, indexed by progression index. It uses 0 when
    /// the list has no entry for that index, and clears the fail and launch counts.
    /// </summary>
    private void reset_current_level_values() {
        Int32 index = MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex;
        CurrentLevelAssistPoints = m_base_assist_points.is_index_valid(index) ? m_base_assist_points[index] : 0;
        CurrentLevelNumFails = 0;
        CurrentLevelNumLaunches = 0;
    }

    /// <summary>
    /// Adds this load's gain to the saved budget and saves the result. Lower ratings and repeated
    /// fails give more points. For example, with min 2, max 10, rating 0.5, 3 fails and growth
    /// 0.25, the multiplier is 1 + 0.25 × 2 = 1.5 and the gain is 8 × 0.5 × 1.5 + 2 = 8.
    /// </summary>
    private Int32 calculate_current_assist_points() {
        // The first fail doesn't raise the multiplier, and negative growth can't push it below 0.
        Single weight_growth = Mathf.Max(0, 1 + m_weight_growth * Mathf.Max(0, CurrentLevelNumFails - 1));
        Single assist_points_difference = m_assist_points_max_gain - m_assist_points_min_gain;
        Single new_assist_points = assist_points_difference * (1 - PlayerRating) * weight_growth + m_assist_points_min_gain;

        // The running total is clamped to 0..MaxAssistPoints, rounded and saved, so budgets build
        // up across reloads of the same level.
        CurrentLevelAssistPoints = Mathf.RoundToInt(Mathf.Clamp(CurrentLevelAssistPoints + new_assist_points, 0, MaxAssistPoints));

        return CurrentLevelAssistPoints;
    }

    /// <summary>
    /// Tables are collected from direct children only once, when the list is empty. setup is still
    /// called on every table each time this method runs.
    /// </summary>
    private void setup_dynamic_world_object_tables() {
        if (m_dynamic_world_object_tables == null) {
            m_dynamic_world_object_tables = new List<DynamicWorldObjectTable>();
        }

        if (m_dynamic_world_object_tables.Count == 0) {
            m_dynamic_world_object_tables.AddRange(transform.get_components_in_direct_children<DynamicWorldObjectTable>(false));
        }

        m_dynamic_world_object_tables.ForEach(x => x.setup());
    }

    /// <summary>
    /// A fail is counted only when the ball is lost with no level balls left, meaning the attempt
    /// has ended.
    /// </summary>
    private void on_ball_state_changed_listener(BallState state) {
        if (!MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel) {
            return;
        }

        if (state == BallState.Void && !MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.LevelBalls, 1)) {
            ++CurrentLevelNumFails;
        }
    }

    private void on_level_setup_start_listener() {
        setup_dynamic_world_object_tables();
    }

    /// <summary>
    /// Grades a finished level once. If a grade is already saved, a later completion cannot
    /// overwrite it.
    /// </summary>
    private void on_all_objectives_complete_listener(ObjectiveBase final_objective) {
        String level_grade_key = String.Format(LEVEL_GRADE_SAVE_KEY, MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index);
        if (SaveSystem.has_key(level_grade_key)) { // don't 'redo' an already acquired score
            return;
        }

        Single par = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Par;
        // A zero par or a zero multiplier leaves the level ungraded, which avoids dividing by
        // zero.
        Single par_deaths = par * m_max_death_multiplier;
        if (par_deaths == 0) {
            return;
        }

        // Every launch after the first counts as a death. For example, with par 3 and a multiplier
        // of 2, four launches give 1 − 3/6 = 0.5. At six or more deaths the grade is 0.
        Single deaths = CurrentLevelNumLaunches - 1;
        Single level_grade = Mathf.Max(0, 1 - deaths / par_deaths);

        SaveSystem.set_float(level_grade_key, level_grade);
    }

    /// <summary>
    /// The reset runs before the rating update, so the new level's base budget comes from the
    /// updated progression index.
    /// </summary>
    private void on_level_progression_listener(Int32 current_index, Int32 delta) {
        reset_current_level_values();
        calculate_player_rating();
    }

    private void on_level_quiting_listener(LevelQuitSource source) {
        if (!MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel) {
            return;
        }

        // A user-initiated quit counts as a fail, which raises the next load's budget growth.
        if (source == LevelQuitSource.User) {
            ++CurrentLevelNumFails;
        }
    }

    /// <summary>
    /// Only decreases are counted. Subtracting the negative delta adds to the count, so a launch
    /// that spends one ball (delta −1) adds 1.
    /// </summary>
    private void on_player_resource_level_balls_changed_listener(Int32 amount, Int32 delta, PlayerResourceSource source) {
        if (!MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel) {
            return;
        }

        if (delta > 0) {
            return;
        }

        if (source == PlayerResourceSource.BallLaunch || source == PlayerResourceSource.LevelAbandoned || source == PlayerResourceSource.DebugMenu) {
            CurrentLevelNumLaunches -= delta;
        }
    }

    /// <summary>
    /// A missing budget key means this level hasn't been set up yet, so its base values are written
    /// before spending. When the key is present, the saved budget carries over from the previous
    /// attempt.
    /// </summary>
    private void on_objects_loaded_listener(List<WorldObjectBase> world_objects) {
        if (!MonoBehaviourSingleton<LevelManager>.Instance.IsPlayingCurrentLevel) {
            return;
        }

        if (!SaveSystem.has_key(CURRENT_LEVEL_ASSIST_POINTS_SAVE_KEY)) {
            reset_current_level_values();
        }

        spend_assist_points(world_objects);
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Raised by the PlayerRating setter with the clamped value.
    /// </summary>
    public static event Action<Single> on_player_rating_changed_event;
    #endregion

    #region Constants
    /// <summary>
    /// Upper bound on picks in one spend_assist_points pass.
    /// </summary>
    private const Int32 MAX_SPEND_ITERATIONS = 10000;

    public const Footprint VALID_FOOTPRINT = Footprint.None;

    public const String CURRENT_LEVEL_ASSIST_POINTS_SAVE_KEY = "DynamicDifficultyManager::CurrentLevelAssistPoints";
    public const String CURRENT_LEVEL_NUM_FAILS_SAVE_KEY = "DynamicDifficultyManager::CurrentLevelNumFails";
    public const String CURRENT_LEVEL_NUM_LAUNCHES_SAVE_KEY = "DynamicDifficultyManager::CurrentLevelNumLaunches";

    /// <summary>
    /// Format string that takes the level index, giving one saved grade per level.
    /// </summary>
    public const String LEVEL_GRADE_SAVE_KEY = "DynamicDifficultyManager::LevelGrade{0}";
    public const String PLAYER_RATING_SAVE_KEY = "DynamicDifficultyManager::PlayerRating";
    #endregion

    #region Properties
    public Boolean LogPointSpending {
        get { return m_log_point_spending; }
        set { m_log_point_spending = value; }
    }

    public List<PlayerResourceAssistPoints> PlayerResourcesAssistPoints {
        get { return m_player_resource_assist_points; }
    }

    public List<WorldObjectAssistPoints> WorldObjectsAssistPoints {
        get { return m_world_object_assist_points; }
    }

    /// <summary>
    /// Persisted through SaveSystem and read as 0 when no value is saved. Only this class writes
    /// it.
    /// </summary>
    public Int32 CurrentLevelAssistPoints {
        get { return SaveSystem.get_int(CURRENT_LEVEL_ASSIST_POINTS_SAVE_KEY, 0); }
        private set { SaveSystem.set_int(CURRENT_LEVEL_ASSIST_POINTS_SAVE_KEY, value); }
    }

    public Int32 CurrentLevelNumFails {
        get { return SaveSystem.get_int(CURRENT_LEVEL_NUM_FAILS_SAVE_KEY, 0); }
        private set { SaveSystem.set_int(CURRENT_LEVEL_NUM_FAILS_SAVE_KEY, value); }
    }

    public Int32 CurrentLevelNumLaunches {
        get { return SaveSystem.get_int(CURRENT_LEVEL_NUM_LAUNCHES_SAVE_KEY, 0); }
        private set { SaveSystem.set_int(CURRENT_LEVEL_NUM_LAUNCHES_SAVE_KEY, value); }
    }

    /// <summary>
    /// Reads as 1 before anything is saved, so a new player starts at the top rating and gets only
    /// the minimum gain per load.
    /// </summary>
    public Single PlayerRating {
        get { return SaveSystem.get_float(PLAYER_RATING_SAVE_KEY, 1f); }
        private set {
            Single clamped_value = Mathf.Clamp01(value);
            SaveSystem.set_float(PLAYER_RATING_SAVE_KEY, clamped_value);
            if (on_player_rating_changed_event != null) {
                on_player_rating_changed_event(clamped_value);
            }
        }
    }

    public Single DynamicExponentialBias {
        get { return m_dynamic_exponential_bias; }
    }

    public Single ValueReserved {
        get { return m_value_reserved; }
    }

    /// <summary>
    /// The budget ceiling: the level's computed maximum plus the full assist value of ball
    /// acceleration and paddle length, times a percentage. For example, (40 + 5 + 5) × 0.8 = 40.
    /// </summary>
    public Int32 MaxAssistPoints {
        get {
            Int32 max_assist_points = 0;
            if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel != null) {
                max_assist_points += MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel.MaxAssistPoints;
            }

            if (MonoBehaviourSingleton<BallManager>.Instance.BallAccelerationTime != null) {
                max_assist_points += MonoBehaviourSingleton<BallManager>.Instance.BallAccelerationTime.AssistPoints;
            }

            if (MonoBehaviourSingleton<Paddle>.Instance.ColliderLength != null) {
                max_assist_points += MonoBehaviourSingleton<Paddle>.Instance.ColliderLength.AssistPoints;
            }

            return Mathf.RoundToInt(max_assist_points * m_assist_points_max_percent);
        }
    }
    #endregion

    #region Fields
    [SerializeField]
    private Boolean m_log_point_spending;
    /// <summary>
    /// Starting budget for each level, indexed by progression index.
    /// </summary>
    [SerializeField]
    private List<Int32> m_base_assist_points;
    [SerializeField]
    private List<TuningTableEntryWeight> m_tuning_table_weights;
    [SerializeField]
    private List<PlayerResourceAssistPoints> m_player_resource_assist_points;
    [SerializeField]
    private List<WorldObjectAssistPoints> m_world_object_assist_points;

    private Int32 m_assist_points_min_gain;
    private Int32 m_assist_points_max_gain;
    private Single m_assist_points_max_percent;
    private Single m_max_death_multiplier;
    private Single m_dynamic_exponential_bias;
    private Single m_value_reserved;
    private Single m_weight_decay;
    private Single m_weight_decay_exponent;
    private Single m_weight_growth;

    private List<DynamicWorldObjectTable> m_dynamic_world_object_tables;
    /// <summary>
    /// Every configured resource type in descending-cost order. It is passed to LootManager to
    /// limit loot candidates to priced types.
    /// </summary>
    private List<PlayerResourceType> m_tuning_player_resources_types;
    private List<TuningTableEntry> m_tuning_table;
    /// <summary>
    /// The budget left in the current spending pass. The improve handlers deduct from it, and
    /// fetch_candidate_entries and is_optimal read it to decide what is affordable.
    /// </summary>
    private Int32 m_remaining_assist_points;
    #endregion

	#region Unity
    /// <summary>
    /// Tuning values are read once here from ABVariables, so later changes to them aren't seen
    /// until the next Awake.
    /// </summary>
    private void Awake() {
        MonoBehaviourSingleton<DynamicDifficultyManager>.Instance = this;

        m_assist_points_min_gain = ABVariables.ASSIST_POINTS_MIN_GAIN.Value;
        m_assist_points_max_gain = ABVariables.ASSIST_POINTS_MAX_GAIN.Value;
        m_assist_points_max_percent = ABVariables.ASSIST_POINTS_MAX_PERCENT.Value;
        m_max_death_multiplier = ABVariables.MAX_DEATH_MULTIPLIER.Value;
        m_dynamic_exponential_bias = ABVariables.DYNAMIC_EXPONENTIAL_BIAS.Value;
        m_value_reserved = ABVariables.VALUE_RESERVED.Value;
        m_weight_decay = ABVariables.WEIGHT_DECAY.Value;
        m_weight_decay_exponent = ABVariables.WEIGHT_DECAY_EXPONENT.Value;
        m_weight_growth = ABVariables.WEIGHT_GROWTH.Value;

        // Sorting by descending cost sets the order fetch_candidate_entries returns candidates in,
        // and the order of m_tuning_player_resources_types.
        m_player_resource_assist_points.Sort((x, y) => y.AssistPoints.CompareTo(x.AssistPoints));
        m_world_object_assist_points.Sort((x, y) => y.AssistPoints.CompareTo(x.AssistPoints));
        m_tuning_player_resources_types = new List<PlayerResourceType>(m_player_resource_assist_points.Count);
        m_player_resource_assist_points.ForEach(x => m_tuning_player_resources_types.Add(x.PlayerResourceType));

        // From here on, the listeners drive the whole cycle: level setup gathers the tables,
        // object loading spends the budget, and progression resets the level values and recomputes
        // the rating.
        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
        LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
        LevelManager.on_level_progression_event += on_level_progression_listener;
        LevelManager.on_level_quiting_event += on_level_quiting_listener;
        PlayerResource.on_level_balls_changed_event += on_player_resource_level_balls_changed_listener;
        WorldObjectManager.on_objects_loaded_event += on_objects_loaded_listener;
    }
    #endregion
}
