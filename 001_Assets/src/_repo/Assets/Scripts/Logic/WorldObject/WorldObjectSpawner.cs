/*
 * Holds a spawn mode and a list of spawnable save data, and apply_sub_class_data can overwrite
 * both from save data. In OnMurder mode, a murder not caused by LevelCelebration damage activates
 * the object. Activation writes the object's current cell into the first list entry and passes
 * that entry to the WorldObjectManager to spawn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawn alternate object types when triggered.
/// </summary>
public class WorldObjectSpawner : WorldObjectActive, IWorldObjectSpawner
{
    public enum SpawnType
    {
        Invalid = -1,

        OnMurder,
        Boss
    }

    [SerializeField] List<WorldObjectSaveDataSpawnable> m_spawnable_data = null;

    [SerializeField] SpawnType m_spawn_mode = SpawnType.Invalid;

    public override WorldObjectType WorldObjectType
    {
        get { return WorldObjectType.Spawner; }
    }

    public SpawnType Mode
    {
        get { return m_spawn_mode; }
    }

    public List<WorldObjectSaveDataSpawnable> SpawnableData
    {
        get { return m_spawnable_data; }
    }

    public override bool ShouldDoomOnLethalDamage
    {
        get { return true; }
    }

    protected override bool apply_sub_class_data(WorldObjectSaveData data)
    {
        m_spawn_mode = data.SpawnerMode;
        m_spawnable_data = data.SpawnableData;

        return true;
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        // Boss mode never activates from here. Kills from LevelCelebration damage spawn nothing.
        if(m_spawn_mode == SpawnType.OnMurder && damage_event_data.DamageType != DamageType.LevelCelebration)
            activate();
    }

    protected override void on_activate()
    {
        // A null or empty list makes activation a no-op.
        if(m_spawnable_data == null)
            return;

        if(m_spawnable_data.Count == 0)
            return;

        // save data is Vector or something and we need to save cell data instead
        Cell cell = LevelCells.get_cell(Position);
        // Only the first entry is used, and it is modified in place before spawning.
        m_spawnable_data[0].SpawnColumn = cell.Column;
        m_spawnable_data[0].SpawnRow = cell.Row;

        MonoBehaviourSingleton<WorldObjectManager>.Instance.spawn_world_object(m_spawnable_data[0]);
    }
}
