/*
 * Serializable record of a dynamic table variant. The hidden validity flag becomes true only in
 * the constructor that takes a table entry, so instances created otherwise stay invalid unless
 * their serialized data says otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldObjectSaveDataDynamicDifficulty
{
  [SerializeField]
  private DynamicWorldObjectTableVariant m_variant = DynamicWorldObjectTableVariant.Invalid;

  [HideInInspector]
  [SerializeField]
  private bool m_is_valid = false;

  public WorldObjectSaveDataDynamicDifficulty(DynamicWorldObjectTableEntryData table_entry_data)
  {
    m_variant = table_entry_data.DynamicWorldObjectTableVariant;
    m_is_valid = true;
  }

  public DynamicWorldObjectTableVariant DynamicWorldObjectTableVariant
  {
    get { return m_variant; }
  }

  public bool IsValid
  {
    get { return m_is_valid; }
  }
}
