/*
 * Runs the end-of-level celebration. When every objective is complete, it moves to the object that
 * completed the last one, plays fanfare and fires a timed chain of child explosions, each spawning
 * a batch of loot. Finished level-ball flyoffs spawn their own loot batches. After the flyoffs
 * complete, it dooms all world objects and listens for loot and destruction events, checking at
 * most every 0.1 seconds whether loot and doomed objects are gone. Completion, by that check or by
 * the m_max_duration timer armed in start, clears IsPlaying, drops the listeners, stops loot
 * coroutines and raises the complete event once.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelCelebration : MonoBehaviour
{
    /// <summary>
    /// One batch of loot: a count taken from CountMin and CountMax, spawned one item every
    /// SpawnDelay seconds from LootTableVariant, with Radius and PathDuration passed to the loot
    /// spawner.
    /// </summary>
    [Serializable]
    public class LootOptions
    {
        [SerializeField]
        private float m_radius;
        
        [SerializeField]
        private float m_path_duration;
        
        [SerializeField]
        private float m_spawn_delay;
        
        [SerializeField]
        private int m_count_min;
        
        [SerializeField]
        private int m_count_max;

        [SerializeField]
        private LootTableVariant m_loot_table_variant = LootTableVariant.Invalid;

        public LootTableVariant LootTableVariant { get { return m_loot_table_variant; } }
        public float Radius { get { return m_radius; } }
        public float PathDuration { get { return m_path_duration; } }
        public float SpawnDelay { get { return m_spawn_delay; } }
        public int CountMin { get { return m_count_min; } }
        public int CountMax { get { return m_count_max; } }
    }

    /// <summary>
    /// Explosion sequence for one LevelType: one explosion per LootOptions entry, each started
    /// Delay seconds after the previous one.
    /// </summary>
    [Serializable]
    public class ExplosionOptions
    {
        [SerializeField]
        private LootOptions[] m_loot_options;

        [SerializeField]
        private float m_delay;

        [SerializeField]
        private LevelType m_level_type = LevelType.Invalid;

        public LevelType LevelType { get { return m_level_type; } }
        public LootOptions[] LootOptions { get { return m_loot_options; } }
        public float Delay { get { return m_delay; } }
    }

    [SerializeField]
    private ExplosionOptions[] m_explosion_options;

    /// <summary>
    /// Used in the order level-ball flyoffs finish; m_ball_index advances per ball and is reset in
    /// start.
    /// </summary>
    [SerializeField]
    private LootOptions[] m_loot_options_ball;

    /// <summary>
    /// Seconds after start at which the celebration ends even if loot or doomed objects remain.
    /// </summary>
    [SerializeField]
    private float m_max_duration;

    private Transform m_transform;
    private LevelCelebrationExplosion[] m_explosions;
    /// <summary>
    /// Loot options of the current level type's sequence, consumed in order through
    /// m_explosion_index.
    /// </summary>
    private LootOptions[] m_explosion_loot_options;
    private float m_explosion_delay;
    private int m_explosion_index;
    private int m_ball_index;
    private float m_time_started;
    /// <summary>
    /// True while a completion check is already scheduled, so events inside that window don't queue
    /// more checks.
    /// </summary>
    private bool m_dirty;
    public static event Action on_level_celebration_start_event;
    public static event Action on_level_celebration_complete_event;
    /// <summary>
    /// Static, so it reflects the one celebration running; start sets it to the number of explosion
    /// entries and play_explosion counts it down.
    /// </summary>
    public static int ExplosionsRemaining { get; private set; }
    public static bool IsPlaying { get; private set; }

    public int get_num_explosions(LevelType level_type)
    {
        // One explosion plays per LootOptions entry, so the entry count is the explosion count.
        return Array.Find(m_explosion_options, (x) => { return x.LevelType == level_type; }).LootOptions.Length;
    }

    /// <summary>
    /// Expected loot count for a variant, from the first matching options: ball options are
    /// searched before each explosion sequence in order. The result is the midpoint of CountMin and
    /// CountMax, e.g. 2 and 5 give 3.5, and 0 when no options use the variant.
    /// </summary>
    public float get_average_num_loot_rolls(LootTableVariant loot_table_variant)
    {
        LootOptions loot_options = Array.Find(m_loot_options_ball, (x) => { return x.LootTableVariant == loot_table_variant; });
        if (loot_options != null)
        {
            return (loot_options.CountMin + loot_options.CountMax) * 0.5f;
        }
        for (int i = 0; i < m_explosion_options.Length; i++)
        {
            loot_options = Array.Find(m_explosion_options[i].LootOptions, (x) => { return x.LootTableVariant == loot_table_variant; });
            if (loot_options != null)
            {
                return (loot_options.CountMin + loot_options.CountMax) * 0.5f;
            }
        }
        return 0f;
    }

    private void start(WorldObjectBase final_world_object)
    {
        if (LevelCelebration.on_level_celebration_start_event != null)
        {
            LevelCelebration.on_level_celebration_start_event();
        }
        m_time_started = Time.time;
        // Clears loot coroutines left from an earlier run before the new timer and explosions
        // start.
        this.StopAllCoroutines();
        LevelCelebration.IsPlaying = true;
        // Arms the max-duration cut-off; finalize ignores this call if completion already
        // happened.
        GameHelper.wait_while_paused(this, this.finalize, m_max_duration, false);
        MonoBehaviourSingleton<SoundManager>.Instance.play_music(SoundType.MusicFanfare00, false, 0f, false);

        // The explosion sequence is chosen by the current level's type.
        ExplosionOptions options = Array.Find(m_explosion_options, (x) => { return x.LevelType == MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.LevelType; }); 
        
        m_explosion_loot_options = options.LootOptions;
        m_explosion_delay = options.Delay;
        m_explosion_index = 0;
        m_ball_index = 0;
        LevelCelebration.ExplosionsRemaining = m_explosion_loot_options.Length;

        // Explosions are centred on the object that completed the last objective, or on the origin
        // when there is none; z stays the celebration's own so its depth is kept.
        Vector3 position = (final_world_object != null) ? final_world_object.Position : Vector3.zero;
        m_transform.position = new Vector3(position.x, position.y, m_transform.position.z);

        // Starts the chain; each call schedules the next.
        this.play_explosion();
    }

    private void finalize()
    {
        // Both the timeout and check_for_completion can reach here, so this guard makes the
        // complete event fire once per celebration.
        if (!LevelCelebration.IsPlaying)
        {
            return;
        }
        LevelCelebration.IsPlaying = false;
        this.remove_listeners();
        // Stops loot coroutines that are still spawning items.
        this.StopAllCoroutines();
        if (LevelCelebration.on_level_celebration_complete_event != null)
        {
            LevelCelebration.on_level_celebration_complete_event();
        }
    }

    private void check_for_completion()
    {
        // Cleared first so events arriving after this check can schedule a new one.
        m_dirty = false;
        // Timed out once the time since start exceeds m_max_duration; otherwise done only when no
        // loot is spawned and no world objects remain doomed.
        if (Time.time - m_max_duration > m_time_started)
        {
            this.finalize();
        }
        else if (LevelCelebration.IsPlaying && MonoBehaviourSingleton<LootManager>.Instance.NumSpawned <= 0 && MonoBehaviourSingleton<WorldObjectManager>.Instance.NumObjectsDoomed <= 0)
        {
            this.finalize();
        }
    }

    /// <summary>
    /// Debounces the loot and destruction listeners: a burst of events within 0.1 seconds produces
    /// a single check_for_completion.
    /// </summary>
    private void set_dirty()
    {
        if (m_dirty)
        {
            return;
        }
        m_dirty = true;
        GameHelper.wait_to_call(this, this.check_for_completion, 0.1f, false);
    }

    private void play_explosion()
    {
        // The chain ends once every entry has been played.
        if (LevelCelebration.ExplosionsRemaining == 0)
        {
            return;
        }
        // An active explosion is still playing its particles, so only inactive ones are
        // candidates.
        LevelCelebrationExplosion explosion = GameHelper.get_random_entry<LevelCelebrationExplosion>(Array.FindAll<LevelCelebrationExplosion>(m_explosions, (x) => { return !x.gameObject.activeSelf; }));
        // Every explosion is busy: retry in 0.1 seconds without using up an entry.
        if (explosion == null)
        {
            GameHelper.wait_to_call(this, this.play_explosion, 0.1f, false);
            return;
        }
        // Example: three entries and a Delay of 0.5 start explosions at about 0, 0.5 and 1 second;
        // the fourth call finds none remaining and stops.
        LevelCelebration.ExplosionsRemaining--;
        explosion.play();
        base.StartCoroutine(this.loot_coroutine(m_explosion_loot_options[m_explosion_index++], explosion.transform.position));
        GameHelper.wait_to_call(this, this.play_explosion, m_explosion_delay, false);
    }

    private void add_listeners()
    {
        // Removing first keeps a second call from subscribing twice and doubling set_dirty calls.
        this.remove_listeners();
        LootBase.on_loot_acquired_event += this.on_loot_acquired_listener;
        LootBase.on_loot_murder_event += this.on_loot_murder_listener;
        WorldObjectBase.on_world_object_murder_complete_event += this.on_world_object_murder_complete_listener;
    }

    private void remove_listeners()
    {
        LootBase.on_loot_acquired_event -= this.on_loot_acquired_listener;
        LootBase.on_loot_murder_event -= this.on_loot_murder_listener;
        WorldObjectBase.on_world_object_murder_complete_event -= this.on_world_object_murder_complete_listener;
    }

    private IEnumerator loot_coroutine(LootOptions options, Vector3 world_position)
    {
        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectMurderType.Explosion_01, world_position);
        // The int overload excludes the maximum, so CountMin 3 and CountMax 6 spawn 3, 4 or 5
        // items.
        int num_loot = UnityEngine.Random.Range(options.CountMin, options.CountMax);
        for (int i = 0; i < num_loot; i++)
        {
            // Every item spawns from the cell under the burst's position, one per SpawnDelay.
            Cell cell = LevelCells.get_cell((Vector2)world_position);
            MonoBehaviourSingleton<LootManager>.Instance.spawn_random(options.LootTableVariant, cell, options.Radius, options.PathDuration, SpawnSource.Normal);
            yield return new WaitForSeconds(options.SpawnDelay);
        }
    }

    private void on_all_objectives_complete_listener(ObjectiveBase final_objective)
    {
        this.start(final_objective.DirtyInstigator);
    }

    /// <summary>
    /// Loot and destruction listeners are added only after the flyoffs, so completion isn't checked
    /// before all objects are doomed.
    /// </summary>
    private void on_celebration_flyoffs_complete_listener()
    {
        MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_all_world_objects(DamageType.LevelCelebration);
        this.add_listeners();
    }

    private void on_flyoff_screen_level_ball_finished_listener(Vector3 world_position)
    {
        // Each finished ball consumes the next ball loot options.
        base.StartCoroutine(this.loot_coroutine(m_loot_options_ball[m_ball_index++], world_position));
    }

    private void on_loot_acquired_listener(LootEventData loot_event_data)
    {
        this.set_dirty();
    }

    private void on_loot_murder_listener(LootBase loot)
    {
        this.set_dirty();
    }

    private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
    {
        this.set_dirty();
    }

    /// <summary>
    /// Explosions are gathered from direct children, inactive ones included, and set up before any
    /// can play. The three subscriptions below start the whole celebration flow.
    /// </summary>
    private void Awake()
    {
        m_transform = base.transform;
        m_explosions = GameHelper.get_components_in_direct_children<LevelCelebrationExplosion>(base.transform, true);
        for (int i = 0; i < m_explosions.Length; i++)
        {
            m_explosions[i].setup();
        }
        FlyoffScreenLevelBall.on_flyoff_screen_level_ball_finished_event += this.on_flyoff_screen_level_ball_finished_listener; 
        LevelBase.on_all_objectives_complete_event += this.on_all_objectives_complete_listener;
        ToastLevelBalls.on_celebration_flyoffs_complete_event += this.on_celebration_flyoffs_complete_listener;
    }
}
