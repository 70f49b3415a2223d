/*
 * A switch that, when activated or killed, activates every lock in its target list. Targets arrive
 * as save-data records: after a load, the live locks are resolved through the world object
 * manager, while editor_setup resolves them against a given object list. Locks whose murder
 * completes while active are dropped, and disabling clears the list and unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObjectSwitch : WorldObjectActive
{
	[SerializeField] private List<WorldObjectLock>	m_targets;

	private List<WorldObjectSaveDataCommon>			m_targets_data;
	
	public override WorldObjectType	WorldObjectType 				{ get { return WorldObjectType.Switch; } }

	public List<WorldObjectSaveDataCommon> generate_targets_save_data()
	{
		var result = new List<WorldObjectSaveDataCommon>(m_targets.Count);
		
		foreach (var target in m_targets)
		{
			// Because m_targets holds locks, this only skips null entries, for which the is test
			// is false.
			if (!(target is WorldObjectLock))
				continue;
				
			result.Add(new WorldObjectSaveDataCommon(target));
		}
		
		return result;
	}
	
	public override void editor_setup(List<WorldObjectBase> world_objects)
	{
		m_targets = new List<WorldObjectLock>(m_targets_data.Count);
		
		foreach (var target_data in m_targets_data)
		{
			foreach (var world_object in world_objects)
			{
				if (!world_object.is_matching_data(target_data))
					continue;
				
				if (world_object == null || !(world_object is WorldObjectLock))
					continue;
				
				m_targets.Add(world_object as WorldObjectLock);
				
				// Only the first matching object is taken for each record.
				break;
			}
		}
	}
	
	protected override bool apply_sub_class_data(WorldObjectSaveData data)
	{
		// Only stores the records; resolution waits for the objects-loaded event or editor_setup.
		m_targets_data = data.Targets;
		
		return true;
	}
	
	protected override void on_spawned()
	{
		base.on_spawned();
		
		add_switch_listeners();
	}
	
	protected override void on_activate()
	{
		m_targets.ForEach(delegate(WorldObjectLock target) { target.activate(); });
	}
	
	protected override void on_murder(DamageEventData damage_event_data)
	{
		activate();
	}
	
	private void add_switch_listeners()
	{
		remove_switch_listeners();
		
		WorldObjectManager.on_objects_loaded_event					+= on_objects_loaded_listener;
		WorldObjectBase.on_world_object_murder_complete_event		+= on_world_object_murder_complete_listener;
	}
	
	private void remove_switch_listeners()
	{
		WorldObjectManager.on_objects_loaded_event					-= on_objects_loaded_listener;
		WorldObjectBase.on_world_object_murder_complete_event		-= on_world_object_murder_complete_listener;
	}
	
	private void reset_data()
	{
		m_targets.Clear();
		
		remove_switch_listeners();
	}
	
	private void setup_targets()
	{
		if (m_targets == null)
		{
			// A capacity of 10 is only an initial size; the list grows as needed.
			m_targets = new List<WorldObjectLock>(10);
		}
		else
		{
			m_targets.Clear();
		}
		
		if (m_targets_data != null)
		{
			foreach (var target_data in m_targets_data)
			{
				var target = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_object(target_data);
				
				if (target == null || !(target is WorldObjectLock))
					continue;
					
				m_targets.Add(target as WorldObjectLock);
			}
		}
	}
	
	private void on_objects_loaded_listener(List<WorldObjectBase> world_objects)
	{
		setup_targets();
	}
	
	private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
	{
		var target = damage_event_data.Victim as WorldObjectLock;
		
		// Victims that are not locks, or whose GameObject is already inactive, leave the list
		// unchanged.
		if (target == null || !target.gameObject.activeSelf)
		{
			return;
		}
		
		m_targets.Remove(target);
	}
	
	protected override void OnDisable()
	{
		reset_data();
		
		base.OnDisable();
	}
}
