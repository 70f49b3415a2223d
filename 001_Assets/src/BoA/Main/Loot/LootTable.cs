/*
 * Holds weighted loot entries for one table variant, where each entry is a list of player resource
 * changes with a base weight and an adjusted weight. LootTable.setup calls setup on every entry,
 * which recomputes the adjusted weight from the base weight. During that pass invalid resources
 * are dropped, premium currency is scaled by an AB variable, and entries with a locked or
 * unplaceable power-up drop to zero. zero_out_weight can then silence entries holding a given
 * resource type until the next setup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LootTable : MonoBehaviour, IWeightedObject {
	/// <summary>
	/// Marked Serializable so the base weight and resources are edited in the inspector;
	/// m_adjusted_weight has no SerializeField, so it stays 0 until setup runs.
	/// </summary>
	[Serializable]
	public class Entry : IWeightedObject {
		[SerializeField] List<PlayerResourceChangeData> m_player_resources = null;

		[SerializeField] int m_weight = 0;

		int m_adjusted_weight = 0;

		/// <summary>
		/// Wraps a single resource change and runs setup at once, so Weight is usable right away;
		/// setup queries the PowerUpManager singleton for power-up types.
		/// </summary>
		public Entry(PlayerResourceChangeData player_resource, int weight) {
			m_player_resources = new List<PlayerResourceChangeData> { player_resource };
			m_weight = weight;
			
			setup();
		}
		
		#region IWeightedObject implementation
		
		public List<PlayerResourceChangeData> PlayerResources {
			get { return m_player_resources; }
		}

		/// <summary>
		/// Returns the adjusted weight from the last setup or zero_out_weight, not the serialized
		/// m_weight.
		/// </summary>
		public int Weight {
			get { return m_adjusted_weight; }
		}

		public int DefaultWeight {
			get { return m_weight; }
		}
		
		#endregion

		public override string ToString() {
			return string.Format("[Entry: DominantPlayerResource={0}, Weight={1}]", get_dominant_player_resource_type(), Weight);
		}
		
		public PlayerResourceType get_dominant_player_resource_type() {
			if (m_player_resources.Count == 0) {
				return PlayerResourceType.Invalid;
			}

			// Sorts the stored list in place by ChangeAmount, largest first, so the dominant type
			// is the one with the biggest change; the list keeps that order afterwards.
			m_player_resources.Sort((x, y) => { return y.ChangeAmount.CompareTo(x.ChangeAmount); });
			return m_player_resources[0].PlayerResourceType;
		}

		public void setup() {
			// Starts again from the base weight on each call, so calling setup again undoes an
			// earlier zero_out_weight.
			m_adjusted_weight = m_weight;

			// We won't trust the player resource data to not be Invalid.
			m_player_resources.RemoveAll(x => x.PlayerResourceType == PlayerResourceType.Invalid || x.PlayerResourceType == PlayerResourceType.PowerUpInvalid);

			// Premium currency doesn't spawn as often.
			if (m_player_resources.Exists(x => x.PlayerResourceType == PlayerResourceType.CurrencyPremium)) {
				// Rounded up, so any positive weight stays at least 1 for a positive multiplier:
				// with weight 10 and a multiplier of 0.25, the result of 2.5 becomes 3.
				m_adjusted_weight = Mathf.CeilToInt(m_adjusted_weight * ABVariables.PLAYER_RESOURCE_GEMS_SPAWN_RATE_MULTIPLIER.Value);
			}

			// Power-ups have an extremely high potential of degrading the player experience.
			// Make sure the player has acquired them first.
			List<PlayerResourceChangeData> power_up_resources = m_player_resources.FindAll(x => (int) x.PlayerResourceType > 100);
			// Types whose integer value exceeds 100 are treated as power-ups here; an entry with
			// none keeps the weight computed so far.
			if (power_up_resources.Count == 0) {
				return;
			}

			foreach (PlayerResourceChangeData power_up_resource in power_up_resources) {
				PowerUpBase power_up = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(power_up_resource.PlayerResourceType);
				// A type the manager returns no power-up for is skipped rather than blocking the
				// entry.
				if (power_up == null) {
					continue;
				}

				// Don't spawn a locked power-up.
				if (!power_up.IsUnlocked) {
					zero_out_weight();
					// One blocked power-up is enough to zero the whole entry, so the loop stops.
					break;
				}

				// Only spawn a power-up if there are cells available for it.
				PowerUpExplosiveBarrel explosive_barrels = power_up as PowerUpExplosiveBarrel;
				if (explosive_barrels != null && explosive_barrels.NumAvailableCells == 0) {
					zero_out_weight();
					break;
				}

				// Only spawn a power-up if there are cells available for it.
				PowerUpMeteorStorm meteor_storm = power_up as PowerUpMeteorStorm;
				if (meteor_storm != null && meteor_storm.NumAvailableCells == 0) {
					zero_out_weight();
					break;
				}
			}
		}

		public void zero_out_weight() {
			m_adjusted_weight = 0;
		}
	}

	[SerializeField] int m_weight = 0;
	
	[SerializeField] LootTableVariant m_variant = LootTableVariant.Invalid;
	[SerializeField] List<Entry> m_entries = new List<Entry>();

	#region IWeightedObject implementation

	public int Weight {
		get { return m_weight; }
	}

	#endregion

	public LootTableVariant LootTableVariant {
		get { return m_variant; }
	}

	public List<Entry> Entries {
		get { return m_entries; }
	}

	/// <summary>
	/// Collects the entries that hold at least one change of the given type into a new list, so
	/// callers can change the result without touching m_entries.
	/// </summary>
	public List<Entry> get_entries(PlayerResourceType player_resource_type) {
		List<Entry> entries = new List<Entry>(m_entries.Count);
		foreach (Entry entry in m_entries) {
			if (entry.PlayerResources.Find(x => x.PlayerResourceType == player_resource_type) != null) {
				entries.Add(entry);
			}
		}

		return entries;
	}

	public void setup() {
		m_entries.ForEach(x => x.setup());
	}

	/// <summary>
	/// Zeroes the adjusted weight of every matching entry; the change lasts only until the next
	/// setup.
	/// </summary>
	public void zero_out_weight(PlayerResourceType player_resource_type) {
		foreach (Entry entry in m_entries) {
			if (entry.PlayerResources.Find(x => x.PlayerResourceType == player_resource_type) != null) {
				entry.zero_out_weight();
			}
		}
	}
}
