/*
 * Base for level objectives that track a Progress value from 0 to 1. Subclasses subscribe to world
 * events in setup and call set_dirty when something changes; one deferred check_for_completion per
 * batch compares progress with the last value. A change raises the progress event, and reaching
 * exactly 1 removes the listeners and raises the completed event once.
 */
using UnityEngine;
using System;

public abstract class ObjectiveBase : MonoBehaviour {
	float m_previous_progress = 0.0f;
	bool m_dirty = false;

	public static event Action<ObjectiveBase> on_objective_progress_change_event = null;

	public static event Action<ObjectiveBase> on_objective_completed_event = null;

	public abstract float Progress { get; }

	public WorldObjectBase DirtyInstigator { get; private set; }

	public abstract void setup();

	protected void check_for_completion() {
		// Clears the flag first so changes after this point schedule a new check.
		m_dirty = false;

		float progress = Progress;
		// After completion, or with no change since the last check, no event is raised.
		if (m_previous_progress == 1 || m_previous_progress == progress) {
			return;
		}

		m_previous_progress = progress;
		// Completion needs Progress to be exactly 1.
		if (progress == 1) {
			finalize();
		} else {
			if (on_objective_progress_change_event != null) {
				on_objective_progress_change_event(this);
			}
		}
	}

	protected void set_dirty(WorldObjectBase world_object) {
		// The instigator is updated on every call, so the check reports the latest object.
		DirtyInstigator = world_object;

		// A check is already scheduled; a burst of changes before it runs leads to one check.
		if (m_dirty) {
			return;
		}

		m_dirty = true;
		GameHelper.wait_to_call(this, check_for_completion);
	}

	void finalize() {
		remove_listeners();
		if (on_objective_completed_event != null) {
			on_objective_completed_event(this);
		}
	}

	#region Debug

	[System.Diagnostics.ConditionalAttribute("UNITY_EDITOR")]
	[System.Diagnostics.ConditionalAttribute("DEBUG")]
	public abstract void debug_complete();

	#endregion

	protected abstract void remove_listeners();

	void OnDestroy() {
		remove_listeners();
	}
}
