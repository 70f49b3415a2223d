using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// EncodedInt takes an integer value and encodes it to be non plain byte data.
/// </summary>
public class EncodedInt {
	private const string VALUE_SAVE_KEY = "EncodedIntValue::";
	private const string LOOKUP_SAVE_KEY = "EncodedIntLookup::";
	private const string SLOT_COUNT_SAVE_KEY = "EncodedIntSlotCount::";

	private const int ENCODED_STRING_LENGTH = 32;							// Minimum size per encoded value.
	private const int MIN_SLOTS = 8;										// Minimum number of slots to allow.
	private const int MAX_SLOTS = 16;										// Maximum number of slots to allow.
	private const int MAX_INDEX = 16;										// Maximum amount to index within the slot.

	private string m_lookup_key = string.Empty;								// Lookup key so we can determine where to jump to.

	private static Dictionary<EncodedInt, int> s_slot_counts = new Dictionary<EncodedInt, int>();		// How many slots exist.
	private static Dictionary<EncodedInt, string[]> s_encoded_values = new Dictionary<EncodedInt, string[]>();	// The encoded values.

	/// <summary>
	/// Sets and retrieves the encoded value.
	/// </summary>
	public int Value{
		get{
			if (string.IsNullOrEmpty(m_lookup_key)){
				return 0;
			}

			byte[] lookup_bytes = Convert.FromBase64String(m_lookup_key);							// Convert the key into bytes.
			int slot = BitConverter.ToInt32(lookup_bytes, 0);													// Extract the slot from the lookup.
			int index = (int)lookup_bytes[4];																// Extract the index from the lookup.

			byte[] value_bytes = new byte[4];											// Sets up the value we want to extract at the end.
			byte[] encoded_bytes = Convert.FromBase64String(s_encoded_values[this][slot]);	// Get the encoded slot and convert it into bytes.
			Buffer.BlockCopy(encoded_bytes, index, value_bytes, 0, 4);						// Extract the value from the bytes.
			int value = BitConverter.ToInt32(value_bytes, 0);									// Convert the value bytes to the actual value.
			generate_next_slot_and_index(out slot, out index);								// Prepare for the next call to this.
			Buffer.BlockCopy(value_bytes, 0, encoded_bytes, index, 4);						// Copy the value back into the encoded value.
			s_encoded_values[this][slot] = Convert.ToBase64String(encoded_bytes);				// Overwrite the old encoded value with the new copy.

			return value;																		// Return the value.
		}
		set{
			if (string.IsNullOrEmpty(m_lookup_key)){
				return;
			}

			int slot;
			int index;

			generate_next_slot_and_index(out slot, out index);										// Prepare for the next call to this.

			byte[] value_bytes = BitConverter.GetBytes(value);										// Convert the value into bytes.
			byte[] encoded_bytes = Convert.FromBase64String(s_encoded_values[this][slot]);				// Get the encoded slot and convert it into bytes.
			Buffer.BlockCopy(value_bytes, 0, encoded_bytes, index, 4);							// Copy the value into the correct slot and index.
			s_encoded_values[this][slot] = Convert.ToBase64String(encoded_bytes);						// Overwrite the encoded value with the new bytes.
		}
	}

	/// <summary>
	/// Loads the value based on the specified key.
	/// </summary>
	/// <param name="save_key_id">Save key identifier.</param>
	/// <param name="default_value">Default value.</param>
	public virtual void load(string save_key_id, int default_value){
		// Do we even have this value?
		if (SaveSystem.has_key(LOOKUP_SAVE_KEY + save_key_id, SaveKeyType.Other) == false) {
			s_slot_counts[this] = UnityEngine.Random.Range(MIN_SLOTS, MAX_SLOTS);		// Determine the number of slots to use.
			s_encoded_values[this] = new string[s_slot_counts[this]];				// Initialize the encoded value table.

			int slot;													// Helper variable.
			int index;													// Helper variable.

			generate_next_slot_and_index(out slot, out index);					// Set initial values for the save key.
			populate_encoding_table();									// Populate the encoding table with random values.

			Value = default_value;										// Assign the default value.
		}
		else{
			m_lookup_key = SaveSystem.get_string(LOOKUP_SAVE_KEY + save_key_id, string.Empty);

			s_slot_counts[this] = SaveSystem.get_int(SLOT_COUNT_SAVE_KEY + save_key_id, 0);
			s_encoded_values[this] = new string[s_slot_counts[this]];

			for (int count = 0; count < s_slot_counts[this]; ++count){
				s_encoded_values[this][count] = SaveSystem.get_string(VALUE_SAVE_KEY + save_key_id + count, string.Empty);
			}
		}
	}

	/// <summary>
	/// Saves this encoded int.
	/// </summary>
	public virtual void save(string save_key_id){
		SaveSystem.set_string(LOOKUP_SAVE_KEY + save_key_id, m_lookup_key);

		SaveSystem.set_int(SLOT_COUNT_SAVE_KEY + save_key_id, s_slot_counts[this]);

		// Save out all of the encoded value slots.
		for (int count = 0; count < s_slot_counts[this]; ++count){
			SaveSystem.set_string(VALUE_SAVE_KEY + save_key_id + count, s_encoded_values[this][count]);
		}
	}

	/// <summary>
	/// Populates the encoding table.
	/// </summary>
	private void populate_encoding_table(){
		System.Random random = new System.Random();
		byte[] bytes = new byte[ENCODED_STRING_LENGTH];

		for (int count = 0; count < s_slot_counts[this]; ++count){
			random.NextBytes(bytes);
			s_encoded_values[this][count] = Convert.ToBase64String(bytes);
		}
	}

	/// <summary>
	/// Generates the index and slot value.
	/// </summary>
	/// <param name="slot">Slot.</param>
	/// <param name="index">Index.</param>
	private void generate_next_slot_and_index(out int slot, out int index){
		// Create the next pair.
		index = UnityEngine.Random.Range(0, MAX_INDEX);
		slot = UnityEngine.Random.Range(0, s_slot_counts[this]);

		// Generate the new key.
		List<byte> byte_list = new List<byte>();
		byte_list.AddRange(BitConverter.GetBytes(slot));
		byte_list.Add((byte)index);
		m_lookup_key = Convert.ToBase64String(byte_list.ToArray());
	}
}
