/*
 * Selects the AI state machine resource for a world object's AI variant from an inspector-set
 * list, falling back to the first entry when the requested variant is not listed. It also exposes
 * the object's type, footprint and vitality.
 */
using UnityEngine;

public class WorldObjectAIDefinition : MonoBehaviour
{
    [System.Serializable]
    public class DefinitionAIVariant
    {
        [SerializeField] ResourceID m_resource_id;
        [SerializeField] AIVariant  m_ai_variant         = AIVariant.Invalid;

        public AIVariant AIVariant          { get { return m_ai_variant; } }
        public ResourceID ResourceID       { get { return m_resource_id; } }
    }

    [SerializeField] DefinitionAIVariant[]  m_variants;
    [SerializeField] WorldObjectType        m_world_object_type     = WorldObjectType.Invalid;
    [SerializeField] Footprint              m_footprint             = Footprint.Invalid;
    [SerializeField] Vitality               m_vitality              = Vitality.Invulnerable;

    public WorldObjectType WorldObjectType      { get { return m_world_object_type; } }
    public Footprint Footprint                  { get { return m_footprint; } }
    public Vitality Vitality                    { get { return m_vitality; } }

    public bool has_variant(AIVariant variant)
    {
        return null != System.Array.Find(m_variants, x => x.AIVariant == variant);
    }

    /// <summary>
    /// Returns null only when no variants are configured; an unlisted variant gets the first
    /// entry's resource ID, while has_variant reports only exact matches.
    /// </summary>
    public ResourceID get_ai_state_machine_resource_id(AIVariant variant)
    {
        if (m_variants.Length == 0)
            return null;
        DefinitionAIVariant ai_variant = System.Array.Find(m_variants, x => x.AIVariant == variant);
        if (ai_variant == null)
            ai_variant = m_variants[0];
        return ai_variant.ResourceID;
    }
}
