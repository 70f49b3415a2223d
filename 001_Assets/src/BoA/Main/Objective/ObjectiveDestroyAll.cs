/*
 * Tracks an objective to destroy every object of Vitality.One in the level. TotalTargetCount
 * starts from the spawned count at setup and grows with each later spawn that is not invulnerable;
 * progress is the destroyed share of that total, rechecked on each kill.
 */
using UnityEngine;
using System;

public class ObjectiveDestroyAll : ObjectiveBase {
	#region Properties

	public override float Progress {
		get {
			// We have to keep track of targets spawned during the level.
			int targets_remaining = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(Vitality.One);
			// With 8 targets at setup, 2 later spawns and 4 still alive, progress is (10 - 4) / 10
			// = 0.6; with no targets it is 1.
			return TotalTargetCount > 0 ? (((float) (TotalTargetCount - targets_remaining)) / TotalTargetCount) : 1;
		}
	}

	public int TotalTargetCount { get; private set; }

	#endregion

	public override void setup() {
		TotalTargetCount = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(Vitality.One);

		WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
		WorldObjectBase.on_world_object_spawned_complete_event += on_world_object_spawned_complete_listener;
	}
	
	#region Debug

	public override void debug_complete() {
		MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_all_world_objects(DamageType.Impact);
	}

	#endregion
	
	protected override void remove_listeners() {
		WorldObjectBase.on_world_object_murder_complete_event -= on_world_object_murder_complete_listener;
		WorldObjectBase.on_world_object_spawned_complete_event -= on_world_object_spawned_complete_listener;
	}

	#region Events

	void on_world_object_murder_complete_listener(DamageEventData damage_event_data) {
		set_dirty(damage_event_data.Victim as WorldObjectBase);
	}

	void on_world_object_spawned_complete_listener(WorldObjectBase world_object) {
		if (world_object.Vitality == Vitality.Invulnerable) {
			return;
		}

		// Spawns only raise the total; progress is rechecked on the next kill.
		++TotalTargetCount;
	}

	#endregion
}
