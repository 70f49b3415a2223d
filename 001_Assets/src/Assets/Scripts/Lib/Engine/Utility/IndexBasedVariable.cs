/*
 * Builds an int-to-float lookup from inspector data when the component wakes. Manual entries are
 * copied first, keeping the first one for a repeated index. Multiplier ranges then fill each unset
 * index with the previous index's value times the range's multiplier, e.g. manual {1: 10} and
 * range 2..4 with multiplier 2 give 20, 40 and 80.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IndexBasedFloat : MonoBehaviour {
    [Serializable]
    private class DefinitionManual {
        [SerializeField]
        private int m_index;
        [SerializeField]
        private float m_value;

        public int Index {
            get { return m_index; }
        }

        public float Value {
            get { return m_value; }
        }
    }

    [Serializable]
    private class DefinitionMultiplier {
        [SerializeField]
        private int m_start;
        [SerializeField]
        private int m_end;
        [SerializeField]
        private float m_multiplier;

        public int Start {
            get { return m_start; }
        }

        public int End {
            get { return m_end; }
        }

        public float Multiplier {
            get { return m_multiplier; }
        }
    }

    [SerializeField]
    private List<DefinitionManual> m_manual_definitions;
    [SerializeField]
    private List<DefinitionMultiplier> m_multiplier_definitions;

    private Dictionary<int, float> m_table = null;

    /// <summary>
    /// Indexes not in the table give 0; the table exists only after setup has run.
    /// </summary>
    public float get_value(int index) {
        var value = 0f;
        m_table.TryGetValue(index, out value);
        return value;
    }

    public void setup() {
        // Sorting by Start lets a later range continue from values an earlier range filled.
        m_multiplier_definitions.Sort(delegate(DefinitionMultiplier x, DefinitionMultiplier y) {
            return x.Start.CompareTo(y.Start);
        });

        m_table = new Dictionary<int, float>();

        // setup manual mappings
        foreach (var definition in m_manual_definitions) {
            if (m_table.ContainsKey(definition.Index)) {
                continue;
            }
            m_table[definition.Index] = definition.Value;
        }

        // setup multiple mappings
        foreach (var definition in m_multiplier_definitions) {
            for (int index = definition.Start; index <= definition.End; index++) {
                if (m_table.ContainsKey(index)) {
                    continue;
                }
                var last_value = 0f;
                // An index whose predecessor has no value is skipped, so a range that starts after
                // a gap fills nothing until it reaches a manually set index.
                if (!m_table.TryGetValue(index - 1, out last_value)) {
                    continue;
                }
                m_table[index] = last_value * definition.Multiplier;
            }
        }
    }

    void Awake() {
        setup();
    }
}
