/*
 * Volcano boss that, when launching falling-block projectiles, may drop a minion onto a random
 * free level cell instead, and that rolls a loop count for its E-type animation state. Each
 * eruption entry pairs a difficulty-scaled weight with spawnable save data. Save data is copied
 * into these entries by index and read back through SpawnableData. The minion spawner is
 * initialised on spawn and advanced in every unpaused FixedUpdate. It is also reset along with the
 * boss's data, and its travelling minions are killed when the boss is murdered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WorldObjectBossVolcano : WorldObjectEnemy, IWorldObjectSpawner
{
    public enum AIStateTypeMapping
    { 
        Invalid = -1,
        
        Idle                    = 0,
        UsePreviousState        = 1,
        Moving                  = 2,
        LaunchProjectile        = 3,
        Hit                     = 5,
        Taunt                   = 6,
        RecoverLaunchProjectile = 7,

        Intro               = 100,
        SpawnBoulders       = 101,
        PrepLaunchProjectile= 102,
        EruptPrep           = 103,
        Erupt               = 104,
        EruptRecover        = 105,
        SpawnBouldersRecover= 106
    }

    [SerializeField] List<EruptionObjectData> m_eruption_object_data;
    [SerializeField] DynamicDifficultyFloat   m_erupt_count_exponent;
    [SerializeField] int                      m_min_erupt_count;
    [SerializeField] int                      m_max_erupt_count;
    [SerializeField] int                      m_max_spawn_count;
    [SerializeField] WorldObjectTravelerSpawner m_minion_spawner;
    [SerializeField] Transform                m_boulder_orbit_center;

    public override WorldObjectType WorldObjectType { get { return WorldObjectType.BossVolcano; } }
    /// <summary>
    /// Builds a new list on every read, in the same order as m_eruption_object_data, which is the
    /// index order apply_sub_class_data relies on when restoring.
    /// </summary>
    public List<WorldObjectSaveDataSpawnable> SpawnableData { get { return m_eruption_object_data.Select(data => data.m_spawnable_data).ToList(); } }
    public Transform BoulderOrbitCenter { get { return m_boulder_orbit_center; } }

    public override void launch_projectile (ProjectileLauncherData launcher_data, bool use_visual_position = false)
    {
        // If we are Falling Boulders, first possibly try to spawn a minion in place of the boulder
        int numEnemies = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(WorldObjectType.Enemy);
        // A minion is tried only while the enemy count is below m_max_spawn_count and the chosen
        // entry has a valid type. A successful spawn returns early, so that launch gets neither
        // the launch effect nor the base projectile.
        if (launcher_data.ProjectileType == ProjectileType.VolcanoFallingBlock)
        {
            if (numEnemies < m_max_spawn_count)
            {
                EruptionObjectData spawnable = GameHelper.get_random_entry(m_eruption_object_data);
                if (spawnable.m_spawnable_data.WorldObjectType != WorldObjectType.Invalid)
                {
                    if (spawn_minion(spawnable.m_spawnable_data))
                        return;
                }
            }
        }

        // Reached when no minion replaced the block: the launch effect plays at the mesh's launch
        // point, then the base class fires the projectile.
        if (launcher_data.ProjectileType == ProjectileType.VolcanoFallingBlock)
        {
            MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(
                VisualEffectAnimEventType.VolcanoBlockLaunch, 
                m_mesh_animated.ProjectileLaunchTransform.position);
        }
        
        base.launch_projectile(launcher_data, use_visual_position);
    }

    public override void on_animation_active_started (AIStateBase ai_state)
    {
        base.on_animation_active_started (ai_state);

        if (ai_state.AIStateType == AIStateType.E) 
        {
            // The loop count is min + (max - min) * r^exponent, rounded, with r in [0,1]. For
            // example, min 2, max 6, exponent 2 and r 0.5 give 2 + 4 * 0.25 = 3. Exponents above 1
            // pull counts toward the minimum.
            ai_state.NumLoops = Mathf.RoundToInt ( m_min_erupt_count 
                                                   + (m_max_erupt_count - m_min_erupt_count) 
                                                   * Mathf.Pow(Random.value, m_erupt_count_exponent.Value));
        }
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        base.on_murder(damage_event_data);
        // Runs after the base death handling, so minions still in flight from this boss die with
        // it.
        m_minion_spawner.murder_all_traveling_minions(this);
    }

    protected override void reset_data()
    {
        base.reset_data();
        m_minion_spawner.reset();
    }

    protected override bool apply_sub_class_data (WorldObjectSaveData data)
    {
        base.apply_sub_class_data(data);
        // A count mismatch rejects the data before anything is written. Otherwise each saved entry
        // replaces the spawnable data at the same index. EruptionObjectData is a class, so the
        // assignment updates the object already held in the list.
        if (data.SpawnableData.Count != m_eruption_object_data.Count)
            return false;
        for (int i = 0;  i < data.SpawnableData.Count; ++i)
        {
            WorldObjectSaveDataSpawnable spawnable = data.SpawnableData[i];
            EruptionObjectData eruption_data = m_eruption_object_data[i];
            eruption_data.m_spawnable_data = spawnable;
        }
        return true;
    }

    protected override void on_spawned ()
    {
        base.on_spawned();
        m_minion_spawner.init();
    }


    [System.Serializable]
    class EruptionObjectData : IWeightedObject
    {
        [SerializeField] public DynamicDifficultyFloat m_weight;
        [SerializeField] public WorldObjectSaveDataSpawnable m_spawnable_data;

        public int Weight { get { return Mathf.RoundToInt(m_weight.Value); } }
    }


    protected override void fetch_dynamic_dificulty_floats()
    {
        base.fetch_dynamic_dificulty_floats();
        // Adds the exponent and every entry's weight to the list the base class filled.
        DynamicDifficultyFloats.Add(m_erupt_count_exponent);
        foreach (EruptionObjectData eruption_data in m_eruption_object_data)
            DynamicDifficultyFloats.Add(eruption_data.m_weight);
    }

    private bool spawn_minion(WorldObjectSaveDataSpawnable minion_spawnable_data)
    {
        if (minion_spawnable_data == null)
            return false;

        Cell spawnable_cell = find_minion_spawn_point(minion_spawnable_data.Footprint);
        if (spawnable_cell == null)
            return false;
        // Writes the chosen cell into the shared spawnable data object, so each spawn overwrites
        // the position left by the previous one. The spawner's return value decides whether the
        // boulder is replaced.
        minion_spawnable_data.SpawnColumn = spawnable_cell.Column;
        minion_spawnable_data.SpawnRow = spawnable_cell.Row;
        Vector3 launch_position = m_mesh_animated.ProjectileLaunchTransform.position;
        return m_minion_spawner.spawn_minion(minion_spawnable_data, launch_position);
    }

    private Cell find_minion_spawn_point(Footprint footprint)
    {
        // Collects every cell where the footprint fits, never considering row 0, and picks one
        // with Random.Range. It returns null when none fits, which makes spawn_minion fail so the
        // block launches normally.
        List<Cell> scratch_cells = new List<Cell>(LevelCells.TOTAL_CELLS);
        for (int column = 0; column < LevelCells.NUM_COLUMNS; ++column)
        for (int row = 1; row < LevelCells.NUM_ROWS; ++row)
        {
            Cell current_cell = LevelCells.get_cell(column, row);
            if (CellAvailability.Available == LevelCells.is_space_available(current_cell, footprint))
                scratch_cells.Add(current_cell);
        }
        if (scratch_cells.Count == 0)
            return null;
        int index = Random.Range(0, scratch_cells.Count);
        return scratch_cells[index];
    }

    void FixedUpdate()
    {
        // Travelling minions do not advance while the world is paused. Read inside FixedUpdate,
        // Time.deltaTime gives Unity's fixed timestep.
        if (Main.IsWorldPaused)
            return;
        float delta_time = Time.deltaTime;
        m_minion_spawner.update_traveling_list(delta_time);
    }
}
