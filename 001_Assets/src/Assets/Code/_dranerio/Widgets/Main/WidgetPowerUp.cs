/*
 * Displays one power-up slot: its attached icon, the owned amount, and badges for the queued or
 * active, new, and locked states. populate binds the power-up and refreshes. Toggle and add clicks
 * go through PowerUpManager or the purchase popups. Resource and power-up events for the same
 * power-up trigger a refresh again. The new badge is hidden once a saved per-resource flag is set
 * or any of that resource has been spent.
 */
using UnityEngine;

public class WidgetPowerUp : MonoBehaviour
{
    /// <summary>
    /// Formatted with the resource type's name, so each power-up keeps its own saved flag.
    /// </summary>
    private const string SUPPRESS_NEW_SAVE_KEY = "WidgetPowerUp::SuppressNew{0}";

    [SerializeField]
    private Transform m_widget_attach;

    [SerializeField]
    private GameObject m_display_check_mark;

    [SerializeField]
    private GameObject m_display_amount;

    [SerializeField]
    private GameObject m_display_new;

    [SerializeField]
    private GameObject m_display_unavailable;

    [SerializeField]
    private UILabel m_label_amout;

    [SerializeField]
    private UIButton m_button_add;

    public PowerUpBase PowerUp { get; private set; }

    public Transform TransformIcon
    {
        get
        {
            return m_widget_attach;
        }
    }

    public bool IsNewSuppressed
    {
        get
        {
            // Either condition hides the badge. The setter writes only the saved flag, so setting
            // it false has no effect once any has been spent.
            return SaveSystem.get_bool(string.Format(SUPPRESS_NEW_SAVE_KEY, PowerUp.PlayerResourceType.ToString()), false) ||
                    Statistics.get_num_spent(PowerUp.PlayerResourceType) > 0;
        }
        set
        {
            SaveSystem.set_bool(string.Format(SUPPRESS_NEW_SAVE_KEY, PowerUp.PlayerResourceType.ToString()), value);
        }
    }

    public void populate(PowerUpBase power_up)
    {
        PowerUp = power_up;

        UIHelper.attach_widget(PowerUp, m_widget_attach);

        refresh();
    }

    public void on_toggle_click()
    {
        // Can't toggle off if active. Duh.
        if (PowerUp.IsActive)
        {
            return;
        }

        // We don't have enough.
        if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PowerUp.PlayerResourceType, 1))
        {
            // An unlocked power-up with none owned just returns here. For a locked one,
            // RequiredProgressionIndex 4 shows "Unlocks at Level 5".
            if (!PowerUp.IsUnlocked)
            {
                // Show when unlocked.
                MonoBehaviourSingleton<PopupManager>.Instance.get<PopupGenericMessage>().show("Error", string.Format("Unlocks at Level {0}", PowerUp.RequiredProgressionIndex + 1));
            }
            return;
        }

        MonoBehaviourSingleton<PowerUpManager>.Instance.toggle_power_up(PowerUp);
        // A successful toggle marks the power-up as seen, which hides its new badge.
        IsNewSuppressed = true;

        refresh();
    }

    public void on_add_click()
    {
        // Activation types other than PreLevel and PreLaunch open nothing.
        if (PowerUp.PowerUpActivationType == PowerUpActivationType.PreLevel)
        {
            MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPowerUpPreLevel>().show(PowerUp);
        }
        else if (PowerUp.PowerUpActivationType == PowerUpActivationType.PreLaunch)
        {
            MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPowerUpPreLaunch>().show(PowerUp);
        }
    }

    private void refresh()
    {
        // Events can arrive before populate sets PowerUp.
        if (PowerUp == null)
        {
            return;
        }

        int amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PowerUp.PlayerResourceType);

        // Unlocked, can't afford
        m_label_amout.text = amount.ToString("N0");
        // For example, an unlocked power-up with 0 owned that is not active shows the add button.
        // The amount display needs stock and must be neither queued nor active.
        NGUITools.SetActive(m_button_add, PowerUp.IsUnlocked && amount == 0 && !PowerUp.IsActive);

        // Unlocked, can afford
        NGUITools.SetActive(m_display_amount, !MonoBehaviourSingleton<PowerUpManager>.Instance.is_queued(PowerUp) && !PowerUp.IsActive && amount > 0);

        // Queued for next level
        NGUITools.SetActive(m_display_check_mark, MonoBehaviourSingleton<PowerUpManager>.Instance.is_queued(PowerUp) || PowerUp.IsActive);

        // New
        NGUITools.SetActive(m_display_new, !IsNewSuppressed);

        // Locked, none owned
        NGUITools.SetActive(m_display_unavailable, !PowerUp.IsUnlocked && amount == 0);

        // Hide button while unavailable.
        NGUITools.SetActive(m_widget_attach, !m_display_unavailable.activeSelf);
    }

    private void on_player_resource_power_up_changed_listener(PlayerResourceType player_resource_type, int amount, int delta, PlayerResourceSource source)
    {
        if (PowerUp != null && player_resource_type == PowerUp.PlayerResourceType)
        {
            refresh();
        }
    }

    private void on_power_up_activation_complete_listener(PowerUpBase power_up)
    {
        if (power_up == PowerUp)
        {
            refresh();
        }
    }

    private void on_power_up_deactivated_listener(PowerUpBase power_up)
    {
        if (power_up == PowerUp)
        {
            refresh();
        }
    }

    private void on_power_up_toggled_listener(PowerUpBase power_up, bool active)
    {
        if (power_up == PowerUp)
        {
            refresh();
        }
    }

    /// <summary>
    /// Subscribed in Awake, so events can reach the widget before populate. Each handler compares
    /// against PowerUp and ignores other power-ups.
    /// </summary>
    private void Awake()
    {
        PlayerResource.on_power_up_changed_event += on_player_resource_power_up_changed_listener;
        PowerUpBase.on_power_up_activation_complete_event += on_power_up_activation_complete_listener;
        PowerUpBase.on_power_up_deactivated_event += on_power_up_deactivated_listener;
        PowerUpManager.on_power_up_toggled_event += on_power_up_toggled_listener;
    }
}
