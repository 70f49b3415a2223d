/*
 * Maps each value of six visual-effect enums to a pool resource through inspector tables, and
 * spawns that resource from the ResourceManager. Each spawn_visual_effect overload finds the first
 * table row whose Type matches, using List.Find. All but the status overload then go through
 * spawn, which creates the effect under this object, plays it and moves it to the position; the
 * overload may rotate or scale it afterwards. The status overload parents the effect to the given
 * transform instead and does not set its position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the game's visual effects from the ResourceManager's pool. Each effect type enum has its
/// table, set in the inspector, of which resource each of its values spawns.
/// </summary>
public class VisualEffectsManager : MonoBehaviourSingleton<VisualEffectsManager>
{
    #region Subclasses

    /// <summary>
    /// One table row. A row whose type is left at the default Invalid answers only lookups for
    /// Invalid, and when two rows share a type, Find returns the first.
    /// </summary>
    [Serializable]
    private class AnimEventResourceID
    {
        public VisualEffectAnimEventType Type       { get { return m_type; } }
        public ResourceID                ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID                m_resource_id;
        [SerializeField] private VisualEffectAnimEventType m_type = VisualEffectAnimEventType.Invalid;
    }

    [Serializable]
    private class ImpactResourceID
    {
        public VisualEffectImpactType Type       { get { return m_type; } }
        public ResourceID             ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID             m_resource_id;
        [SerializeField] private VisualEffectImpactType m_type = VisualEffectImpactType.Invalid;
    }

    [Serializable]
    private class MurderResourceID
    {
        public VisualEffectMurderType Type       { get { return m_type; } }
        public ResourceID             ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID             m_resource_id;
        [SerializeField] private VisualEffectMurderType m_type = VisualEffectMurderType.Invalid;
    }

    [Serializable]
    private class MiscellaneousResourceID
    {
        public VisualEffectMiscellaneousType Type       { get { return m_type; } }
        public ResourceID                    ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID                    m_resource_id;
        [SerializeField] private VisualEffectMiscellaneousType m_type = VisualEffectMiscellaneousType.Invalid;
    }

    [Serializable]
    private class BeamResourceID
    {
        public VisualEffectBeamType Type       { get { return m_type; } }
        public ResourceID           ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID           m_resource_id;
        [SerializeField] private VisualEffectBeamType m_type = VisualEffectBeamType.Invalid;
    }

    [Serializable]
    private class StatusResourceID
    {
        public VisualEffectStatusType Type       { get { return m_type; } }
        public ResourceID             ResourceID { get { return m_resource_id; } }

        [SerializeField] private ResourceID             m_resource_id;
        [SerializeField] private VisualEffectStatusType m_type = VisualEffectStatusType.Invalid;
    }

    #endregion

    #region Fields

    [SerializeField] private List<AnimEventResourceID>     m_anim_event_effects;
    [SerializeField] private List<ImpactResourceID>        m_impact_effects;
    [SerializeField] private List<MurderResourceID>        m_murder_effects;
    [SerializeField] private List<MiscellaneousResourceID> m_miscellaneous_effects;
    [SerializeField] private List<BeamResourceID>          m_beam_effects;
    [SerializeField] private List<StatusResourceID>        m_status_effects;

    /// <summary>
    /// Parent for every effect that spawn creates, cached in Awake.
    /// </summary>
    private Transform m_transform;

    #endregion

    #region Functions

    public VisualEffectBase spawn_visual_effect(VisualEffectAnimEventType type, Vector3 position)
    {
        AnimEventResourceID entry = m_anim_event_effects.Find(x => x.Type == type);
        // A type with no row passes a null ResourceID on to ResourceManager.create.
        return spawn(entry != null ? entry.ResourceID : null, position);
    }

    public VisualEffectBase spawn_visual_effect(VisualEffectImpactType type, Vector3 position)
    {
        ImpactResourceID entry = m_impact_effects.Find(x => x.Type == type);
        return spawn(entry != null ? entry.ResourceID : null, position);
    }

    public VisualEffectBase spawn_visual_effect(VisualEffectMurderType type, Vector3 position)
    {
        MurderResourceID entry = m_murder_effects.Find(x => x.Type == type);
        return spawn(entry != null ? entry.ResourceID : null, position);
    }

    // The rotation is about the z axis, in degrees.
    public VisualEffectBase spawn_visual_effect(VisualEffectMiscellaneousType type, Vector3 position, float rotation = 0.0f)
    {
        MiscellaneousResourceID entry = m_miscellaneous_effects.Find(x => x.Type == type);
        VisualEffectBase effect = spawn(entry != null ? entry.ResourceID : null, position);

        if (effect != null)
        {
            // Set after spawn has played and placed the effect, and it replaces the effect's
            // rotation rather than adding to it.
            effect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
        }

        return effect;
    }

    // A beam starts at the source and reaches the target: beam effects are made one unit long, along +x.
    public VisualEffectBase spawn_visual_effect(VisualEffectBeamType type, Transform from, Vector3 to)
    {
        BeamResourceID entry = m_beam_effects.Find(x => x.Type == type);
        // The effect starts at the source's position at spawn time and does not follow the source
        // afterwards, because its parent is this manager.
        VisualEffectBase effect = spawn(entry != null ? entry.ResourceID : null, from.position);

        if (effect != null)
        {
            // The Vector2 drops z, so only the xy offset counts. From (0,0) to (3,4),
            // face_direction turns the beam and the scale stretches it to 5 units along x.
            Vector2 direction = to - from.position;
            effect.transform.face_direction(direction);
            effect.transform.localScale = new Vector3(direction.magnitude, 1.0f, 1.0f);
        }

        return effect;
    }

    // A status effect is attached to the character, and moves with it.
    public VisualEffectBase spawn_visual_effect(VisualEffectStatusType type, Transform attach_point)
    {
        StatusResourceID entry = m_status_effects.Find(x => x.Type == type);
        // Unlike the other overloads, a missing row returns null here without calling the
        // ResourceManager.
        if (entry == null)
        {
            return null;
        }

        VisualEffectBase effect = MonoBehaviourSingleton<ResourceManager>.Instance.create<VisualEffectBase>(entry.ResourceID, attach_point, true);
        if (effect != null)
        {
            effect.play();
        }

        return effect;
    }

    #endregion

    #region Backend

    private VisualEffectBase spawn(ResourceID resource_id, Vector3 position)
    {
        // play() activates the object and restarts its life-span timer; Position is set right
        // after, so the effect plays at the spawn point.
        VisualEffectBase effect = MonoBehaviourSingleton<ResourceManager>.Instance.create<VisualEffectBase>(resource_id, m_transform, true);
        if (effect == null)
        {
            return null;
        }

        effect.play();
        effect.Position = position;

        return effect;
    }

    private void Awake()
    {
        // Also caches the transform that spawn uses as the parent, so spawning needs Awake to have
        // run.
        MonoBehaviourSingleton<VisualEffectsManager>.Instance = this;

        m_transform = transform;
    }

    #endregion
}
