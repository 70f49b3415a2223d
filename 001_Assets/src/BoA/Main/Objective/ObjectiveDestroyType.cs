/*
 * Tracks an objective to destroy a set number of objects of one type, both serialized. setup sets
 * the remaining count to the total, each matching kill lowers it by one and schedules a check, and
 * progress is the killed share of the total.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObjectiveDestroyType : ObjectiveBase {
	[SerializeField] int m_total_target_count = 0;
	[SerializeField] WorldObjectType m_target_type = WorldObjectType.Invalid;

	#region Properties

	public int TargetsRemaining { get; private set; }

	public WorldObjectType WorldObjectType {
		get { return m_target_type; }
	}

	public int TotalTargetCount {
		get { return m_total_target_count; }
	}

	public override float Progress {
		// With 5 targets and 2 remaining, progress is (5 - 2) / 5 = 0.6; a total of 0 gives 1 at
		// once.
		get { return m_total_target_count > 0 ? (((float) (m_total_target_count - TargetsRemaining)) / m_total_target_count) : 1; }
	}

	#endregion

	public override void setup() {
		TargetsRemaining = m_total_target_count;

		WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
	}

	#region Debug

	public override void debug_complete() {
		List<WorldObjectBase> world_objects = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(m_target_type);
		// Dooms objects of the target type, or every object when none of that type exists.
		if (world_objects.Count > 0) {
			MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_world_objects(world_objects, DamageType.Impact);
		} else {
			MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_all_world_objects(DamageType.Impact);
		}
	}

	#endregion
	
	protected override void remove_listeners() {
		WorldObjectBase.on_world_object_murder_complete_event -= on_world_object_murder_complete_listener;
	}

	#region Events

	void on_world_object_murder_complete_listener(DamageEventData damage_event_data) {
		WorldObjectBase world_object = damage_event_data.Victim as WorldObjectBase;
		// Kills of other types are ignored, and so are kills once the count reaches 0, so
		// TargetsRemaining never goes below 0.
		if (world_object.WorldObjectType != m_target_type || TargetsRemaining <= 0) {
			return;
		}

		--TargetsRemaining;
		set_dirty(world_object);
	}
	#endregion
}
