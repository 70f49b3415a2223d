/*
 * Shows a player resource amount in an NGUI label and, when the amount changes during play, counts
 * the shown number toward the new amount over fixed-update steps instead of jumping. Awake
 * subscribes to the change event matching m_resource_type and to two load events. Change events
 * start change_display_coroutine, while loads and OnEnable snap the number straight to the
 * manager's amount. The coroutine and set_widgets share the target, base, counter and timer
 * fields, and m_display_updating decides whether the label reads the animated value or the
 * manager's real amount.
 */
using System.Collections;
using UnityEngine;

public class WidgetPlayerResource : MonoBehaviour
{
    /// <summary>
    /// Once the fractional counter passes this bound, the counted amount is folded into the integer
    /// base.
    /// </summary>
    private const float FLOAT_CLAMP = 100000;

    [SerializeField]
    private PlayerResourceType m_resource_type;

    [SerializeField]
    private GameObject m_display_max;

    [SerializeField]
    private UIPanel m_panel_foreground;

    [SerializeField]
    private Transform m_flyoff_destination;

    [SerializeField]
    private Transform m_flyoff_text_origin;

    [SerializeField]
    private UITweener m_impact_tween;

    [SerializeField]
    private ParticleSystem[] m_impact_particles;

    [SerializeField]
    private UILabel m_label;

    [SerializeField]
    private float m_frame_delta;

    [SerializeField]
    private float m_min_particle_time;

    [SerializeField]
    private float m_min_impact_time;

    private UIWidget[] m_widgets;

    private Transform m_transform;

    private Transform m_parent;

    private float m_remaining_particle_time;

    private float m_remaining_impact_time;

    /// <summary>
    /// Fractional progress on top of m_display_value_base; DisplayValue adds its rounded value to
    /// the base.
    /// </summary>
    private float m_display_value_counter;

    private int m_display_value_base;

    private int m_display_value_target;

    /// <summary>
    /// Each pause adds one and each unpause removes one, floored at zero, so nested pauses need
    /// matching unpauses.
    /// </summary>
    private int m_pause_requests;

    private bool m_display_updating;

    public bool Paused
    {
        get
        {
            return m_pause_requests > 0;
        }
    }

    public PlayerResourceType ResourceType
    {
        get
        {
            return m_resource_type;
        }
    }

    public Transform FlyoffDestination
    {
        get
        {
            return m_flyoff_destination;
        }
    }

    public Transform FlyoffTextOrigin
    {
        get
        {
            return m_flyoff_text_origin;
        }
    }

    public int DisplayValue
    {
        get
        {
            return m_display_value_base + Mathf.RoundToInt(m_display_value_counter);
        }
        // Assigning rebases the value: the counter is cleared and m_display_updating drops to
        // false, which ends the counting loop in change_display_coroutine.
        private set
        {
            m_display_value_base = value;
            m_display_value_counter = 0;
            m_display_updating = false;
        }
    }

    public bool IsDisplayUpdating
    {
        get
        {
            return m_display_updating;
        }
    }

    /// <summary>
    /// The default pull_delay of -1 only adds a pause request; a positive delay also hands
    /// pull_to_foreground to GameHelper.wait_to_call.
    /// </summary>
    public void pause(float pull_delay = -1)
    {
        m_pause_requests = Mathf.Max(0, m_pause_requests + 1);

        if (pull_delay > 0)
        {
            GameHelper.wait_to_call(this, pull_to_foreground, pull_delay);
        }
    }

    public void unpause()
    {
        m_pause_requests = Mathf.Max(0, m_pause_requests - 1);
    }

    public void pull_to_foreground()
    {
        // With no foreground panel, or when already under it, nothing changes, so repeat calls are
        // no-ops.
        if (m_panel_foreground == null || m_transform.parent == m_panel_foreground.transform)
        {
            return;
        }

        m_transform.parent = m_panel_foreground.transform;
        NGUITools.SetLayer(gameObject, m_panel_foreground.gameObject.layer);

        // Every cached child widget, inactive ones included, is told its parent changed so it can
        // pick up the new panel.
        foreach (UIWidget widget in m_widgets)
        {
            widget.ParentHasChanged();
        }
    }

