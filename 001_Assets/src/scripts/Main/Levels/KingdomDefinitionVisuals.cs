/*
 * Looks up a kingdom's visual assets: canvas sprites and border resource IDs by variant from
 * inspector-filled arrays, and world-object visual definitions from a nested table keyed by object
 * type, footprint and vitality. The table is built from WorldObjectVisualDefinition components
 * under this object in Awake, or lazily on the first lookup if none exists yet. Public lookups go
 * through get_footprint_dictionary and get_vitality_dictionary, which return null for a missing
 * key. Each caller turns that null into its own fallback: null, an empty array, Footprint.Invalid
 * or Vitality.Invulnerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class KingdomDefinitionVisuals : MonoBehaviour, IPoolResource
{
	/// <summary>
	/// Table of object type, then footprint, then vitality, then definition; null until
	/// build_dictionaries runs.
	/// </summary>
	private Dictionary<WorldObjectType, Dictionary<Footprint, Dictionary<Vitality, WorldObjectVisualDefinition>>> m_dictionaries;

	[SerializeField]
	private bool m_user_water_canvas;

	[SerializeField]
    private KingdomDefinitionVisuals.DefinitionBorder[] m_definitions_border;

	[SerializeField]
    private KingdomDefinitionVisuals.DefinitionCanvas[] m_definitions_canvas;

	[SerializeField]
    private KingdomType m_kingdom_type = KingdomType.Invalid;

    public int ResourceID
    {
		get;
		set;
    }

	public KingdomType KingdomType { get { return m_kingdom_type; } }

	public bool UseWaterCanvas { get { return m_user_water_canvas; } }

	public Sprite get_canvas(CanvasVariant canvas_variant)
    {
		// Array.Find returns the first matching entry, so a later entry with a duplicate variant
		// is never returned.
		var definition = Array.Find(m_definitions_canvas, x => x.CanvasVariant == canvas_variant);
		if (definition == null)
        {
			return null;
		}
		return definition.Sprite;
    }

	public ResourceID get_border(BorderVariant border_variant)
    {
		var definition = Array.Find(m_definitions_border, x => x.BorderVariant == border_variant);
		if (definition == null)
        {
			return null;
		}
		return definition.ResourceID;
	}

	public Footprint get_first_available_footprint(WorldObjectType world_object_type)
    {
		var fp_dict = get_footprint_dictionary(world_object_type);
		if (fp_dict == null)
        {
			return Footprint.Invalid;
		}
		// Enum.GetValues yields values sorted by their underlying number, so "first" means the
		// lowest-valued footprint present, not the first one added.
		foreach (Footprint footprint in Enum.GetValues(typeof(Footprint)))
        {
			if (fp_dict.ContainsKey(footprint))
            {
				return footprint;
            }
        }
		return Footprint.Invalid;
	}

	public Vitality get_first_available_vitality(WorldObjectType world_object_type, Footprint footprint, bool avoid_invulnerable = true)
    {
		var v_dict = get_vitality_dictionary(world_object_type, footprint);
		if (v_dict == null)
        {
			// Invulnerable doubles as the not-found result, so with avoid_invulnerable false a
			// caller cannot tell a missing table from a real Invulnerable entry.
			return Vitality.Invulnerable;
        }
		foreach (Vitality vitality in Enum.GetValues(typeof(Vitality)))
        {
			// With the default true, a table holding only Invulnerable also falls through to the
			// Invulnerable return below.
			if (avoid_invulnerable && vitality == Vitality.Invulnerable)
            {
				continue;
            }
			if (v_dict.ContainsKey(vitality))
			{
				return vitality;
			}
		}
		return Vitality.Invulnerable;
	}

	public Footprint[] get_available_footprints(WorldObjectType world_object_type)
    {
		var fp_dict = get_footprint_dictionary(world_object_type);
		if (fp_dict == null)
        {
			return new Footprint[0];
        }
		// Keys come in dictionary order, not enum order, unlike the get_first_available_* methods.
		return fp_dict.Keys.ToArray();
    }

	public Vitality[] get_available_vitalities(WorldObjectType world_object_type, Footprint footprint)
    {
		var v_dict = get_vitality_dictionary(world_object_type, footprint);
		if (v_dict == null)
        {
			return new Vitality[0];
		}
		return v_dict.Keys.ToArray();
	}

    public WorldObjectVisualDefinition get_visual_definition(WorldObjectBase world_object)
    {
		return get_visual_definition(world_object.WorldObjectType, world_object.Footprint, world_object.Vitality);
    }

	public WorldObjectVisualDefinition get_visual_definition(WorldObjectType world_object_type, Footprint footprint, Vitality vitality)
    {
		var v_dict = get_vitality_dictionary(world_object_type, footprint);
		if (v_dict == null)
        {
			return null;
		}
		WorldObjectVisualDefinition result;
		// TryGetValue leaves result null when this vitality has no entry, which is then returned
		// as-is.
		v_dict.TryGetValue(vitality, out result);

		return result;
	}

	private Dictionary<Vitality, WorldObjectVisualDefinition> get_vitality_dictionary(WorldObjectType world_object_type, Footprint footprint)
    {
		var fp_dict = get_footprint_dictionary(world_object_type);
		if (fp_dict == null)
        {
			return null;
        }
		Dictionary<Vitality, WorldObjectVisualDefinition> v_dict = null;
		if (!fp_dict.TryGetValue(footprint, out v_dict))
		{
			return null;
		}
		return v_dict;
	}

	private Dictionary<Footprint, Dictionary<Vitality, WorldObjectVisualDefinition>> get_footprint_dictionary(WorldObjectType world_object_type)
    {
		// Covers lookups made before Awake has run on this component.
		if (m_dictionaries == null)
        {
			build_dictionaries();
        }

		Dictionary<Footprint, Dictionary<Vitality, WorldObjectVisualDefinition>> fp_dict = null;
		if (!m_dictionaries.TryGetValue(world_object_type, out fp_dict))
		{
			return null;
		}
		return fp_dict;
	}

	private void build_dictionaries()
    {
		m_dictionaries = new Dictionary<WorldObjectType, Dictionary<Footprint, Dictionary<Vitality, WorldObjectVisualDefinition>>>();

		// GetComponentsInChildren includes this GameObject itself and, by default, skips inactive
		// objects.
		WorldObjectVisualDefinition[] defs = GetComponentsInChildren<WorldObjectVisualDefinition>();
		for (int i = 0; i < defs.Length; ++i)
		{
			// Inner tables are created on demand, so only combinations that have a component ever
			// appear as keys.
			if (!m_dictionaries.ContainsKey(defs[i].WorldObjectType))
			{
				m_dictionaries[defs[i].WorldObjectType] = new Dictionary<Footprint, Dictionary<Vitality, WorldObjectVisualDefinition>>();
			}
			if (!m_dictionaries[defs[i].WorldObjectType].ContainsKey(defs[i].Footprint))
			{
				m_dictionaries[defs[i].WorldObjectType][defs[i].Footprint] = new Dictionary<Vitality, WorldObjectVisualDefinition>();
			}
			// Two components with the same type, footprint and vitality overwrite each other; the
			// one later in the array wins.
			m_dictionaries[defs[i].WorldObjectType][defs[i].Footprint][defs[i].Vitality] = defs[i];
		}
	}

	private void Awake()
    {
		// Rebuilds unconditionally, replacing any table that an earlier lazy lookup already built.
		build_dictionaries();
	}

	[Serializable]
	public class DefinitionBorder
	{
		public BorderVariant BorderVariant { get { return m_border_variant; } }

		public ResourceID ResourceID { get { return m_resource_id; } }

		[SerializeField]
		private ResourceID m_resource_id;

		[SerializeField]
		private BorderVariant m_border_variant = BorderVariant.Invalid;
	}

	[Serializable]
	public class DefinitionCanvas
	{
		public CanvasVariant CanvasVariant { get { return m_canvas_variant; } }

		public Sprite Sprite { get { return m_sprite; } }

		[SerializeField]
		private Sprite m_sprite;

		[SerializeField]
		private CanvasVariant m_canvas_variant = CanvasVariant.Invalid;
	}
}
