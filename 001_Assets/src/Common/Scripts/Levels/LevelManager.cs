/*
 * Keeps the ordered list of level definitions and the saved progression index, which is the list
 * position of the next level to clear. setup sorts the list and numbers the entries, prep_level
 * builds a pending level or level lock, and load_pending_level moves the pending pair into the
 * current slots through a short coroutine. quit_level tears the current level down. Listeners
 * registered in Awake advance the progression when a frontier level is completed or its lock
 * opens, firing on_level_progression_event with the new index and the step taken.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Collections;
using System.Linq;

public class LevelManager : MonoBehaviourSingleton<LevelManager>
{
    public static event Action on_level_bootstrap_event;
    public static event Action<int, int> on_level_progression_event;
    public static event Action on_level_setup_start_event;
    public static event Action on_level_setup_complete_event;
    public static event Action<LevelQuitSource> on_level_quiting_event;
    public static event Action<LevelQuitSource> on_level_quit_event;

    public LevelDefinition CurrentLevelDefinition { get; private set; }

    public LevelBase CurrentLevel { get; private set; }

    public LevelDefinition PendingLevelDefinition { get; private set; }

    public LevelBase PendingLevel { get; private set; }

    public LevelDefinition PreviousLevelDefinition { get; private set; }

    public LevelLock LevelLock { get; private set; }

    public int CurrentProgressionIndex
    {
        // Read from and written straight to the save system, so every change persists at once; it
        // also bounds ScoreTiersEarned and the leaderboard post.
        get { return SaveSystem.get_int(CURRENT_PROGRESSION_INDEX_SAVE_KEY); }
        private set { SaveSystem.set_int(CURRENT_PROGRESSION_INDEX_SAVE_KEY, value); }
    }

    public int ScoreTiersEarned
    {
        get
        {
            int score_tiers_earned = 0;

            // Sums the integer value of each ScoreTier for every definition before the progression
            // index, so only cleared slots count, unlock levels included.
            for (int i = 0; i < this.CurrentProgressionIndex; ++i)
            {
                score_tiers_earned += (int)m_level_definitions[i].ScoreTier;
            }

            return score_tiers_earned;
        }
    }

    /// <summary>
    /// True only while replaying nothing older: the level being played sits at the progression
    /// frontier, the one case where completion advances progress.
    /// </summary>
    public bool IsPlayingCurrentLevel { get { return (this.CurrentLevelDefinition != null && this.CurrentLevelDefinition.Index == this.CurrentProgressionIndex); } }

    public LevelCelebration LevelCelebration
    {
        get
        {
            // Looked up once among child objects and then cached in the field.
            if (m_level_celebration == null)
            {
                m_level_celebration = this.GetComponentInChildren<LevelCelebration>();
            }

            return m_level_celebration;
        }
    }

    public List<LevelDefinition> LevelDefinitions { get { return m_level_definitions; } }

    public EdgeCollider2D EdgeLeft { get { return m_edge_left; } }

    public EdgeCollider2D EdgeRight { get { return m_edge_right; } }

    public EdgeCollider2D EdgeTop { get { return m_edge_top; } }

    public BoxCollider2D FailZone { get { return m_fail_zone; } }

    [SerializeField]
    Transform m_temp_object_container = null;

    [SerializeField]
    EdgeCollider2D m_edge_left = null;

    [SerializeField]
    EdgeCollider2D m_edge_right = null;

    [SerializeField]
    EdgeCollider2D m_edge_top = null;

    [SerializeField]
    BoxCollider2D m_fail_zone = null;

    [SerializeField]
    GameObject m_faded_background_upper = null;

    [SerializeField]
    GameObject m_faded_background_lower = null;

    [SerializeField]
    List<LevelTypeRequirement> m_level_type_requirements;

    [SerializeField]
    List<LevelDefinition> m_level_definitions;

    /// <summary>
    /// Saved progression is stored under this exact key, so changing it would make existing
    /// progression read as unset.
    /// </summary>
    public const string CURRENT_PROGRESSION_INDEX_SAVE_KEY = "LevelManager::MaxLevelCompleted";

    LevelCelebration m_level_celebration;

    /// <summary>
    /// Placeholder definition created only by editor_prep_level for a level dropped in directly.
    /// </summary>
    LevelDefinition m_level_definition_bootstrap;

    /// <summary>
    /// Marks a slot in the level order list whose definition keeps its own sort weight.
    /// </summary>
    public const string NULL_KEY_WORD = "NULL";

    [Serializable]
    class LevelTypeRequirement
    {
        [SerializeField]
        int m_required_progression_index = 0;

        [SerializeField]
        LevelType m_level_type = LevelType.Invalid;

        public LevelType LevelType { get { return m_level_type; } }

        public int RequiredProgressionIndex { get { return m_required_progression_index; } }
    }

    public string[] get_level_definition_names()
    {
        string[] level_names = new string[m_level_definitions.Count];
        for(int i = 0; i < m_level_definitions.Count;++i)
        {
            level_names[i] = m_level_definitions[i].DisplayName;
        }
        return level_names;
    }

    public void toggle_faded_background_upper(bool active)
    {
        if (m_faded_background_upper != null)
        {
            m_faded_background_upper.SetActive(active);
        }
    }

    public void toggle_faded_background_lower(bool active)
    {
        if (m_faded_background_lower != null)
        {
            m_faded_background_lower.SetActive(active);
        }
    }

    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void debug_set_current_progression_index(int index)
    {
        // Clamps to a valid list position. Example: current 2, requested 5 gives amount 3 and the
        // increment path; a request of 1 gives amount -1.
        index = Mathf.Clamp(index, 0, m_level_definitions.Count - 1);
        int amount = index - this.CurrentProgressionIndex;

        if (amount == 0)
        {
            return;
        }
        else if (index > this.CurrentProgressionIndex)
        {
            debug_increment_current_progression_index(index);
        }
        else if (index < this.CurrentProgressionIndex)
        {
            debug_decrement_current_progression_index(index);
        }

        // The event receives the new index and the signed step, not always 1.
        this.post_leaderboard_scores();

        if (on_level_progression_event != null)
        {
            on_level_progression_event(this.CurrentProgressionIndex, amount);
        }
    }

    public bool is_level_type_available(LevelType level_type, int index)
    {
        // Types with no requirement entry are always available. Example: a requirement of 4
        // checked at index 3 returns false.
        LevelTypeRequirement requirement = m_level_type_requirements.Find(x => x.LevelType == level_type);

        if (requirement == null)
        {
            return true;
        }

        return (requirement.RequiredProgressionIndex <= index);
    }

    public void setup()
    {
        // External weights are applied before sorting, and indices are rebuilt after, so both
        // reflect the configured order.
        update_sort_weights();
        SortingHelper.sort(m_level_definitions, SortType.Weight);

        // Rebuild the indices
        // Don't increment the index for unlock levels
        int index = 1;
        for (int i = 0; i < m_level_definitions.Count; ++i)
        {
            // The first argument is the list position, and the second is -1 for unlock levels or a
            // running count from 1 otherwise. Example: Normal, Normal, Unlock, Normal gives 1, 2,
            // -1, 3.
            m_level_definitions[i].setup(i, (m_level_definitions[i].LevelType == LevelType.UnlockLevel) ? -1 : index);
            if (m_level_definitions[i].LevelType != LevelType.UnlockLevel)
            {
                ++index;
            }
        }

        // The bounds check covers a progression equal to the list size. When the frontier is an
        // unlock level, its lock is built right away so its countdown starts.
        if (this.CurrentProgressionIndex < m_level_definitions.Count && m_level_definitions[this.CurrentProgressionIndex].LevelType == LevelType.UnlockLevel)
        {
            prep_level(m_level_definitions[this.CurrentProgressionIndex]);
        }
    }

    public void quit_level(LevelQuitSource source)
    {
        if (this.CurrentLevel == null)
            return;

        // Fired while CurrentLevel is still set, so listeners can read it; on_level_quit_event
        // fires only after cleanup.
        if (on_level_quiting_event != null)
            on_level_quiting_event(source);

        GameHelper.destroy_object(this.CurrentLevel);
        this.PreviousLevelDefinition = this.CurrentLevelDefinition;
        this.CurrentLevel = null;
        this.CurrentLevelDefinition = null;

        MonoBehaviourSingleton<SoundManager>.Instance.stop_music();

        this.toggle_faded_background_upper(false);
        this.toggle_faded_background_lower(false);

        System.GC.Collect();

        if (on_level_quit_event != null)
            on_level_quit_event(source);
    }

    public void prep_level(LevelDefinition level_definition)
    {
        // Re-preparing the same definition does nothing. A null definition clears the pending
        // definition and returns before anything is destroyed.
        if (this.PendingLevelDefinition == level_definition)
            return;

        this.PendingLevelDefinition = level_definition;

        if (this.PendingLevelDefinition == null)
            return;

        // The old pending level and lock are destroyed before the new one is created, so only one
        // prepared object exists at a time.
        GameHelper.destroy_object(this.PendingLevel);
        GameHelper.destroy_object(this.LevelLock);

        this.LevelLock = null;

        if (level_definition.LevelType == LevelType.UnlockLevel)
        {
            // Unlock levels get a LevelLock instead of a LevelBase, and setup runs only if
            // creation returned an object.
            this.LevelLock = MonoBehaviourSingleton<ResourceManager>.Instance.create<LevelLock>(this.PendingLevelDefinition.ResourceID, m_temp_object_container);

            if (this.LevelLock != null)
            {
                this.LevelLock.setup(this.PendingLevelDefinition);
            }
        }
        else
        {
            this.PendingLevel = MonoBehaviourSingleton<ResourceManager>.Instance.create<LevelBase>(this.PendingLevelDefinition.ResourceID, m_temp_object_container);
            this.PendingLevelDefinition.update_score_from_leaderboard();
        }
    }

    [Conditional("UNITY_EDITOR")]
    public void editor_prep_level(LevelBase level)
    {
        // Built once with an index one past the last list entry and -1 as its number, then reused
        // on later editor boots.
        if (m_level_definition_bootstrap == null)
        {
            m_level_definition_bootstrap = new LevelDefinition();
            m_level_definition_bootstrap.setup(m_level_definitions.Count, -1);
        }

        this.PendingLevelDefinition = m_level_definition_bootstrap;
        this.PendingLevel = level;
        this.PendingLevel.transform.parent = m_temp_object_container;

        if (on_level_bootstrap_event != null)
        {
            on_level_bootstrap_event();
        }
    }

    public void load_pending_level()
    {
        // Requires both a prepared level and a definition; otherwise the call does nothing.
        if (this.PendingLevel == null || this.PendingLevelDefinition == null)
        {
            return;
        }

        StartCoroutine(set_current_level_coroutine());
    }

    void post_leaderboard_scores()
    {
        // Posting is skipped without a connection, a logged-in user or a loaded leaderboard.
        if (!NetworkStateManager.isConnected || !GCFacebookManager.Instance.IsLoggedIn || !MonoBehaviourSingleton<SocialManager>.Instance.IsLeaderboardLoaded)
        {
            return;
        }

        int index = this.CurrentProgressionIndex;
        Dictionary<string, int> level_scores = new Dictionary<string, int>(index);
        // Maps each UniqueID before the frontier to its score; a repeated UniqueID keeps the later
        // entry's score.
        for (int i = 0; i < index; ++i)
        {
            level_scores[m_level_definitions[i].UniqueID] = m_level_definitions[i].Score;
        }

        GCLeaderboards.post_score(GCFacebookManager.Instance.CurrentUser.Id, level_scores);
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    void debug_increment_current_progression_index(int index)
    {
        // Steps one slot at a time, preparing each level so its definition can be scored. Lock
        // slots are stepped past unscored, and ordinary ones get tier One and that tier's required
        // score, or 0 if no level was built.
        while (this.CurrentProgressionIndex < index)
        {
            prep_level(m_level_definitions[this.CurrentProgressionIndex]);

            if (this.LevelLock == null)
            {
                this.PendingLevelDefinition.ScoreTier = ScoreTier.One;
                this.PendingLevelDefinition.Score = (this.PendingLevel != null) ? this.PendingLevel.ScoreDefinition.get_required_score(this.PendingLevelDefinition.ScoreTier) : 0;
            }

            ++this.CurrentProgressionIndex;
        }
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    void debug_decrement_current_progression_index(int index)
    {
        while (this.CurrentProgressionIndex > index)
        {
            // Pre-decrement makes the index point at the slot being cleared. Lock slots continue
            // safely because the index has already moved.
            prep_level(m_level_definitions[--this.CurrentProgressionIndex]);

            if (this.LevelLock != null)
            {
                continue;
            }

            this.PendingLevelDefinition.ScoreTier = ScoreTier.Invalid;
            this.PendingLevelDefinition.Score = 0;
        }
    }

    /// <summary>
    /// Announces the start, waits 0.1 s, then promotes the pending pair and clears the pending
    /// slots. World objects are loaded before the level's own setup.
    /// </summary>
    IEnumerator set_current_level_coroutine()
    {
        if (on_level_setup_start_event != null)
        {
            on_level_setup_start_event();
        }

        yield return new WaitForSeconds(0.1f);

        this.CurrentLevelDefinition = this.PendingLevelDefinition;
        this.CurrentLevel = this.PendingLevel;
        this.PendingLevelDefinition = null;
        this.PendingLevel = null;

        MonoBehaviourSingleton<WorldObjectManager>.Instance.load_world_objects(this.CurrentLevel);
        this.CurrentLevel.setup();

        // Starting a level costs one life, and completing all objectives returns one.
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.Lives, 1, PlayerResourceSource.LevelSetup);
        MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();

        yield return new WaitForSeconds(0.1f);

        // The second wait lets the asset unload requested above happen before collection and music
        // start.
        System.GC.Collect();
        MonoBehaviourSingleton<SoundManager>.Instance.play_music(SoundType.MusicGameplay00, false);

        if (on_level_setup_complete_event != null)
        {
            on_level_setup_complete_event();
        }
    }

    void update_sort_weights()
    {
        // LEVEL_ORDER is a newline-separated list of UniqueIDs, one per definition. When it is
        // empty or its length differs from the definition count, the weights are left untouched.
        if (string.IsNullOrEmpty(ABVariables.LEVEL_ORDER.Value))
            return;

        string[] level_order = ABVariables.LEVEL_ORDER.Value.Split('\n');

        if (level_order.Length != m_level_definitions.Count)
            return;
        
        for (int i = 0; i < level_order.Length; i++)
        {
            if (level_order[i] == NULL_KEY_WORD)
                continue;

            // Duplicates are only logged. Because the second loop assigns in order, a repeated
            // level ends up with the weight of its last position.
            if ( Array.IndexOf(level_order, level_order[i], i+1) >= 0)
            {
                Debug.LogFormat("Sort Weight keys must not be duplicated. {0} is duplicated", level_order[i]);
            }

            LevelDefinition level_found = m_level_definitions.Find( level => level.UniqueID == level_order[i]);
            // One unknown ID aborts before any weight is written, so weights change all or
            // nothing. Example: "a\nNULL\nc" over three levels gives a weight 0 and c weight 2,
            // and the middle level keeps its own.
            if (level_found == null)
            {
                Debug.LogFormat("Sort Weight keys must match a level definition. Could not find: {0}", level_order[i]);
                return;
            }
                
        }


        for (int i = 0; i < level_order.Length; i++)
        {
            if (level_order[i] == NULL_KEY_WORD)
                continue;

            var level_found = m_level_definitions.Find(level => level.UniqueID == level_order[i]);
            level_found.SortWeight = i;
        }

    }

    void on_all_objectives_complete_listener(ObjectiveBase final_objective)
    {
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.Lives, 1, PlayerResourceSource.LevelComplete);

        // The life is returned on every completion, but progression advances only when the
        // finished level was the frontier, so replays never advance it.
        if (this.CurrentLevelDefinition.Index != this.CurrentProgressionIndex)
            return;

        ++this.CurrentProgressionIndex;

        if (on_level_progression_event != null)
        {
            on_level_progression_event(this.CurrentProgressionIndex, 1);
        }
    }

    void on_level_lock_unlocked_listener(LevelLock level_lock)
    {
        // Locks belong to the pending side, so the frontier check uses the pending definition;
        // locks of already-passed levels don't advance.
        if (this.PendingLevelDefinition.Index != this.CurrentProgressionIndex)
            return;

        GameHelper.destroy_object(this.LevelLock);
        // Scores are posted before the increment here, while completed levels post only after
        // their celebration finishes and score_level runs.
        this.post_leaderboard_scores();

        ++this.CurrentProgressionIndex;

        if (on_level_progression_event != null)
        {
            on_level_progression_event(this.CurrentProgressionIndex, 1);
        }
    }

    void on_level_celebration_complete_listener()
    {
        this.CurrentLevelDefinition.score_level();
        this.post_leaderboard_scores();
    }

    void on_leaderboard_parse_complete_listener()
    {
        // When the leaderboard shows no completed levels for this user despite local progress, the
        // local scores are posted again.
        if (GCLeaderboards.get_user_num_levels_completed(GCFacebookManager.Instance.CurrentUser.Id) == 0 &&
            this.CurrentProgressionIndex > 0)             
            this.post_leaderboard_scores();
    }

    void Awake()
    {
        // Registers the instance, then subscribes to the static events that drive progression and
        // posting.
        MonoBehaviourSingleton<LevelManager>.Instance = this;

        LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
        global::LevelCelebration.on_level_celebration_complete_event += on_level_celebration_complete_listener;
        global::LevelLock.on_level_lock_unlocked_event += on_level_lock_unlocked_listener;
        SocialManager.on_leaderboard_parse_complete_event += on_leaderboard_parse_complete_listener;
    }
}
