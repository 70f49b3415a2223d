/*
 * Adds save-data versioning to a singleton: load compares the version stored under the subclass
 * key against the current one, and save writes the current version.
 */
using UnityEngine;

public abstract class MonoBehaviourSingletonVersioned<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour {
	public abstract int SystemVersion { get; }
	protected abstract string SystemSaveKey { get; }
	protected int SystemVersionPrevious { get; private set; }
	protected bool SystemVersionChanged { get; private set; }
	protected bool SystemVersioningIsNew { get; private set; }
	private string SystemVersionSaveKey {
		get {
			return SystemSaveKey + "::SystemVersion";
		}
	}

	public virtual void load() {
		// With no stored key, only a player past their first session is flagged as new to
		// versioning.
		if (SaveSystem.has_key(SystemVersionSaveKey, SaveKeyType.Other)) {
			SystemVersionPrevious = SaveSystem.get_int(SystemVersionSaveKey, SystemVersion);
			if (SystemVersionPrevious != SystemVersion) {
				SystemVersionChanged = true;
			}
		} else {
			if (!Main.IsFirstSession) {
				SystemVersioningIsNew = true;
			}
		}
	}

	public virtual void save() {
		SaveSystem.set_int(SystemVersionSaveKey, SystemVersion);
	}
}
