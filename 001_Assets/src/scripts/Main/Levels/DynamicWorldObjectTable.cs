/*
 * Holds a weighted list of world object types for one table variant, and the table itself carries
 * a weight too. Call setup before reading entry weights: each entry then keeps its configured
 * weight only if the world object manager reports its type available at the current progression
 * index, and otherwise weighs zero.
 */
using System.Collections.Generic;

using UnityEngine;

public class DynamicWorldObjectTable : MonoBehaviour, IWeightedObject
{
    [SerializeField]
    private DynamicWorldObjectTableVariant m_variant = DynamicWorldObjectTableVariant.Invalid;

    [SerializeField]
    private int m_weight;

    [SerializeField]
    private List<Entry> m_entries;

    public DynamicWorldObjectTableVariant DynamicWorldObjectTableVariant
    {
        get { return m_variant; }
    }

    public int Weight { get { return m_weight; } }

    public List<Entry> Entries
    {
        get { return m_entries; }
    }

    public void setup()
    {
        m_entries.ForEach(x => x.setup());
    }

    [System.Serializable]
    public class Entry : IWeightedObject
    {
        [SerializeField]
        private WorldObjectType m_world_object_type = WorldObjectType.Invalid;

        [SerializeField]
        private int m_weight;

        [SerializeField]
        private Vitality m_vitality = Vitality.One;

        /// <summary>
        /// This is the weight reported to selection, and it stays 0 until setup runs.
        /// </summary>
        private int m_adjusted_weight;

        public WorldObjectType WorldObjectType { get { return m_world_object_type; } }

        public Vitality Vitality
        {
            get { return m_vitality; }
            set
            {
                // Changes are kept only in the editor outside play mode, so at runtime any
                // assignment is ignored.
                if (Application.isEditor && !Application.isPlaying)
                {
                    m_vitality = value;
                }
            }
        }

        public int Weight { get { return m_adjusted_weight; } }

        public int DefaultWeight { get { return m_weight; } }

        public void setup()
        {
            // Example: a configured weight of 4 with the type unavailable at the current
            // progression index gives 0, and an available type gives 4.
            m_adjusted_weight = MonoBehaviourSingleton<WorldObjectManager>.Instance.is_world_object_type_available(WorldObjectType, MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex) ? m_weight : 0;
        }
    }
}
