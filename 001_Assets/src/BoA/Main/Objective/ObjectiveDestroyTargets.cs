/*
 * Advances a world-object objective when objects are killed: each victim is removed from Targets
 * and the objective is marked dirty.
 */
using UnityEngine;

public class ObjectiveDestroyTargets : ObjectiveWorldObject {
	public override void setup() {
		// The base setup runs before the kill listener is added.
		base.setup();
		WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
	}

	protected override void remove_listeners() {
		WorldObjectBase.on_world_object_murder_complete_event -= on_world_object_murder_complete_listener;
	}

	#region Events

	void on_world_object_murder_complete_listener(DamageEventData damage_event_data) {
		WorldObjectBase world_object = damage_event_data.Victim as WorldObjectBase;
		Targets.Remove(world_object);
		set_dirty(world_object);
	}

	#endregion
}
