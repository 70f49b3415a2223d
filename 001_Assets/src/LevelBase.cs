/*
 * Prepares a level when it starts and reacts to events while it runs. setup preloads the listed
 * visual effects into the recycling bin, sets up each objective, and subscribes to objective
 * completion and ball changes. OnDestroy unloads the same effects and removes those subscriptions.
 * When every objective reports full progress, the all-complete event is raised with the objective
 * that just completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LevelBase : MonoBehaviour, IPoolResource {
    //--------------------------------- Static Fields ---------------------------------
    const int STARTING_BALLS = 3;
    public static event Action<ObjectiveBase> on_all_objectives_complete_event;

    //--------------------------------- Cached Inspector Fields ---------------------------------
    [HideInInspector]
    [SerializeField]
    List<WorldObjectSaveData> m_world_object_data;

    //--------------------------------- Inspector Fields ---------------------------------
    [SerializeField] BorderVariant m_border_variant = BorderVariant.Invalid;
    [SerializeField] CanvasVariant m_canvas_variant = CanvasVariant.Invalid;
    /// <summary>
    /// Zero here makes StartingBalls fall back to STARTING_BALLS.
    /// </summary>
    [SerializeField] int m_starting_balls;
    [SerializeField] int m_max_assist_points;
    /// <summary>
    /// Loaded in setup and unloaded in OnDestroy by the same IDs.
    /// </summary>
    [SerializeField] ResourceID[] m_preload_visual_effects;

    //--------------------------------- Private Fields ---------------------------------
    List<ObjectiveBase> m_objectives;
    ScoreDefinition m_score_definition;

    //--------------------------------- Public Methods ---------------------------------
    public void setup() {
        for (int i = 0; i < m_preload_visual_effects.Length; ++i) {
            MonoBehaviourSingleton<ResourceManager>.Instance.preload<VisualEffectBase>(m_preload_visual_effects[i], MonoBehaviourSingleton<Main>.Instance.RecyclingBin);
        }

        // Objectives is read here, which can add an ObjectiveDestroyAll component before setup
        // runs on the objectives.
        Objectives.ForEach(x => x.setup());

        ObjectiveBase.on_objective_completed_event += on_objective_complete_listener;
        PlayerResource.on_level_balls_changed_event += on_player_resource_level_balls_changed_listener;
	}

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEBUG")]
    public void debug_complete_objectives() {
        Objectives.ForEach(x => {
        });
    }

    //--------------------------------- Event Listeners ---------------------------------
    void on_objective_complete_listener(ObjectiveBase objective) {
        // Any objective still below 1 blocks the event, so it fires only when the completing
        // objective was the last one outstanding.
        if (Objectives.Find(x => x.Progress < 1f) != null) { return; }

        if (on_all_objectives_complete_event != null) { on_all_objectives_complete_event(objective); }
    }

    void on_player_resource_level_balls_changed_listener(int amount, int delta, PlayerResourceSource source) {
        // Only gains from power-up activation count. For example, a +1 while StartingBalls is 3
        // raises it to 4, and losses or other sources are ignored.
        if (delta > 0 && source == PlayerResourceSource.PowerUpActivation) {
            StartingBalls += delta;
        }
    }

    //--------------------------------- Unity Methods ---------------------------------
    void OnDestroy() {
        for (int i = 0; i < m_preload_visual_effects.Length; ++i) {
            MonoBehaviourSingleton<ResourceManager>.Instance.unload(m_preload_visual_effects[i]);
        }

        ObjectiveBase.on_objective_completed_event -= on_objective_complete_listener;
        PlayerResource.on_level_balls_changed_event -= on_player_resource_level_balls_changed_listener;
    }

    void Awake() {
    }
}
