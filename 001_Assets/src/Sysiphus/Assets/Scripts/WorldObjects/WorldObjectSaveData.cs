/*
 * Snapshots a live world object into serializable form. The base constructor records the shared
 * fields. Each optional section is then filled only when the object carries the matching component
 * or has the matching runtime type, so sections that do not apply stay null or at their Invalid
 * defaults. A second constructor builds a record from spawnable data and takes only the enemy,
 * loot and projectile sections. All state is exposed through read-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WorldObjectSaveData : WorldObjectSaveDataCommon
{
  [SerializeField]
  private WorldObjectSaveDataDynamicDifficulty m_dynamic_difficulty_data = null;

  [SerializeField]
  private WorldObjectSaveDataEnemy m_enemy_data;

  [SerializeField]
  private WorldObjectSaveDataLoot m_loot_data;

  [SerializeField]
  private WorldObjectSaveDataProjectile m_projectile_data;

  [SerializeField]
  private List<WorldObjectSaveDataCommon> m_targets = null;

  [SerializeField]
  private List<WorldObjectSaveDataSpawnable> m_spawnable_data = null;

  [SerializeField]
  private WorldObjectDirection m_anisotropic_direction;

  [SerializeField]
  private WorldObjectSpawner.SpawnType m_spawner_mode = WorldObjectSpawner.SpawnType.Invalid;

  [SerializeField]
  private PlayerResourceType m_power_up_type = PlayerResourceType.PowerUpInvalid;

  public WorldObjectSaveData(WorldObjectBase world_object) : base(world_object)
  {
    // Dynamic difficulty is recorded only for single-block objects; any other footprint leaves
    // this section null even when the component is present.
    if (world_object.Footprint == Footprint.Single_Block)
    {
      DynamicWorldObjectTableEntryData component = world_object.GetComponent<DynamicWorldObjectTableEntryData>();

      if (component != null)
        m_dynamic_difficulty_data = new WorldObjectSaveDataDynamicDifficulty(component);
    }

    WorldObjectEnemy world_object_enemy = world_object as WorldObjectEnemy;

    if (world_object_enemy != null)
      m_enemy_data = new WorldObjectSaveDataEnemy(world_object_enemy);

    // Invulnerable objects never get a loot section, whatever components they carry.
    if (world_object.Vitality != Vitality.Invulnerable)
    {
      LootTableEntryData component = world_object.GetComponent<LootTableEntryData>();

      if (component != null)
        m_loot_data = new WorldObjectSaveDataLoot(component);
    }

    ProjectileLauncherData projectile_launcher_data = world_object.GetComponent<ProjectileLauncherData>();

    if (projectile_launcher_data != null)
      m_projectile_data = new WorldObjectSaveDataProjectile(projectile_launcher_data);

    WorldObjectSwitch wobj_switch = world_object as WorldObjectSwitch;

    if (wobj_switch != null)
      m_targets = wobj_switch.generate_targets_save_data();

    IWorldObjectSpawner world_object_spawner = world_object as IWorldObjectSpawner;

    if (world_object_spawner != null)
    {
      // The list is created only for objects implementing IWorldObjectSpawner; for all other
      // objects SpawnableData stays null rather than empty.
      if (m_spawnable_data == null)
        m_spawnable_data = new List<WorldObjectSaveDataSpawnable>();

      m_spawnable_data.Clear();

      foreach (WorldObjectSaveDataSpawnable spawnable in world_object_spawner.SpawnableData)
      {
        // Each entry is rebuilt as a new instance, so the saved list never holds the spawner's own
        // entry objects.
        WorldObjectSaveDataSpawnable spawnable_copy = new WorldObjectSaveDataSpawnable(spawnable);

        m_spawnable_data.Add(spawnable_copy);
      }
    }

    WorldObjectSpawner world_object_spawner_ = world_object as WorldObjectSpawner;

    if (world_object_spawner_ != null)
      m_spawner_mode = world_object_spawner_.Mode;

    WorldObjectAnisotropic world_object_anisotropic = world_object as WorldObjectAnisotropic;

    if (world_object_anisotropic != null)
      m_anisotropic_direction = world_object_anisotropic.AnisotropicDirection;

    WorldObjectElemental world_object_elemental = world_object as WorldObjectElemental;

    if (world_object_elemental != null)
      m_power_up_type = world_object_elemental.PowerUpType;

    // Air jets write the same direction field as anisotropic objects. This check runs last, so an
    // object that is both keeps the air jet's Direction.
    WorldObjectAirJet world_object_air_jet = world_object as WorldObjectAirJet;

    if (world_object_air_jet != null)
      m_anisotropic_direction = world_object_air_jet.Direction;
  }

  /// <summary>
  /// The enemy, loot and projectile sections are the same object references held by data, not
  /// copies. Every other section keeps its default, so dynamic difficulty, targets and spawnables
  /// are null and spawner mode is Invalid.
  /// </summary>
  public WorldObjectSaveData(WorldObjectSaveDataSpawnable data) : base(data)
  {
    m_enemy_data = data.EnemyData;
    m_loot_data = data.LootData;
    m_projectile_data = data.ProjectileData;
  }

  public WorldObjectSaveDataDynamicDifficulty DynamicDifficultyData
  {
    get { return m_dynamic_difficulty_data; }
  }

  public WorldObjectSaveDataEnemy EnemyData
  {
    get { return m_enemy_data; }
  }

  public WorldObjectSaveDataLoot LootData
  {
    get { return m_loot_data; }
  }

  public WorldObjectSaveDataProjectile ProjectileData
  {
    get { return m_projectile_data; }
  }

  public List<WorldObjectSaveDataCommon> Targets
  {
    get { return m_targets; }
  }

  public List<WorldObjectSaveDataSpawnable> SpawnableData
  {
    get { return m_spawnable_data; }
  }

  public WorldObjectSpawner.SpawnType SpawnerMode
  {
    get { return m_spawner_mode; }
  }

  public WorldObjectDirection Direction
  {
    get { return m_anisotropic_direction; }
  }

  public PlayerResourceType PowerUpType
  {
    // Any stored value ordered below PowerUpFirst is reported as PlayerResourceType.Invalid, so
    // callers see the general invalid value instead of whatever was stored.
    get { return (m_power_up_type < PlayerResourceType.PowerUpFirst) ? (PlayerResourceType.Invalid) : (m_power_up_type); }
  }
}
