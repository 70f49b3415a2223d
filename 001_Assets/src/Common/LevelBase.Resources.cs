/*
 * Exposes a level's configuration with guards and lazy defaults. The border, canvas and saved
 * object data can be changed only in the editor outside play mode, so setters called during play
 * are ignored. Objectives and the score definition are gathered from child components on demand,
 * and components are added when none are found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class LevelBase : MonoBehaviour, IPoolResource {
    public int ResourceID { get; set; }

    public BorderVariant BorderVariant {
        get { return m_border_variant; }
        set {
            if (Application.isEditor && !Application.isPlaying) {
                m_border_variant = value;
            }
        }
    }

    public CanvasVariant CanvasVariant {
        get { return m_canvas_variant; }
        set {
            if (Application.isEditor && !Application.isPlaying) {
                m_canvas_variant = value;
            }
        }
    }

    public List<ObjectiveBase> Objectives {
        get {
            // Outside play mode the list is rebuilt on every access, so the editor always reflects
            // the current children. During play it is cached after the first non-empty build.
            if (m_objectives == null || m_objectives.Count == 0 || !Application.isPlaying) {
                m_objectives = new List<ObjectiveBase>(GetComponentsInChildren<ObjectiveBase>());

                if (m_objectives.Count == 0) {
                    //setup with objective destroy all when no objectives are provided
                    m_objectives.Add(gameObject.AddComponent<ObjectiveDestroyAll>());
                }
            }

            return m_objectives;
        }
    }

    /// <summary>
    /// Averages the objectives' progress. For example, two objectives at 1 and 0.5 give 0.75.
    /// </summary>
    public float ObjectivesProgress {
        get {
            float percent = 0;

            if (Objectives.Count > 0) {
                Objectives.ForEach(x => { percent += x.Progress; });
                percent /= Objectives.Count;
            }

            return percent;
        }
    }

    public int StartingBalls {
        get {
            // A stored 0 is treated as unset and replaced by STARTING_BALLS, so a level can't be
            // configured to start with zero balls.
            if (m_starting_balls == 0) { m_starting_balls = STARTING_BALLS; }
            return m_starting_balls;
        }

        set { m_starting_balls = value; }
    }

    public int MaxAssistPoints {
        get { return m_max_assist_points; }
        set { m_max_assist_points = value; }
    }

    public ScoreDefinition ScoreDefinition {
        get {
            if (m_score_definition == null) {
                // Uses the first child ScoreDefinition, or adds one to this object if none exists.
                m_score_definition = GetComponentInChildren<ScoreDefinition>() ?? gameObject.AddComponent<ScoreDefinition>();
            }

            return m_score_definition;
        }
    }

    public List<WorldObjectSaveData> WorldObjectData {
        get { return m_world_object_data; }
        set {
            if (Application.isEditor && !Application.isPlaying) {
                m_world_object_data = value;
            }
        }
    }
}