    public void restore_parent()
    {
        // The target parent is the one cached in Awake.
        if (m_transform.parent == m_parent)
        {
            return;
        }

        m_transform.parent = m_parent;
        NGUITools.SetLayer(gameObject, m_parent.gameObject.layer);

        foreach (UIWidget widget in m_widgets)
        {
            widget.ParentHasChanged();
        }
    }

    public void refresh()
    {
        update_display(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(m_resource_type), true);
    }

    protected virtual void set_widgets()
    {
        // While counting, the label shows the animated DisplayValue and the tween runs only while
        // FlyoffManager reports an active flyoff for this resource.
        if (m_display_updating)
        {
            m_label.text = DisplayValue.ToString("N0");

            if (m_impact_tween != null)
            {
                m_impact_tween.enabled = MonoBehaviourSingleton<FlyoffManager>.Instance.is_any_active(m_resource_type);
            }

            // Show impact only when values increase and we haven't started showing particles yet.
            if (m_remaining_particle_time == m_min_particle_time && m_display_value_target > DisplayValue && m_impact_particles.Length > 0 && !m_impact_particles[0].gameObject.activeSelf)
            {
                NGUITools.SetActive(m_impact_particles, true);
            }

            // The timers begin falling after the first counting frame, so the equality check above
            // lets particles start on that frame only.
            m_remaining_particle_time -= Time.deltaTime;
            m_remaining_impact_time -= Time.deltaTime;
        }
        else
        {
            // Outside a count the label reads the manager's real amount, and the max marker
            // follows is_amount_maxed.
            m_label.text = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(m_resource_type).ToString("N0");

            NGUITools.SetActive(m_display_max, MonoBehaviourSingleton<PlayerResourceManager>.Instance.is_amount_maxed(m_resource_type));
        }
    }

    private void update_display(int new_value, bool immediate)
    {
        // An immediate update snaps and redraws in the same call; otherwise a counting coroutine
        // is started.
        if (immediate)
        {
            DisplayValue = new_value;
            set_widgets();
            return;
        }

        StartCoroutine(change_display_coroutine(new_value));
    }

    /// <summary>
    /// A later call only moves m_display_value_target, and the loop already running heads toward
    /// it.
    /// </summary>
    private IEnumerator change_display_coroutine(int new_value)
    {
        // Set new target.
        m_display_value_target = new_value;

        // Another coroutine has already been initiated.
        if (m_display_updating)
        {
            yield break;
        }

        // Both timers restart from their minimums, which set_widgets compares against to fire
        // particles once.
        m_display_updating = true;
        m_remaining_impact_time = m_min_impact_time;
        m_remaining_particle_time = m_min_particle_time;

        // Count to it.
        while (m_display_updating)
        {
            // Wait for appropriate time.
            yield return new WaitForFixedUpdate();

            // Don't increment while paused.
            if (Paused)
            {
                continue;
            }

            // Close enough. Snap to target.
            if (DisplayValue == m_display_value_target)
            {
                // Assigning through the setter folds the counter into the base and clears
                // m_display_updating, which ends the while loop.
                DisplayValue = m_display_value_target;
            }
            else // Calculate new display value.
            {
                int delta = m_display_value_target - DisplayValue;
                // Each step moves a share m_frame_delta of the remaining gap, capped at the whole
                // gap. With m_frame_delta 0.1, shown 100 and target 200, a gap of 100 adds 10
                // (shows 110), then a gap of 90 adds 9 (shows 119), so counting slows near the
                // target.
                m_display_value_counter += Mathf.Sign(delta) * Mathf.Min(m_frame_delta * Mathf.Abs(delta), Mathf.Abs(delta));

                // Limit display_value_counter to avoid floating point errors.
                if (m_display_value_counter > FLOAT_CLAMP)
                {
                    // Self-assignment moves the rounded counter into the base and zeroes it; the
                    // setter clears the flag, so it is set back to keep counting.
                    DisplayValue = DisplayValue;
                    m_display_updating = true;
                }
            }

            set_widgets();
        }

        // Finish out particles and impact animation.
        do
        {
            // Turn off particles once out of time.
            m_remaining_particle_time -= Time.deltaTime;
            if (m_remaining_particle_time <= 0)
            {
                NGUITools.SetActive(m_impact_particles, false);
            }

            // Reset impact tween once out of time.
            m_remaining_impact_time -= Time.deltaTime;
            if (m_remaining_impact_time <= 0 && m_impact_tween != null && m_impact_tween.enabled)
            {
                m_impact_tween.ResetToBeginning();
                m_impact_tween.enabled = false;
            }

            // This wind-down runs at least once and keeps going until both timers run out, even
            // after the number has settled.
            yield return new WaitForFixedUpdate();
        }
        while (m_remaining_particle_time > 0 || m_remaining_impact_time > 0);
    }

