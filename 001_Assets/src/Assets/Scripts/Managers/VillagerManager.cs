/*
 * Pools and tracks villager objects. Spawning picks a configured variant, at random when none is
 * given. ready_villager then takes an instance from ResourceManager's pool, records it and leaves
 * it inactive, and spawn activates it and passes it the position. Villagers go back to the pool
 * through destroy, through Villager's static out-of-bounds event, or all together when the level
 * quits. Both subscriptions are made in Awake, so events raised before it runs are not handled
 * here.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VillagerManager : MonoBehaviourSingleton<VillagerManager>
{
	// Serialized in editor:
	[SerializeField] private Transform m_temp_object_container = null;
	[SerializeField] private List<VillagerResourceID> m_villager_resource_ids = null;

	/// <summary>
	/// Holds every villager taken from the pool and not yet returned; return_to_pool removes
	/// entries from it.
	/// </summary>
	List<Villager> m_spawned_villagers = new List<Villager>(10);
	
	#region Methods
	public Villager spawn(Vector3 position)
	{
		// The integer Range excludes its maximum, so with three entries this picks index 0, 1 or
		// 2.
		int index = UnityEngine.Random.Range(0, m_villager_resource_ids.Count);
		return spawn(position, m_villager_resource_ids[index].Variant);
	}
	
	public Villager spawn(Vector3 position, VisualVariant variant)
	{
		if (variant == VisualVariant.Invalid)
			return null;
		
		// Null when there is no current level, the variant has no entry or the pool yields
		// nothing; spawn passes that null on.
		Villager villager = ready_villager(variant);
		if (villager == null)
			return null;
		
		villager.gameObject.SetActive(true);
		villager.on_spawned(position);
		
		return villager;
	}
	
	public void destroy(Villager villager)
	{
		// make sure not null
		if (villager == null)
			return;
		
		// send the villager back to the pool
		return_to_pool(villager);
	}
	
	private Villager ready_villager(VisualVariant variant)
	{
		// make sure not null
		if (LevelManager.Instance.CurrentLevel == null)
			return null;
		
		// find the id for this variant
		VillagerResourceID villager_resource_id = m_villager_resource_ids.Find(x => x.Variant == variant);
		if (villager_resource_id == null)
			return null;
		
		// create the villager from pool
		Villager villager = ResourceManager.Instance.create<Villager>(villager_resource_id.ResourceID, m_temp_object_container, true);
		if (villager == null)
			return null;
		// Recorded before activation, so pool_all_villagers also reclaims villagers that were
		// readied but not yet spawned.
		m_spawned_villagers.Add(villager);
		
		// reset rotation/scale
		villager.transform.eulerAngles = Vector3.zero;
		villager.transform.localScale = Vector3.one;
		
		// make inactive
		villager.gameObject.SetActive(false);
		
		return villager;
	}
	
	private void pool_all_villagers()
	{
		// removes villagers that are already null
		m_spawned_villagers.RemoveAll(x => x == null);
		
		// Each pass removes index 0 through return_to_pool, and nulls were cleared above, so the
		// list shrinks every iteration.
		while (m_spawned_villagers.Count > 0)
		{
			return_to_pool(m_spawned_villagers[0]);
		}
	}
	
	private void return_to_pool(Villager villager)
	{
		if (villager == null)
			return;
		
		// disable
		villager.gameObject.SetActive(false);
		
		// return to pool
		m_spawned_villagers.Remove(villager);
		ResourceManager.Instance.return_to_pool(villager);
	}
	#endregion

	#region EventListeners/Handlers
	private void on_villager_out_of_bounds_listener(Villager villager)
	{
		// Deactivating the villager stops its Update, which ends the per-frame out-of-bounds
		// events.
		return_to_pool(villager);
	}
	#endregion

	#region EventHandlers/ColliderEvents/CollisionEvents
	private void Awake()
	{
		MonoBehaviourSingleton<VillagerManager>.Instance = this;
		
		LevelManager.on_level_quit_event += on_level_quit_listener;
		Villager.on_villager_out_of_bounds_event += on_villager_out_of_bounds_listener;
	}

	private void on_level_quit_listener(LevelQuitSource source)
	{
		pool_all_villagers();
	}
	#endregion

	#region Helpers
	[Serializable]
	private class VillagerResourceID
	{
		// Serialized in editor:
		[SerializeField] private ResourceID m_resource_id = null;
		[SerializeField] private VisualVariant m_variant = VisualVariant.Invalid;
		
		public VisualVariant Variant { get { return m_variant; } }
		public ResourceID ResourceID { get { return m_resource_id; } }
	}
	#endregion
}
