/*
 * Power-up base that spends one unit of its player resource per activation and reports through
 * static events shared by every power-up. activate checks can_activate, removes the resource,
 * raises the start event, then runs the subclass's on_activate; the complete event follows only
 * when that returns true.
 */
using System;
using UnityEngine;

public abstract class PowerUpBase : MonoBehaviour, IComparable<PowerUpBase>
{
    #region Fields

    [SerializeField]
    private int                 m_unlock_gift_amount;
    [SerializeField]
    private PowerUpActivationType m_activation_type         = PowerUpActivationType.Invalid;

    [SerializeField]
    private int                 m_activation_priority;
    [SerializeField]
    private ResourceID          m_widget_id;
    
    #endregion

    #region Events

    public static event Action<PowerUpBase> on_power_up_activation_start_event;
    public static event Action<PowerUpBase> on_power_up_activation_complete_event;
    public static event Action<PowerUpBase> on_power_up_deactivated_event;

    #endregion

    #region Properties

    public abstract PlayerResourceType PlayerResourceType { get; }

    public abstract int RequiredProgressionIndex { get; }
    
    public virtual bool IsActive { get { return false; } }

    public PowerUpActivationType PowerUpActivationType { get { return m_activation_type; } }

    public int UnlockGiftAmount { get { return m_unlock_gift_amount; } }

    /// <summary>
    /// Unlocked once the level manager's progression index reaches the required one, e.g. required
    /// 3 is unlocked at index 3 or higher.
    /// </summary>
    public bool IsUnlocked { get { return RequiredProgressionIndex <= MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex; } }

    public int ActivationPriority { get { return m_activation_priority	; } }

    public ResourceID WidgetID { get { return m_widget_id; } }
    
    #endregion

    #region Functions

    public virtual void deactivate()
    {
        if (null != on_power_up_deactivated_event)
        {
            on_power_up_deactivated_event(this);
        }
    }

    public void activate()
    {
        // check that we can activate
        if (!can_activate())
        {
            return;
        }

        // decrement the powerup ammo
        if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType, 1, PlayerResourceSource.PowerUpActivation))
        {
            return;
        }

        if (null != on_power_up_activation_start_event)
        {
            on_power_up_activation_start_event(this);
        }

        if (on_activate())
        {
            on_activate_complete();
        }
    }

    public int CompareTo(PowerUpBase other)
    {
        // Compares other against this, so sorting puts higher priority first, e.g. 5 before 2;
        // other must not be null.
        return other.ActivationPriority.CompareTo(this.ActivationPriority);
    }

    protected void on_activate_complete()
    {
        if (null != on_power_up_activation_complete_event)
        {
            on_power_up_activation_complete_event(this);
        }
    }

    /// <summary>
    /// Default allows activation; overrides can block it before any resource is spent.
    /// </summary>
    protected virtual bool can_activate()
    {
        return true;
    }

    protected abstract bool on_activate();
    #endregion
}
