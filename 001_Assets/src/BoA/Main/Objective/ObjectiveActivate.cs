/*
 * Advances a world-object objective when objects activate: each activated object is removed from
 * Targets and the objective is marked dirty so progress is rechecked.
 */
using UnityEngine;

public class ObjectiveActivate : ObjectiveWorldObject {
	public override void setup() {
		WorldObjectActive.on_world_object_activated_event += on_world_object_activated_listener;
	}

	protected override void remove_listeners() {
		WorldObjectActive.on_world_object_activated_event -= on_world_object_activated_listener;
	}

	#region Events

	void on_world_object_activated_listener(WorldObjectBase world_object) {
		Targets.Remove(world_object);
		set_dirty(world_object);
	}

	#endregion
}
