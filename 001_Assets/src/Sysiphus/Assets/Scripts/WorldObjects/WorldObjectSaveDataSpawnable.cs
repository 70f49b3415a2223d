/*
 * Serializable data for an object that can be spawned. It extends the common save data with enemy,
 * loot and projectile records, a footprint, and a spawn cell. The constructors copy each nested
 * record into new instances.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class WorldObjectSaveDataSpawnable : WorldObjectSaveDataCommon
{
  [SerializeField]
  private WorldObjectSaveDataEnemy m_enemy_data = null;

  [SerializeField]
  private WorldObjectSaveDataLoot m_loot_data = null;

  [SerializeField]
  private WorldObjectSaveDataProjectile m_projectile_data = null;

  [SerializeField]
  private Footprint m_footprint = Footprint.Invalid;

  public WorldObjectSaveDataSpawnable(WorldObjectSaveDataSpawnable data) : base(data)
  {
    m_footprint = data.Footprint;
    m_enemy_data = new WorldObjectSaveDataEnemy(data.EnemyData);
    m_loot_data = new WorldObjectSaveDataLoot(data.LootData);
    m_projectile_data = new WorldObjectSaveDataProjectile(data.ProjectileData);
  }

  /// <summary>
  /// Footprint is not copied from this source, so it stays Invalid here and refresh_resource_id
  /// will store -1.
  /// </summary>
  public WorldObjectSaveDataSpawnable(WorldObjectSaveData data) : base(data)
  {
    m_enemy_data = new WorldObjectSaveDataEnemy(data.EnemyData);
    m_loot_data = new WorldObjectSaveDataLoot(data.LootData);
    m_projectile_data = new WorldObjectSaveDataProjectile(data.ProjectileData);
  }

  public int SpawnColumn { get; set; }

  public int SpawnRow { get; set; }

  public Footprint Footprint
  {
    get { return m_footprint; }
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

  /// <summary>
  /// The Conditional attribute drops calls to this method from builds without UNITY_EDITOR, so the
  /// resource id is refreshed only in the editor.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void refresh_resource_id()
  {
    if (WorldObjectType != WorldObjectType.Invalid &&
        Footprint != Footprint.Invalid
       )
    {
      ResourceID resource_id = MonoBehaviourSingleton<WorldObjectManager>.Instance.fetch_resource_id(WorldObjectType, Footprint);

      // -1 marks that no resource matches this type and footprint.
      m_resource_id = (resource_id != null) ? (resource_id.ID) : (-1);
    }
    else
      m_resource_id = -1;
  }
}
