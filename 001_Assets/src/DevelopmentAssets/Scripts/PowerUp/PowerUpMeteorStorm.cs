/*
 * A power-up that drops a set number of meteors onto level cells picked by weight. When a level
 * finishes setup it builds a list of cells whose contents have a nonzero weight. Activation starts
 * a coroutine that repeatedly draws a weighted cell, removes it from the list and spawns a meteor
 * there, with random delays between drops and pauses while the world is paused. It then waits
 * until no meteors remain active, clears the faded background and reports completion. Quitting the
 * level or completing all objectives clears the list and the remaining count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpMeteorStorm : PowerUpBase
{
    #region PUBLIC

    public override PlayerResourceType PlayerResourceType { get { return global::PlayerResourceType.PowerUpMeteorStorm; } }
    public override int RequiredProgressionIndex { get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_METEOR_STORM.Value; } }

    public int NumAvailableCells
    {
        // Empty and invulnerable cells weigh exactly m_indestructable_weight, so the strict
        // comparison leaves them out of this count.
        get { return m_weighted_cells.FindAll(x => x.Weight > m_indestructable_weight).Count; }
    }

    #endregion
    #region PRIVATE

    [System.Serializable]
    private class WorldObjectTypeWeight
    {
        [SerializeField] private int m_weight = 0;
        [SerializeField] private WorldObjectType m_world_object_type = WorldObjectType.Invalid;

        public WorldObjectType WorldObjectType { get { return m_world_object_type; } }
        public int Weight { get { return m_weight; } }
    }

    class WeightedCell : IWeightedObject
    {
        public WeightedCell(PowerUpMeteorStorm power_up, Cell cell)
        {
            m_power_up = power_up;
            Available = true;
            Cell = cell;
        }
        public bool Available { get; set; }
        public Cell Cell { get; set; }
        public int Weight
        {
            get
            {
                // Empty or invulnerable cells are still kept as targets whenever
                // m_indestructable_weight is nonzero.
                if (Cell.WorldObject == null || Cell.WorldObject.Vitality == Vitality.Invulnerable) { return m_power_up.m_indestructable_weight; }
                WorldObjectBase world_object = Cell.WorldObject;
                // A boss whose ratio of CurrentHP to Vitality is below the threshold weighs 0 and
                // is skipped when the list is built; for example, with a threshold of 0.25, a
                // ratio of 0.2 returns 0.
                if (world_object.IsBoss && (float)world_object.CurrentHP / (float)world_object.Vitality < m_power_up.m_boss_hp_threshold) { return 0; }
                WorldObjectTypeWeight weight = System.Array.Find(m_power_up.m_weights, x => x.WorldObjectType == world_object.WorldObjectType);
                // Object types with no entry in m_weights weigh 0.
                if (weight == null) { return 0; }
                return weight.Weight;
            }
        }

        private PowerUpMeteorStorm m_power_up;
    }

    [SerializeField] private Transform m_temp_object_container;
    [SerializeField] private ResourceID[] m_meteor_resource_ids;
    [SerializeField] private int m_meteor_count = 0;
    [SerializeField] private float m_min_spawn_delay = 0f;
    [SerializeField] private float m_max_spawn_delay = 0f;
    [SerializeField] private int m_indestructable_weight = 0;
    [SerializeField] private WorldObjectTypeWeight[] m_weights;
    [SerializeField] private float m_boss_hp_threshold = 0f;
    [SerializeField] private float m_min_meteor_speed = 0f;
    [SerializeField] private float m_max_meteor_speed = 0f;

    /// <summary>
    /// The capacity covers the whole grid, so filling the list never has to grow it.
    /// </summary>
    private List<WeightedCell> m_weighted_cells = new List<WeightedCell>(LevelCells.NUM_COLUMNS * LevelCells.NUM_ROWS);
    private int m_meteors_to_spawn = 0;

	protected override bool on_activate ()
    {
        // With no meteors configured it returns true at once; otherwise it returns false, and the
        // coroutine calls on_activate_complete when it ends.
        if (m_meteor_count <= 0) { return true; }
        StartCoroutine(spawn_meteors_coroutine());
        return false;
    }

    private void build_cell_list()
    {
        m_weighted_cells.Clear();
        for (int i = 0; i < LevelCells.NUM_COLUMNS; ++i)
        {
            for (int j = 0; j < LevelCells.NUM_ROWS; ++j)
            {
                WeightedCell weighted_cell = new WeightedCell(this, LevelCells.get_cell(i, j));
                // Zero-weight cells never enter the list, so they can never be drawn.
                if (weighted_cell == null || weighted_cell.Cell == null || weighted_cell.Weight == 0) { continue; }
                m_weighted_cells.Add(weighted_cell);
            }
        }
    } 

    private void spawn_meteor(WeightedCell target_cell)
    {
        if (target_cell == null) { return; }
        ResourceID resource_id = GameHelper.get_random_entry(m_meteor_resource_ids);
        PowerUpMeteor meteor = MonoBehaviourSingleton<ResourceManager>.Instance.create<PowerUpMeteor>(resource_id, m_temp_object_container, false);
        if (meteor == null) { return; }
        // spawn returns a delay; only a positive one marks the cell unavailable, and
        // wait_while_paused restores it after that delay.
        float delay = meteor.spawn(target_cell.Cell, Random.Range(m_min_meteor_speed, m_max_meteor_speed));
        if (delay <= 0f) { return; }
        target_cell.Available = false;
        GameHelper.wait_while_paused(this, () => target_cell.Available = true, delay, true);
    }

    private IEnumerator spawn_meteors_coroutine()
    {
        MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_upper(true);
        m_meteors_to_spawn = m_meteor_count;
        // The loop is capped at twice the meteor count in iterations.
        int max_iterations = m_meteor_count * 2;
        while (m_meteors_to_spawn > 0)
        {
            --max_iterations;
            if (max_iterations == 0) { break; }
            // The first meteor drops at once; each later one waits a random delay between the min
            // and max spawn delays.
            if (m_meteors_to_spawn < m_meteor_count) { yield return new WaitForSeconds(Random.Range(m_min_spawn_delay, m_max_spawn_delay)); }
            while (Main.IsWorldPaused) { yield return new WaitForEndOfFrame(); }
            WeightedCell weighted_cell = WeightedObjectHelper.get_random_weighted_entry(m_weighted_cells);
            // The drawn cell is removed so it can't be picked again in this storm, and
            // spawn_meteor ignores a null draw.
            m_weighted_cells.Remove(weighted_cell);
            --m_meteors_to_spawn;
            spawn_meteor(weighted_cell);
        }
        // The background stays faded until every active meteor has finished.
        while (PowerUpMeteor.NumActiveMeteors > 0) { yield return new WaitForEndOfFrame(); }
        MonoBehaviourSingleton<LevelManager>.Instance.toggle_faded_background_upper(false);
        on_activate_complete();
    }

    private void on_level_setup_complete_listener()
    {
        build_cell_list();
    }

    private void on_level_quit_event(LevelQuitSource source)
    {
        // Stopping the coroutine here also skips on_activate_complete and the background reset.
        StopAllCoroutines();
        m_meteors_to_spawn = 0;
        m_weighted_cells.Clear();
    }

    private void on_all_objectives_complete_listener(ObjectiveBase objective)
    {
        // The coroutine is not stopped here: zeroing the count ends the spawn loop at its next
        // check, and it still waits for active meteors and completes.
        m_meteors_to_spawn = 0;
        m_weighted_cells.Clear();
    }

    void Awake()
    {
        // The handlers are attached to static events in Awake and detached in OnDestroy, so a
        // destroyed instance isn't called.
        LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
        LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
        LevelManager.on_level_quit_event += on_level_quit_event;
    }

    void OnDestroy()
    {
        LevelBase.on_all_objectives_complete_event -= on_all_objectives_complete_listener;
        LevelManager.on_level_setup_complete_event -= on_level_setup_complete_listener;
        LevelManager.on_level_quit_event -= on_level_quit_event;
    }

    #endregion
}
