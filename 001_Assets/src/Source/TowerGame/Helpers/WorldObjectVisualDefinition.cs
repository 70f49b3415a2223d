/*
 * Maps a world object's visual variant and current hit points to the sprite, prefab, impact and
 * murder effects, and sounds it should show, using arrays set in the inspector. Each variant
 * definition holds mappings keyed by HP thresholds. A lookup picks the requested variant, falling
 * back to the first one, and then the mapping with the highest threshold the HP reaches. Static
 * tables give the cell count, columns and rows of each footprint size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldObjectVisualDefinition : MonoBehaviour
{
    /// <summary>
    /// The first entry in m_variants doubles as the fallback for any variant that is not listed.
    /// </summary>
    [Serializable]
    private class VisualVariantDefinition
    {
        [SerializeField] VisualVariant              m_variant               = VisualVariant.Invalid;
        [SerializeField] VisualEffectImpactType     m_impact_type;
        [SerializeField] VisualEffectMurderType     m_murder_type;
        [SerializeField] SoundType                  m_sound_impact          = SoundType.ImpactDefault;
        [SerializeField] SoundType                  m_sound_murder          = SoundType.MurderDefault;
        [SerializeField] VisualMapping[]            m_mappings;

        public VisualVariant        VisualVariant       { get { return m_variant; } }
        public VisualEffectImpactType VisualEffectImpactType { get { return m_impact_type; } }
        public VisualEffectMurderType VisualEffectMurderType { get { return m_murder_type; } }
        public SoundType            SoundImpact         { get { return m_sound_impact; } }
        public SoundType            SoundMurder         { get { return m_sound_murder; } }
        public VisualMapping[]      Mappings            { get { return m_mappings; } }
    }
    [Serializable]
    private class VisualMapping
    {
        /// <summary>
        /// Lower HP bound for this mapping; it is chosen when the hit points reach it and no other
        /// qualifying mapping in the variant has a higher bound.
        /// </summary>
        [SerializeField] int            m_hp_threshold;
        [SerializeField] ResourceID     m_mesh_id;
        [SerializeField] Sprite         m_sprite;

        public int HP               { get { return m_hp_threshold; } }
        public Sprite Sprite        { get { return m_sprite; } }
        public ResourceID PrefabID  { get { return m_mesh_id; } }
    }

    /// <summary>
    /// Each count equals NUM_COLUMNS times NUM_ROWS for the same footprint; for example, _4x3 has 4
    /// columns and 3 rows, giving 12 cells.
    /// </summary>
    public static readonly Dictionary<Footprint, int> CELL_COUNT = new Dictionary<Footprint, int>()
    {
        { Footprint.Invalid, 0},
        { Footprint._1x1, 1},
        { Footprint._1x2, 2},
        { Footprint._1x3, 3},
        { Footprint._2x2, 4},
        { Footprint._3x3, 9},
        { Footprint._4x3, 12},
        { Footprint._4x4, 16},
        { Footprint._5x4, 20},
    };
    public static readonly Dictionary<Footprint, int> NUM_COLUMNS = new Dictionary<Footprint, int>()
    {
        { Footprint.Invalid, 0},
        { Footprint._1x1, 1},
        { Footprint._1x2, 1},
        { Footprint._1x3, 1},
        { Footprint._2x2, 2},
        { Footprint._3x3, 3},
        { Footprint._4x3, 4},
        { Footprint._4x4, 4},
        { Footprint._5x4, 5},
    };
    public static readonly Dictionary<Footprint, int> NUM_ROWS = new Dictionary<Footprint, int>()
    {
        { Footprint.Invalid, 0},
        { Footprint._1x1, 1},
        { Footprint._1x2, 2},
        { Footprint._1x3, 3},
        { Footprint._2x2, 2},
        { Footprint._3x3, 3},
        { Footprint._4x3, 3},
        { Footprint._4x4, 4},
        { Footprint._5x4, 4},
    };

    [SerializeField] VisualVariantDefinition[]  m_variants;
    [SerializeField] WorldObjectType            m_world_object_type     = WorldObjectType.Invalid;
    [SerializeField] Footprint                  m_footprint             = Footprint.Invalid;
    [SerializeField] Vitality                   m_vitality              = Vitality.Invulnerable;

    public WorldObjectType WorldObjectType      { get { return m_world_object_type; } }
    public Footprint Footprint                  { get { return m_footprint; } }
    public Vitality Vitality                    { get { return m_vitality; } }

    /// <summary>
    /// Writes through the ref parameters. The default effects and sounds are used only when
    /// m_variants is empty, because an unknown variant falls back to the first definition.
    /// </summary>
    public void assign_effects(VisualVariant variant, ref VisualEffectImpactType impact_type, ref VisualEffectMurderType murder_type,
        ref SoundType sound_type_impact, ref SoundType sound_type_murder)
    {
        VisualVariantDefinition visual_variant = get_visual_variant_definition(variant);
        if (visual_variant == null)
        {
            impact_type = VisualEffectImpactType.Default;
            murder_type = VisualEffectMurderType.Default;
            sound_type_impact = SoundType.ImpactDefault;
            sound_type_murder = SoundType.MurderDefault;
        }
        else
        {
            impact_type = visual_variant.VisualEffectImpactType;
            murder_type = visual_variant.VisualEffectMurderType;
            sound_type_impact = visual_variant.SoundImpact;
            sound_type_murder = visual_variant.SoundMurder;

        }
    }

    /// <summary>
    /// Compares the thresholds of the mappings chosen for two HP values, so it is true when both
    /// values land in the same band: with thresholds 0, 50 and 100, HP 60 and 90 both pick 50 and
    /// return true, while 60 and 120 do not.
    /// </summary>
    public bool are_variant_mappings_equal(int hp_a, int hp_b, VisualVariant variant)
    {
        VisualMapping mapping_a = get_visual_mapping(hp_a, variant);
        if (mapping_a == null)
            return false;
        VisualMapping mapping_b = get_visual_mapping(hp_b, variant);
        if (mapping_b == null)
            return false;

        if (mapping_b.HP == mapping_a.HP)
            return true;
        return false;
    }

    public Sprite get_sprite(int hp, VisualVariant variant)
    {
        VisualMapping mapping = get_visual_mapping(hp, variant);
        if (mapping == null)
            return null;
        return mapping.Sprite;
    }

    /// <summary>
    /// Returns null and leaves the parent untouched when the parent is null, no mapping is found,
    /// the prefab ID is invalid or creation fails; existing children are destroyed only after a new
    /// mesh has been created.
    /// </summary>
    public GameObject attach_prefab(int hp, VisualVariant variant, Transform parent)
    {
        if (parent == null)
            return null;
        VisualMapping mapping = get_visual_mapping(hp, variant);
        if (mapping == null)
            return null;
        if (!mapping.PrefabID.IsValid)
            return null;
        GameObject mesh = MonoBehaviourSingleton<ResourceManager>.Instance.create(mapping.PrefabID);
        if (mesh == null)
            return null;

        GameHelper.destroy_children(parent);
        GameHelper.add_child_to_parent(mesh.transform, parent);
        return mesh;
    }

    /// <summary>
    /// Checks for an exact match only, unlike the lookups below, which fall back to the first
    /// variant.
    /// </summary>
    public bool has_variant(VisualVariant variant)
    {
        return null != System.Array.Find(m_variants, x => x.VisualVariant == variant);
    }
    
    /// <summary>
    /// Returns null only for an empty array; otherwise an unmatched variant gets m_variants[0].
    /// </summary>
    private VisualVariantDefinition get_visual_variant_definition(VisualVariant variant)
    {
        if (m_variants.Length == 0)
            return null;
        VisualVariantDefinition definition = System.Array.Find(m_variants, x => x.VisualVariant == variant);
        if (definition == null)
            definition = m_variants[0];
        return definition;
    }

    private VisualMapping get_visual_mapping(int hp, VisualVariant variant)
    {
        VisualVariantDefinition variant_def = get_visual_variant_definition(variant);
        if (variant_def == null || variant_def.Mappings.Length == 0)
            return null;

        // If we have found matching hp definitions, create a descending sorted array
        VisualMapping[] mappings = Array.FindAll(variant_def.Mappings, x => hp >= x.HP);
        // When the HP is below every threshold, the first mapping in the array is returned as it
        // stands, whatever its own threshold.
        if (mappings.Length == 0)
            return variant_def.Mappings[0]; // Use the base case
        // Sorting the thresholds in descending order puts the highest one the HP reaches first:
        // with thresholds 0, 50 and 100 and HP 75, the candidates are 0 and 50, and 50 is
        // returned.
        Array.Sort(mappings, (x, y) => y.HP.CompareTo(x.HP));
        return mappings[0];
    }
}
