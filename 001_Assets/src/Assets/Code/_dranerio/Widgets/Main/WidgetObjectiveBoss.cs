/*
 * Shows the combined health of the level's bosses as a row of pips, with one pip per point of
 * vitality. init runs once the level is known: it hides the widget outside DestroyBoss levels,
 * sizes the pip list and the background to the summed vitality, then calls refresh. refresh
 * re-reads the totals and shows one pip for each remaining point. It colors the shown pips by the
 * remaining fraction and plays the heal effect when health went up. Boss damage and
 * murder-complete events, subscribed in Awake, drive the later refresh calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidgetObjectiveBoss : MonoBehaviour
{
    [SerializeField]
    private GameObject m_node_heal;

    [SerializeField]
    private UIGrid m_grid;

    [SerializeField]
    private UISprite m_pip_background;

    [SerializeField]
    private UISprite m_pip_left;

    [SerializeField]
    private UISprite m_pip_center;

    [SerializeField]
    private UISprite m_pip_right;

    [SerializeField]
    private float m_percent_low;

    [SerializeField]
    private float m_percent_mid;

    [SerializeField]
    private int m_pip_width_center;

    [SerializeField]
    private int m_pip_width_end;

    [SerializeField]
    private Color m_color_low = Color.white;

    [SerializeField]
    private Color m_color_mid = Color.white;

    [SerializeField]
    private Color m_color_high = Color.white;

    /// <summary>
    /// Particle systems under the heal node, gathered and stopped in Awake and replayed on each
    /// health increase.
    /// </summary>
    private ParticleSystem[] m_particle_systems_heal;

    /// <summary>
    /// Pip sprites in display order. Awake seeds it with the left, center and right template pips,
    /// and init grows or shrinks it to the vitality count.
    /// </summary>
    private List<UISprite> m_pips;

    /// <summary>
    /// Health from the last fetch, compared against the next fetch to detect healing.
    /// </summary>
    private int m_current_hp;

    private int m_vitality;

    public void refresh()
    {
        int new_hp;
        // Vitality is stored directly, while the new health stays local so it can still be
        // compared against the previous value.
        fetch_boss_hp(out new_hp, out m_vitality);

        // No health. No bars.
        if (m_vitality == 0)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        if (new_hp > m_current_hp)
        {
            // The heal effect sits on the highest filled pip, so health rising to 4 places it on
            // index 3.
            m_node_heal.transform.position = m_pips[new_hp - 1].transform.position;
            UIHelper.play_particles(m_particle_systems_heal);
        }

        m_current_hp = new_hp;

        // Use completion percent to set color of HP pips.
        float percent_complete = ((float)m_current_hp / (float)m_vitality);
        Color color = m_color_high;
        if (percent_complete <= m_percent_low)
        {
            color = m_color_low;
        }
        else if (percent_complete <= m_percent_mid)
        {
            color = m_color_mid;
        }

        for (int i = 0; i < m_pips.Count; ++i)
        {
            // Hide pips that haven't gotten HP yet.
            if (i > m_current_hp - 1)
            {
                NGUITools.SetActive(m_pips[i], false);
                continue;
            }

            NGUITools.SetActive(m_pips[i], true);
            // Index 1 skips the pip's own sprite, which GetComponentsInChildren also returns, and
            // tints the next sprite found under it.
            m_pips[i].GetComponentsInChildren<UISprite>()[1].color = color;
        }
    }

    public void init()
    {
        // Not in boss level, don't show HP bar.
        if (MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null ||
            MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.LevelType != LevelType.DestroyBoss)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        NGUITools.SetActive(this, true);

        // Fetch boss hp as default.
        fetch_boss_hp(out m_current_hp, out m_vitality);

        // No health. No bars.
        if (m_vitality == 0)
        {
            NGUITools.SetActive(this, false);
            return;
        }

        // Add/Remove pips as necesssary.
        int count = m_vitality;
        // Positive when the list holds more pips than needed; the loop below unparents and
        // destroys that many.
        int remove = m_pips.Count - count;

        GameHelper.pop(m_pips);
        for (; remove > 0; --remove)
        {
            UISprite sprite = GameHelper.pop(m_pips);
            sprite.transform.parent = null;
            GameHelper.destroy_object(sprite);
        }

        // Both end pips use the end width and the rest use the center width. For example, 5 pips
        // with end 20 and center 10 give 20*2 + 3*10 = 70.
        m_pip_background.width = m_pip_width_end * 2 + (count - 2) * m_pip_width_center;
        m_grid.cellWidth = m_pip_width_center;
        for (int i = 0; i < count; ++i)
        {
            if (i >= m_pips.Count)
            {
                // Missing entries are clones of the center template, except the last index, which
                // reuses the right template so the row ends with it.
                m_pips.Add(i < count - 1 ? GameHelper.clone<UISprite>(m_pip_center) : m_pip_right);
            }
            NGUITools.SetActive(m_pips[i], true);
            // Zero-padded names such as "02" and "10" keep alphabetical order equal to index
            // order.
            m_pips[i].name = i.ToString("00");
            m_pips[i].GetComponentsInChildren<UISprite>()[1].color = m_color_high;

            if (i == 0 || i == count - 1)
            {
                m_pips[i].width = m_pip_width_end;
            }
            else
            {
                m_pips[i].width = m_pip_width_center;
            }
        }


        m_grid.Reposition();

        // Refresh display.
        refresh();
    }

    /// <summary>
    /// Sums current health and vitality over all bosses. Only the first BossSlimeDoppelganger adds
    /// its values, so several doppelgangers count once. For example, two doppelgangers at 5 of 10
    /// plus another boss at 20 of 30 give 25 of 40.
    /// </summary>
    private void fetch_boss_hp(out int current_hp, out int vitality)
    {
        current_hp = 0;
        vitality = 0;

        bool doppleganger_found = false;
        List<WorldObjectBase> bosses = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_bosses();
        foreach (WorldObjectBase boss in bosses)
        {
            if (boss.WorldObjectType == WorldObjectType.BossSlimeDoppelganger)
            {
                if (doppleganger_found)
                {
                    continue;
                }
                current_hp += boss.CurrentHP;
                vitality += (int)boss.Vitality;
                doppleganger_found = true;
            }
            else
            {
                current_hp += boss.CurrentHP;
                vitality += (int)boss.Vitality;
            }
        }

    }

    /// <summary>
    /// Both the damage and murder-complete listeners land here; only a victim that is a
    /// WorldObjectBase flagged as a boss triggers a refresh.
    /// </summary>
    private void parse_damage_event_data(DamageEventData damage_event_data)
    {
        WorldObjectBase victim = damage_event_data.Victim as WorldObjectBase;
        if (victim == null || !victim.IsBoss)
        {
            return;
        }

        // Update HP.
        refresh();
    }

    private void on_world_object_damage_listener(DamageEventData damage_event_data)
    {
        parse_damage_event_data(damage_event_data);
    }

    private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
    {
        parse_damage_event_data(damage_event_data);
    }

    private void Awake()
    {
        m_pips = new List<UISprite>(30)
        {
            m_pip_left,
            m_pip_center,
            m_pip_right,
        };

        m_particle_systems_heal = m_node_heal.GetComponentsInChildren<ParticleSystem>();
        UIHelper.stop_particles(m_particle_systems_heal, true);

        // Static events, subscribed once per instance when it wakes.
        WorldObjectBase.on_world_object_damage_event += on_world_object_damage_listener;
        WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
    }
}
