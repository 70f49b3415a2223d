/*
 * Stores a table variant on a scene object, which apply_data overwrites from a dynamic-difficulty
 * save record.
 */
using UnityEngine;

public class DynamicWorldObjectTableEntryData : MonoBehaviour
{
	[SerializeField]
	private DynamicWorldObjectTableVariant m_variant;

    public DynamicWorldObjectTableVariant DynamicWorldObjectTableVariant { get { return m_variant; } }

	public void apply_data(WorldObjectSaveDataDynamicDifficulty data)
    {
		m_variant = data.DynamicWorldObjectTableVariant;
	}
}
