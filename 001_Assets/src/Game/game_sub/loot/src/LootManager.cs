/*
 * Spawns loot by picking weighted random entries from LootTable components, then creating the
 * pooled prefab mapped to the entry's dominant resource type. Picks run in two stages: a table is
 * drawn by weight from those matching the requested variant and resource type, then an entry from
 * that table. Spawned loot is tracked so it can go back to the pool when acquired, murdered or
 * when the level quits. When a world object dies, its pending loot entry flies out along a short
 * bezier arc. Event handlers registered in Awake drive table setup, preloading, spawning and
 * pooling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LootManager : MonoBehaviourSingleton<LootManager>
{
	/// <summary>
	/// Maps a resource type to the prefab spawned for it; spawn_loot uses the first mapping whose
	/// type matches.
	/// </summary>
	[Serializable]
	private class LootResourceID
	{
		[SerializeField] private ResourceID m_resource_id;
		[SerializeField] private PlayerResourceType m_player_resouce_type = PlayerResourceType.Invalid;
		
		public PlayerResourceType PlayerResourceType { get { return m_player_resouce_type; } }
		public ResourceID ResourceID { get { return m_resource_id; } }
	}

	[SerializeField] private Transform m_temp_object_container;
	[SerializeField] private int m_loot_path_min_row;
	[SerializeField] private float m_loot_path_radius;
	[SerializeField] private float m_loot_path_duration;
	[SerializeField] private float m_loot_homing_factor;
	[SerializeField] private List<LootResourceID> m_resource_ids;

	private List<LootTable> m_loot_tables;
	/// <summary>
	/// Every loot created by spawn_loot is tracked here until return_to_pool removes it.
	/// </summary>
	private List<LootBase> m_spawned_loot = new List<LootBase>(100);
	
	public static event Action<LootBase> on_loot_spawned_event;
	
	/// <summary>
	/// Makes preloading happen only on the first level setup.
	/// </summary>
	private bool m_preload_complete = false;

	public int NumSpawned { get { return m_spawned_loot.Count; } }

	public List<LootTable> LootTables
	{
		get
		{
			// Outside play mode the tables are set up on every read, so edits in the editor are
			// picked up.
			if (m_loot_tables == null || m_loot_tables.Count == 0 || !Application.isPlaying)
			{
				setup_loot_tables();
			}
			
			return m_loot_tables;
		}
	}
	
	public float HomingFactor { get { return m_loot_homing_factor; } }
	
	public LootBase get_closest_object(Vector3 origin, float y_min = float.MinValue)
	{
		// The default y_min means no filter; otherwise only loot strictly above y_min is
		// considered.
		List<LootBase> candidates = y_min > float.MinValue ? m_spawned_loot.FindAll(x => x.Position.y > y_min) : m_spawned_loot;		
		return GameHelper.calculate_closest(origin, candidates, float.MaxValue, false);
	}

	public List<LootTable.Entry> fetch_matching_entries(LootTableVariant loot_table_variant, List<PlayerResourceType> player_resources)
	{
		List<LootTable.Entry> entries = new List<LootTable.Entry>(10);

		// Reads m_loot_tables directly, so tables must already be set up; an unknown variant
		// yields an empty list. Entries are grouped in the order of player_resources, and a type
		// listed twice adds its entries twice.
		LootTable table = m_loot_tables.Find(x => x.LootTableVariant == loot_table_variant);
		if (table == null)
			return entries;

		foreach (var player_resource_type in player_resources)
		{
			entries.AddRange(table.Entries.FindAll(x => x.get_dominant_player_resource_type() == player_resource_type));
		}

		return entries;
	}
	
	public LootTable.Entry get_random_entry(LootTableEntryData loot_data)
	{
		if (loot_data == null)
		{
			return null;
		}

		return get_random_entry(loot_data.PlayerResourceType, loot_data.LootTableVariant);
	}

	public LootTable.Entry get_random_entry(LootTableEntryData loot_data, PlayerResourceType player_resource_type)
	{
		if (loot_data == null)
		{
			return null;
		}

		return get_random_entry(player_resource_type, loot_data.LootTableVariant);
	}
	
	public void spawn_random(LootTableEntryData loot_data)
	{
		if (loot_data == null)
		{
			return;
		}

		spawn_loot(get_random_entry(loot_data), loot_data.transform.position, SpawnSource.Normal);
	}

	public void spawn_random(LootTableEntryData loot_data, Vector3 position)
	{
		if (loot_data == null)
		{
			return;
		}

		spawn_loot(get_random_entry(loot_data), position, SpawnSource.Normal);
	}

	public void spawn_random(PlayerResourceType player_resource_type, Vector3 position, SpawnSource source)
	{
		spawn_loot(get_random_entry(player_resource_type, LootTableVariant.Invalid), position, source);
	}
	
	public void spawn_random(PlayerResourceType player_resource_type, LootTableVariant loot_table_variant, Vector3 position, SpawnSource source)
	{
		spawn_loot(get_random_entry(player_resource_type, loot_table_variant), position, source);
	}

	public void spawn_random(LootTableVariant loot_table_variant, Vector3 position, SpawnSource source)
	{
		// Invalid means any table, which spawn_random(position, source) handles.
		if (loot_table_variant == LootTableVariant.Invalid)
		{
			spawn_random(position, source);
			return;
		}

		spawn_loot(get_random_entry(loot_table_variant), position, source);
	}
	
	public void spawn_random(LootTableVariant loot_table_variant, Cell cell, float radius, float duration, SpawnSource source)
	{
		spawn_random(loot_table_variant, get_loot_path(cell, radius, duration), source);
	}
	
	public void spawn_random(LootTableVariant loot_table_variant, PathBaseSimple path, SpawnSource source)
	{
		if (loot_table_variant == LootTableVariant.Invalid)
		{
			// Starts at the point the path gives at time 0.
			spawn_loot(get_random_entry(), path.update(0.0f), path, source);
			return;
		}
		
		spawn_loot(get_random_entry(loot_table_variant), path, source);
	}

	public void spawn_random(Vector3 position, SpawnSource source)
	{
		spawn_loot(get_random_entry(), position, source);
	}
	
	private LootTable.Entry get_random_entry(PlayerResourceType player_resource_type, LootTableVariant loot_table_variant)
	{
		// Invalid resource type falls back to a pick by variant only.
		if (player_resource_type == PlayerResourceType.Invalid)
		{
			return get_random_entry(loot_table_variant);
		}

		// get_tables keeps only tables holding entries of this type, so the second pick draws from
		// a table that has at least one.
		var table = WeightedObjectHelper.get_random_weighted_entry(get_tables(player_resource_type, loot_table_variant));
		if (table == null)
			return null;

		return WeightedObjectHelper.get_random_weighted_entry(table.get_entries(player_resource_type));
	}
	
	private LootTable.Entry get_random_entry(LootTableVariant loot_table_variant)
	{
		// Invalid variant falls back to drawing from every table.
		if (loot_table_variant == LootTableVariant.Invalid)
		{
			return get_random_entry();
		}

		var table = WeightedObjectHelper.get_random_weighted_entry(m_loot_tables.FindAll(x => x.LootTableVariant == loot_table_variant));
		if (table == null)
			return null;

		return WeightedObjectHelper.get_random_weighted_entry(table.Entries);
	}

	private LootTable.Entry get_random_entry()
	{
		var table = WeightedObjectHelper.get_random_weighted_entry(m_loot_tables);
		if (table == null)
			return null;

		return WeightedObjectHelper.get_random_weighted_entry(table.Entries);
	}

	private List<LootTable> get_tables(PlayerResourceType player_resource_type, LootTableVariant loot_table_variant)
	{
		// Invalid variant searches all tables.
		List<LootTable> tables = loot_table_variant == LootTableVariant.Invalid ? m_loot_tables : m_loot_tables.FindAll(x => x.LootTableVariant == loot_table_variant);

		List<LootTable> return_tables = new List<LootTable>();
		foreach (var table in tables)
		{
			if (table.get_entries(player_resource_type).Count > 0)
			{
				return_tables.Add(table);
			}
		}
		return return_tables;
	}

	private void spawn_loot(LootTable.Entry loot_entry, PathBaseSimple path, SpawnSource source)
	{
		spawn_loot(loot_entry, path.update(0.0f), path, source);
	}

	private void spawn_loot(LootTable.Entry loot_entry, Vector3 position, SpawnSource source)
	{
		spawn_loot(loot_entry, position, null, source);
	}
	
	private void spawn_loot(LootTable.Entry loot_entry, Vector3 position, PathBaseSimple path, SpawnSource source)
	{
		// No spawn without a current level or an entry; an entry whose dominant type has no
		// mapping is also skipped.
		if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null || loot_entry == null)
			return;

		PlayerResourceType dominant_player_resource_type = loot_entry.get_dominant_player_resource_type();
		LootResourceID loot_resource_id = m_resource_ids.Find(x => x.PlayerResourceType == dominant_player_resource_type);
		if (loot_resource_id == null)
			return;
		
		LootBase loot = MonoBehaviourSingleton<ResourceManager>.Instance.create<LootBase>(loot_resource_id.ResourceID, m_temp_object_container, true);
		if (loot == null)
			return;
		
		// Tracked before setup so pool_all_loot and return_to_pool can find it.
		m_spawned_loot.Add(loot);
		
		loot.Position = position;
		// Rotation and scale are reset because the instance may come from the pool.
		loot.transform.eulerAngles = Vector3.zero;
		loot.transform.localScale = Vector3.one;
		loot.ResourceID = loot_resource_id.ResourceID.ID;
	
		loot.gameObject.SetActive(true);
		loot.on_spawned(loot_entry, path, source);
		
		// Raised after on_spawned, so listeners see fully configured loot.
		if (on_loot_spawned_event != null)
		{
			on_loot_spawned_event(loot);
		}
	}
	
	private PathBaseSimple get_loot_path(Vector3 position, float radius, float duration)
	{
		return get_loot_path(LevelCells.get_cell((Vector2)position), radius, duration);
	}

	private PathBaseSimple get_loot_path(Cell cell, float radius, float duration)
	{
		// Without a cell the arc starts at the world origin.
		Vector3 origin = cell != null ? cell.Position : Vector3.zero;
		
		PathBaseSimple path = new PathBaseSimple(PathType.Bezier, WrapMode.Once);
		
	    var keys = new List<Vector3>(3) { origin };

	    // The end point is a random offset within a square of side 2 * radius around the origin.
	    float x = origin.x + UnityEngine.Random.Range(-radius, radius);
	    float y = origin.y + UnityEngine.Random.Range(-radius, radius);

	    // The end is clamped between the positions of columns 1 and 12, and of rows
	    // m_loot_path_min_row and 16, so loot lands inside that grid area.
	    x = Mathf.Clamp(x, LevelCells.get_cell(1, 0).Position.x, LevelCells.get_cell(12, 0).Position.x);
	    y = Mathf.Clamp(y, LevelCells.get_cell(0, m_loot_path_min_row).Position.y, LevelCells.get_cell(0, 16).Position.y);

	    var end_position = new Vector3(x, y, 0.0f);
	    // The control point is the midpoint raised by half the distance; from (0,0,0) to (4,3,0)
	    // the distance is 5, so the control point is (2,4,0).
	    var control_point = ((origin + end_position) * 0.5f) + (Vector3.up * (end_position - origin).magnitude * 0.5f);

	    keys.Add(control_point);
	    keys.Add(end_position);
	    
	    path.set_points(keys, duration);

	    return path;
	}

	private void pool_all_loot()
	{
		// Destroyed entries are dropped first; return_to_pool ignores nulls, so one left at index
		// 0 would never be removed and the loop would not end.
		m_spawned_loot.RemoveAll(x => x == null);
		
		while (m_spawned_loot.Count > 0)
		{
			// Each call removes the first entry from the list, so the count falls until it reaches
			// zero.
			return_to_pool(m_spawned_loot[0]);
		}
	}
	
	private void return_to_pool(LootBase loot)
	{
		if (loot == null)
			return;

		loot.gameObject.SetActive(false);

		// Loot neither tracked nor known to the pool is destroyed instead of pooled.
		if (!m_spawned_loot.Contains(loot) && !MonoBehaviourSingleton<ResourceManager>.Instance.resource_exists_in_pool(loot))
		{
			GameHelper.destroy_object(loot);
			return;
		}
		
		// Untracked loot that the pool knows is still handed back to the pool.
		m_spawned_loot.Remove(loot);
		MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(loot);
	}

	private void setup_loot_tables()
	{
		if (m_loot_tables == null)
		{
			m_loot_tables = new List<LootTable>();
		}
		
		if (m_loot_tables.Count == 0)
		{
			// The list is filled only while empty, but setup runs on every table on each call.
			m_loot_tables.AddRange(GameHelper.get_sorted_component_list<LootTable>(this, false));
		}
		
		m_loot_tables.ForEach(x => x.setup());
	}

	private void on_level_setup_start_listener()
	{
		setup_loot_tables();

		// Tables are set up for every level, but resources are preloaded only once.
		if (m_preload_complete)
		{
			return;
		}
		
		foreach (var resource_id in m_resource_ids)
		{
			MonoBehaviourSingleton<ResourceManager>.Instance.preload<LootBase>(resource_id.ResourceID, m_temp_object_container);
		}
		
		m_preload_complete = true;
	}
	
	private void on_level_quit_listener(LevelQuitSource source)
	{
		pool_all_loot();
	}
	
	private void on_loot_acquired_listener(LootEventData loot_event_data)
	{
		return_to_pool(loot_event_data.Loot);
	}
	
	private void on_loot_murder_listener(LootBase loot)
	{
		return_to_pool(loot);
	}
	
	private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
	{
		// Friendly-fire kills drop no loot.
		if (damage_event_data.DamageType == DamageType.FriendlyFire)
		{
			return;
		}
		
		WorldObjectBase world_object = damage_event_data.Victim as WorldObjectBase;
		if (world_object == null || world_object.LootTableEntryData == null)
		{
			return;
		}

		LootTable.Entry loot_entry = world_object.LootTableEntryData.PendingLootEntry;
		if (loot_entry == null || loot_entry.PlayerResources == null || loot_entry.PlayerResources.Count == 0)
		{
			// no loot to create
			return;
		}
		
		// During the level celebration or while a ball waits to launch, only types not above
		// LevelScore in enum order still spawn.
		if (LevelCelebration.IsPlaying || BallState.PendingLaunch == MonoBehaviourSingleton<BallManager>.Instance.BallState)
		{
			if (PlayerResourceType.LevelScore < loot_entry.get_dominant_player_resource_type())
				return;
		}
		
		// Loot flies from the victim's center along a random arc sized by the configured radius
		// and duration.
		PathBaseSimple loot_path = get_loot_path(world_object.Center, m_loot_path_radius, m_loot_path_duration);
		spawn_loot(loot_entry, loot_path, SpawnSource.Normal);
	}

		private void Awake()
	{
		// Sets the singleton instance before subscribing, so handlers and other callers can reach
		// it through Instance.
		MonoBehaviourSingleton<LootManager>.Instance = this;
		
		LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
		LevelManager.on_level_quit_event += on_level_quit_listener;
		LootBase.on_loot_acquired_event += on_loot_acquired_listener;
		LootBase.on_loot_murder_event += on_loot_murder_listener;
		WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
	}
}
