/*
 * Tracks an objective whose targets are world objects, with progress measured as the share of
 * targets no longer in the list since setup. In the editor, editor_cache turns the live target
 * references into save data, and editor_setup matches that save data back against a supplied
 * object list. At runtime, setup resolves the same save data through the world object manager and
 * records the starting count that Progress divides by.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public abstract class ObjectiveWorldObject : ObjectiveBase
{
    public List<WorldObjectBase> Targets
    {
        get { return m_targets; }
    }

    public override float Progress
    {
        get
        {
            // With 4 targets at setup and 1 left, progress is 1 - 1/4 = 0.75; a zero total reports
            // complete instead of dividing by zero.
            return TotalTargetCount > 0 ?
                1.0f - (float)Targets.Count / TotalTargetCount : 1.0f;
        }
    }

    public int TotalTargetCount { get; private set; }

    public override void debug_complete()
    {
        MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_world_objects(Targets, DamageType.Impact);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void editor_cache()
    {
        m_save_data = new List<WorldObjectSaveData>(m_targets.Count);
        // Null entries are dropped first so generate_save_data is never called on one.
        m_targets.RemoveAll(x => x == null);

        foreach (WorldObjectBase wo in m_targets)
        {
            m_save_data.Add(wo.generate_save_data());
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void editor_setup(List<WorldObjectBase> world_objects)
    {
        m_targets = new List<WorldObjectBase>(m_save_data.Count);

        foreach (WorldObjectSaveData wosd in m_save_data)
        {
            foreach (WorldObjectBase wo in world_objects)
            {
                if (wo.is_matching_data(wosd))
                {
                    m_targets.Add(wo);
                    // Each save entry takes at most its first matching object.
                    break;
                }
            }
        }
    }

    public override void setup()
    {
        m_targets = new List<WorldObjectBase>(m_save_data.Count);

        foreach (WorldObjectSaveData wosd in m_save_data)
        {
            WorldObjectBase wo = 
                MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_object(wosd);

            if (wo != null)
            {
                m_targets.Add(wo);
            }
        }

        // Save entries the manager could not resolve are skipped, so they never count toward the
        // total.
        TotalTargetCount = Targets.Count;
    }

    [SerializeField]
    private List<WorldObjectBase> m_targets;
    [SerializeField]
    private List<WorldObjectSaveData> m_save_data;
}