    private void on_player_resource_changed_listener(int amount, int delta, PlayerResourceSource source)
    {
        // Events are skipped while inactive in the hierarchy; OnEnable snaps to the current amount
        // when the widget becomes active again.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        update_display(amount, false);

        // Player resource gained via tutorial.
        if (source >= PlayerResourceSource.TutorialAdPreLevel && source <= PlayerResourceSource.TutorialRewardPowerUpPreLaunch)
        {
            // The tutorial check is a range over the enum, covering every source declared between
            // those two members; these sources still animate but skip the flyoff and pause.
            return;
        }

        // Resolved cloud save.
        if (source == PlayerResourceSource.CloudSaveResolution)
        {
            return;
        }

        if (delta < 0)
        {
            // A loss shows a downward text flyoff that starts and ends at the text origin, and
            // switches off any running particles.
            Choreography.Options options = new Choreography.Options();
            options.ChoreographyOrigin = m_flyoff_text_origin;
            options.Text = StringDefinitions.build_string(m_resource_type, delta);
            options.BezierOptions.End = m_flyoff_text_origin;

            MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff<FlyoffTextDown>(options);
            NGUITools.SetActive(m_impact_particles, false);
        }

        if (!Paused)
        {
            // Reward and ad-video gains add a pause request, so the count holds until unpause is
            // called.
            if (source == PlayerResourceSource.Reward || source == PlayerResourceSource.AdVideo)
            {
                pause();
            }
        }
    }

    private void on_load_game_state_finished_listener(bool success)
    {
        refresh();
    }

    private void on_cloud_load_complete_listener(bool has_index_changed)
    {
        refresh();
    }

    protected virtual void OnEnable()
    {
        NGUITools.SetActive(m_impact_particles, false);

        if (m_impact_tween != null)
        {
            m_impact_tween.ResetToBeginning();
            m_impact_tween.enabled = false;
        }

        // This snaps straight to the current amount, so changes missed while inactive are not
        // animated.
        update_display(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(m_resource_type), true);
    }

    protected virtual void Awake()
    {
        m_transform = transform;
        m_parent = m_transform.parent;
        // Passing true includes inactive children, so widgets that are hidden now still get
        // reparenting notices.
        m_widgets = base.GetComponentsInChildren<UIWidget>(true);

        // Only these four resource types subscribe to change events; any other type updates only
        // through refresh and OnEnable.
        switch (m_resource_type)
        {
            case PlayerResourceType.CurrencyPremium:
                PlayerResource.on_currency_premium_changed_event += on_player_resource_changed_listener;
                break;
            case PlayerResourceType.LevelBalls:
                PlayerResource.on_level_balls_changed_event += on_player_resource_changed_listener;
                break;
            case PlayerResourceType.LevelScore:
                PlayerResource.on_level_score_changed_event += on_player_resource_changed_listener;
                break;
            case PlayerResourceType.Lives:
                PlayerResource.on_lives_changed_event += on_player_resource_changed_listener;
                break;
        }

        // Both load events snap the display through refresh rather than animating.
        SaveSystem.on_load_game_state_finished_event += on_load_game_state_finished_listener;
        BoACloudSaveManager.on_load_complete_event += on_cloud_load_complete_listener;
    }
}
