/*
 * Indexes the WorldObjectAIDefinition components on this object and its children by world object
 * type, footprint and vitality. A definition can then be looked up from those three keys or from a
 * world object that carries them. The index is built in Awake and, if it is still missing, on the
 * first lookup. A lookup returns null at whichever level a key is absent.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Collector for <see cref="WorldObjectAIDefinition"/>s.
/// </summary>
public class KingdomDefinitionBehaviours : MonoBehaviour, IPoolResource
{
    /// <summary>
    /// This is a three-level index that goes from type to footprint to vitality and then to the
    /// definition.
    /// </summary>
    private Dictionary<WorldObjectType, Dictionary<Footprint, Dictionary<Vitality, WorldObjectAIDefinition>>> m_dictionaries;

    [SerializeField]
    private KingdomType m_kingdom_type = KingdomType.Invalid;

    public int ResourceID
    {
        get;
        set;
    }

    public KingdomType KingdomType { get { return m_kingdom_type; } }

    /// <summary>
    /// Returns the <see cref="WorldObjectAIDefinition"/> matching the parameter <paramref name="world_object"/>.
    /// </summary>
    public WorldObjectAIDefinition get_behaviour_definition(WorldObjectBase world_object)
    {
        return get_behaviour_definition(world_object.WorldObjectType, world_object.Footprint, world_object.Vitality);
    }

    /// <summary>
    /// Returns the <see cref="WorldObjectAIDefinition"/> matching the identifiers
    /// given in the parameters.
    /// </summary>
    public WorldObjectAIDefinition get_behaviour_definition(WorldObjectType world_object_type, Footprint footprint, Vitality vitality)
    {
        // Covers lookups made before Awake has run.
        if (m_dictionaries == null)
        {
            build_dictionaries();
        }

        if (m_dictionaries == null)
        {
            return null;
        }

        Dictionary<Footprint, Dictionary<Vitality, WorldObjectAIDefinition>> fp_dict = null;
        if (!m_dictionaries.TryGetValue(world_object_type, out fp_dict))
        {
            return null;
        }

        Dictionary<Vitality, WorldObjectAIDefinition> v_dict = null;
        if (!fp_dict.TryGetValue(footprint, out v_dict))
        {
            return null;
        }

        WorldObjectAIDefinition result;
        // TryGetValue leaves result null when the vitality is missing.
        v_dict.TryGetValue(vitality, out result);

        return result;
    }

    private void build_dictionaries()
    {
        // Each build starts from a fresh index, so a rebuild drops entries for definitions that
        // are no longer found.
        m_dictionaries = new Dictionary<WorldObjectType, Dictionary<Footprint, Dictionary<Vitality, WorldObjectAIDefinition>>>();

        // Only active components are found here, since the parameterless call excludes inactive
        // ones.
        WorldObjectAIDefinition[] defs = GetComponentsInChildren<WorldObjectAIDefinition>();
        for (int i = 0; i < defs.Length; ++i)
        {
            if (!m_dictionaries.ContainsKey(defs[i].WorldObjectType))
            {
                m_dictionaries[defs[i].WorldObjectType] = new Dictionary<Footprint, Dictionary<Vitality, WorldObjectAIDefinition>>();
            }
            if (!m_dictionaries[defs[i].WorldObjectType].ContainsKey(defs[i].Footprint))
            {
                m_dictionaries[defs[i].WorldObjectType][defs[i].Footprint] = new Dictionary<Vitality, WorldObjectAIDefinition>();
            }
            // If two definitions share all three keys, the one found later replaces the earlier
            // one.
            m_dictionaries[defs[i].WorldObjectType][defs[i].Footprint][defs[i].Vitality] = defs[i];
        }
    }

    private void Awake()
    {
        build_dictionaries();
    }
}
