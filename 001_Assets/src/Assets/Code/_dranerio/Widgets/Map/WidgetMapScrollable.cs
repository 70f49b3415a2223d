/*
 * One scroll-list entry for a kingdom map: it binds a kingdom definition, borrows a cached map or
 * creates one, and walks the hero along the map's Bezier path to the current level's pip. populate
 * resets state and calls refresh. refresh starts a coroutine that waits for ScreenMap loading to
 * end, then plays either a pending kingdom celebration or the hero animation. When the hero's path
 * finishes after a move, another coroutine waits for popups and tutorials to close and then clicks
 * the current pip. A static pending celebration is shared by all instances and set by kingdom
 * progression events.
 */
using System.Collections;
using UnityEngine;


public class WidgetMapScrollable : WidgetScrollable
{
    public WidgetMapHero Hero { get; set; }

    public override ISortable Data
    {
        get
        {
            return m_kindom_definition;
        }
    }

    public KingdomType KingdomType
    {
        get
        {
            return m_kindom_definition != null ? m_kindom_definition.KingdomType : KingdomType.Invalid;
        }
    }

    public bool IsMapLoaded
    {
        get
        {
            return m_widget_map != null;
        }
    }

    /// <summary>
    /// Shared across instances; only the entry whose kingdom equals it plays the celebration, then
    /// clears it.
    /// </summary>
    private static KingdomDefinition s_pending_celebration = null;

    private KingdomDefinition m_kindom_definition;

    private WidgetMap m_widget_map;

    private Transform m_transform;

    /// <summary>
    /// Path parameters for the hero's walk. A value of -1 in the previous value means it has not
    /// yet been seeded from the current pip.
    /// </summary>
    private float m_hero_progress_previous;

    private float m_hero_progress_current;

    public override void populate(object data)
    {
        m_kindom_definition = data as KingdomDefinition;
        if (m_kindom_definition == null)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        if (m_transform == null)
        {
            m_transform = transform;
        }

        // The map from the previous binding goes back to the pool before a map is found for the
        // new kingdom.
        if (m_widget_map != null)
        {
            NGUITools.SetActive(m_widget_map, false);
            MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(m_widget_map);
        }

        m_widget_map = null;
        m_hero_progress_previous = -1;

        // The hero is hidden only if it currently sits under this entry.
        if (Hero != null && Hero.transform.parent == m_transform)
        {
            Hero.gameObject.SetActive(false);
        }

        // While the screen is loading, refresh is skipped here.
        if (!ScreenMap.IsLoading)
        {
            refresh();
        }
    }

    public override void refresh()
    {
        // Cancels an earlier refresh or hero coroutine on this entry before starting a new one.
        StopAllCoroutines();

        if (m_widget_map == null)
        {
            load_map();
        }

        // Seeding both values with the same pip position means the first animation has no distance
        // to travel.
        if (m_hero_progress_previous == -1)
        {
            m_hero_progress_previous = m_hero_progress_current = get_bezier_value();
        }

        StartCoroutine(refresh_widget_map_coroutine());

        PopupLivesMaxIAP.check_status();
        PopupPowerUpUnlocked.check_status();
        PopupRateUs.check_status();
    }

    public WidgetMapPip get_pip(int absolute_index)
    {
        if (m_widget_map == null)
        {
            return null;
        }

        return m_widget_map.get_pip(absolute_index);
    }

    private float get_bezier_value()
    {
        // Returns -1 when no pip exists for the current progression index, which callers treat as
        // no level to walk to.
        WidgetMapPip pip = m_widget_map.get_pip(MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex);
        if (pip == null)
        {
            return -1;
        }

        return pip.BezierValue;
    }

    private void load_map()
    {
        WidgetMap[] m_instances = GameHelper.get_sorted_components_in_direct_children<WidgetMap>(UIManager.CacheRoot);

        // The loop does not break, so if several cached maps match, the last one in sorted order
        // is used.
        for (int i = 0; i < m_instances.Length; ++i)
        {
            if (m_instances[i].KingdomType == m_kindom_definition.KingdomType)
            {
                m_widget_map = m_instances[i];
                // Reparents the cached map under this entry and resets its local transform.
                m_widget_map.transform.parent = m_transform;
                GameHelper.reset_locals(m_widget_map.transform);
            }
        }
        if (m_widget_map == null)
        {
            m_widget_map = MonoBehaviourSingleton<ResourceManager>.Instance.create<WidgetMap>(m_kindom_definition.ResourceMap, m_transform);
        }

        if (m_widget_map != null)
        {
            m_widget_map.populate(m_kindom_definition);
        }
    }

