/*
 * Holds the loot table variant and resource type for one loot spot and keeps the entry chosen for
 * it. apply_data copies both values from save data and, once a level exists, asks the LootManager
 * for a random entry. improve_pending_loot can later swap that entry for one of a requested type.
 */
using UnityEngine;

public class LootTableEntryData : MonoBehaviour {
	[SerializeField] LootTableVariant m_loot_table_variant = LootTableVariant.A;
	[SerializeField] PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;

	public LootTable.Entry PendingLootEntry { get; private set; }

	public LootTableVariant LootTableVariant {
		get { return m_loot_table_variant; }
		// Writes only in the editor outside play mode; at runtime the setter is ignored, and
		// apply_data is the way the variant changes.
		set {
			if (Application.isEditor && (!Application.isPlaying)) {
				m_loot_table_variant = value;
			}
		}
	}

	public PlayerResourceType PlayerResourceType {
		get { return m_player_resource_type; }
	}

	public override string ToString() {
		return string.Format("[LootTableEntryData: PendingLootEntry={0}, Variant={1}, PlayerResourceType={2}]", PendingLootEntry, LootTableVariant, PlayerResourceType);
	}

	public void apply_data(WorldObjectSaveDataLoot data) {
		m_loot_table_variant = data.LootTableVariant;
		m_player_resource_type = data.PlayerResourceType;
		// Outside play mode, or before a level is loaded, PendingLootEntry keeps its previous
		// value.
		if (Application.isPlaying && (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel != null)) {	// Make sure the LevelManager has been initialized!
			// Immediately request the loot so we let the LootExposer know what to apply to its dummy.
			PendingLootEntry = MonoBehaviourSingleton<LootManager>.Instance.get_random_entry(this);
		}
	}
	
	public bool improve_pending_loot(PlayerResourceType player_resource_type) {
		LootTable.Entry entry = MonoBehaviourSingleton<LootManager>.Instance.get_random_entry(this, player_resource_type);
		// When no entry of that type is found, the current pending entry is kept and false is
		// returned.
		if (entry == null) {
			return false;
		}

		PendingLootEntry = entry;
		return true;
	}
}
