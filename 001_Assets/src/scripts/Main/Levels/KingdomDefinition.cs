/*
 * Describes one kingdom: its level count, sort index, debug flag and resource IDs for behaviours,
 * visuals and map. Call init before contains_level_index, because init turns the level count into
 * an absolute index range that starts at the given offset.
 */
using System;

using UnityEngine;

[Serializable]
public class KingdomDefinition : ISortable
{
    public int LevelIndexMax { get; private set; }

    public int LevelIndexMin { get; private set; }

    [SerializeField]
    private bool m_debug_only;

    [SerializeField]
    private int m_index;

    [SerializeField]
    private KingdomType m_kingdom_type = KingdomType.Invalid;

    [SerializeField]
    private int m_num_levels;

    [SerializeField]
    private ResourceID m_resource_id_behaviours;

    [SerializeField]
    private ResourceID m_resource_id_visuals;

    [SerializeField]
    private ResourceID m_resource_id_map;

    public bool DebugOnly
    {
        get { return m_debug_only; }
    }

    public string DisplayName
    {
        get { return KingdomType.ToString(); }
    }

    public string ObjectName
    {
        get { return ToString(); }
    }

    public int SortWeight
    {
        get { return m_index; }
        set
        {
            // The sort index can only be changed in the editor outside play mode.
            if (Application.isEditor && !Application.isPlaying)
            {
                m_index = value;
            }
        }
    }

    public KingdomType KingdomType { get { return m_kingdom_type; } }

    public ResourceID ResourceVisuals { get { return m_resource_id_visuals; } }

    public ResourceID ResourceBehaviours { get { return m_resource_id_behaviours; } }

    public ResourceID ResourceMap { get { return m_resource_id_map; } }

    public int NumLevels
    {
        get
        {
            return m_num_levels;
        }
    }

    public void init(int level_index_offset)
    {
        // Example: offset 10 with 3 levels gives the range 10 to 12, while zero or negative levels
        // give -1 for both bounds.
        LevelIndexMin = m_num_levels > 0 ? level_index_offset : -1;
        LevelIndexMax = m_num_levels > 0 ? LevelIndexMin + m_num_levels - 1 : -1;
    }

    public bool contains_level_index(int absolute_index)
    {
        // Guards kingdoms without levels, whose bounds are both -1, so that no index, -1 included,
        // matches.
        if (m_num_levels <= 0)
        {
            return false;
        }
        return absolute_index >= LevelIndexMin
            && absolute_index <= LevelIndexMax;
    }
}