    private IEnumerator refresh_widget_map_coroutine()
    {
        m_widget_map.refresh();

        while (ScreenMap.IsLoading || m_widget_map == null)
        {
            yield return new WaitForFixedUpdate();
        }

        // A pending celebration for this kingdom replaces the hero walk. The wait lasts the longer
        // of the map and hero celebration durations.
        if (s_pending_celebration == m_kindom_definition)
        {
            // Celebrate a kingdom completion.
            float delay = Mathf.Max(m_widget_map.show_celebration(), Hero.celebrate());
            yield return new WaitForSeconds(delay);
            s_pending_celebration = null;
            yield break;
        }

        // Normal hero travel.
        yield return StartCoroutine(animate_hero_coroutine());
    }

    private IEnumerator animate_hero_coroutine()
    {
        // No hero object, no animation.
        if (Hero == null)
        {
            yield break;
        }

        // Hero in animation already.
        while (Hero.IsCelebrating || s_pending_celebration != null)
        {
            // Waits while any celebration is pending, not only this kingdom's.
            yield return new WaitForFixedUpdate();
        }

        float bezier_value = get_bezier_value();

        // No level. We're complete. No animation.
        if (bezier_value < 0)
        {
            yield break;
        }

        // Min keeps the walk moving forward or standing still. From 0.4 to a new value of 0.6 the
        // hero walks that span, but a new value of 0.3 sets both to 0.3, so nothing moves.
        m_hero_progress_previous = Mathf.Min(bezier_value, m_hero_progress_current);
        m_hero_progress_current = bezier_value;

        m_widget_map.BezierPath.Target = Hero.transform;
        Hero.transform.parent = m_transform;
        Hero.gameObject.SetActive(true);

        var options = new BezierPath.Options()
        {
            T_Start = m_hero_progress_previous,
            T_End = m_hero_progress_current,
            FaceNextPoint = true,
        };
        options.OnFinishedEvent += Hero.on_path_finished_listener;
        options.OnFinishedEvent += on_hero_path_finished_listener;

        // The start callback is attached only when there is distance to cover.
        if (m_hero_progress_previous != m_hero_progress_current)
        {
            options.OnPlayEvent += Hero.on_path_start;
        }

        m_widget_map.BezierPath.play(options);
    }

    private IEnumerator click_next_pip_coroutine()
    {
        yield return new WaitForFixedUpdate();

        // A check passes only when no popup or tutorial is active, and any active one resets the
        // count. The click therefore needs a half-second wait that ends with neither showing.
        int clean_checks = 0;
        while (clean_checks < 1)
        {
            yield return new WaitForSeconds(0.5f);
            clean_checks = MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() ||
                    MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active() ?
                    0 : clean_checks + 1;
        }

        WidgetMapPip pip = get_pip(MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex);
        if (pip == null)
        {
            yield break;
        }

        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.WidgetMapPip);
        pip.on_click();
    }

    /// <summary>
    /// Shows pending popups and stops this entry's coroutines before scheduling the pip click,
    /// which happens only when the hero actually moved.
    /// </summary>
    private void on_hero_path_finished_listener()
    {
        MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();

        StopAllCoroutines();

        if (m_hero_progress_previous != m_hero_progress_current)
        {
            StartCoroutine(click_next_pip_coroutine());
        }
    }

    private void on_cloud_save_load_complete_listener(bool has_index_changed)
    {
        if (has_index_changed)
        {
            // Resetting the sentinel makes the next refresh reseed both values from the new pip
            // instead of walking there.
            m_hero_progress_previous = -1;
        }
    }

    /// <summary>
    /// Clears the pending celebration when either kingdom is missing or when progression moves to a
    /// lower sort weight; otherwise it queues the previous kingdom for celebration.
    /// </summary>
    private void on_kingdom_progression_listner(KingdomDefinition current, KingdomDefinition previous)
    {
        if (current == null || previous == null)
        {
            s_pending_celebration = null;
            return;
        }

        if (previous.SortWeight > current.SortWeight)
        {
            s_pending_celebration = null;
            return;
        }

        s_pending_celebration = previous;
        // When this entry shows the current kingdom and its maximum level index is below the
        // previous kingdom's, both progress values go to 1, the end of the path.
        if (current.LevelIndexMax < previous.LevelIndexMax && current == m_kindom_definition)
        {
            m_hero_progress_current = m_hero_progress_previous = 1f;
        }
    }

    private void Awake()
    {
        // Static events, subscribed once per instance when it wakes.
        BoACloudSaveManager.on_load_complete_event += on_cloud_save_load_complete_listener;
        KingdomManager.on_kingdom_progression_event += on_kingdom_progression_listner;
    }
}
