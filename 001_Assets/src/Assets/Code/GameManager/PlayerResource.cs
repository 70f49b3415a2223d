/*
 * Keeps one player resource's integer amount in an EncodedInt and persists it through SaveSystem
 * under "Resources::" plus the inspector save id. on_setup may overwrite the start or max value
 * from ABVariables, so it has to run before load, which falls back to m_amount_start when nothing
 * is saved. change_amount is the only path that clamps the amount and raises events; patch_amount
 * writes it raw. Every event is static, so one subscriber hears changes from all resource
 * instances, told apart by the resource type argument or by which typed event fired.
 */
using System;
using UnityEngine;
using System.Diagnostics;

public class PlayerResource : MonoBehaviour
{
    #region Fields
    [SerializeField]
    protected int                   m_amount_start;
    [SerializeField]
    protected int                   m_amount_max;
    [SerializeField]
    protected PlayerResourceType    m_player_resource_type = PlayerResourceType.Invalid;
    [SerializeField]
    private String                  m_save_key_id;
    #endregion

    #region Properties

    public int Amount
    {
        get { return m_amount.Value; }
        private set { m_amount.Value = value; }
    }
    private EncodedInt                 m_amount = new EncodedInt();

    public int AmountMax
    {
        get { return m_amount_max; }
        set { m_amount_max = value; }
    }

    public PlayerResourceType PlayerResourceType
    {
        get { return m_player_resource_type; }
    }

    /// <summary>
    /// With a positive max, true once the amount reaches it; with no max, true only when the amount
    /// has saturated at Int32.MaxValue.
    /// </summary>
    public bool IsMaxed
    {
        get
        {
            if (m_amount_max > 0)
                return Amount >= m_amount_max;
            else
                return Amount == Int32.MaxValue;
        }
    }

    private String AmountSaveKey
    {
        get { return "Resources::" + m_save_key_id; }
    }

    #endregion

    /// <summary>
    /// Lives take their cap from ABVariables; premium currency takes its starting balance from
    /// ABVariables, which load then uses when no saved value exists.
    /// </summary>
    public virtual void on_setup()
    {
        if (m_player_resource_type == PlayerResourceType.Lives)
        {
            m_amount_max = ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value;
        }
        else if (m_player_resource_type == PlayerResourceType.CurrencyPremium)
        {
            m_amount_start = ABVariables.PLAYER_RESOURCE_GEMS_STARTING_BALANCE.Value;
        }
    }

    /// <summary>
    /// Typed change events carry (new amount, requested delta, source); the requested delta may
    /// differ from the real change after clamping.
    /// </summary>
    public static event Action<int, int, PlayerResourceSource> on_currency_premium_changed_event;
    public static event Action<int, int, PlayerResourceSource> on_level_balls_changed_event;
    public static event Action<int, int, PlayerResourceSource> on_level_score_changed_event;
    public static event Action<int, int, PlayerResourceSource> on_lives_changed_event;
    public static event Action<PlayerResourceType, int, int, PlayerResourceSource> on_power_up_changed_event;
    public static event Action<PlayerResourceType, int, int, PlayerResourceSource> on_resource_changed_event;
    public static event Action<PlayerResourceType, int, int, PlayerResourceSource> on_resource_overflow_event;

    #region Functions

    /// <summary>
    /// The doubled lives cap for the max-lives purchase is applied here on every load, after
    /// on_setup has set the base cap.
    /// </summary>
    public virtual void load()
    {

        if (this.m_player_resource_type == PlayerResourceType.Lives && MonoBehaviourSingleton<ProductManager>.Instance.HasPurchasedMaxLivesIAP)
        {
            m_amount_max = ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value * 2;
        }
        // The value read from SaveSystem, with m_amount_start as its default, is handed to the
        // encoded value together with the key.
        m_amount.load(AmountSaveKey, SaveSystem.get_int(AmountSaveKey, m_amount_start));
    }

    public virtual void save()
    {
        m_amount.save(AmountSaveKey);
    }

    /// <summary>
    /// With these attributes, calls to this method are removed from builds that define neither
    /// UNITY_EDITOR nor DEBUG.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_reset()
    {
        // The delta is whatever moves the amount back to the start value, e.g. amount 12 and start
        // 5 give -7; it goes through change_amount so listeners see the reset.
        change_amount(m_amount_start - Amount, PlayerResourceSource.DebugMenu);
    }

    /// <summary>
    /// Sets the amount directly, with no clamping and no events.
    /// </summary>
    public void patch_amount(int quantity)
    {
        Amount = quantity;
    }

    public bool has_amount(int quantity)
    {
        return Amount >= quantity;
    }

    public virtual void change_amount(int delta, PlayerResourceSource source)
    {
        // A zero delta changes nothing and raises no events.
        if (0 == delta) return;

        bool overflow = false;
        int new_amount = Amount;
        
        try
        {
            // add it in a try catch so we don't exceed int's max
            new_amount = Mathf.Max(0, checked(new_amount + delta));
            if (m_amount_max > 0)
                new_amount = Mathf.Min(new_amount, m_amount_max);
        }
        catch (OverflowException)
        {
            // guess we'll have a lot of money
            new_amount = Int32.MaxValue;
        }

        Amount = new_amount;

        send_events(new_amount, delta, overflow, source);
    }

    /// <summary>
    /// The typed event for the resource's category is raised first, then the general change event;
    /// when the overflow flag is set, only the overflow event is raised.
    /// </summary>
    private void send_events(int new_amount, int delta, bool overlow, PlayerResourceSource source)
    {
        if (overlow)
        {
            if (null != on_resource_overflow_event)
            {
                on_resource_overflow_event(m_player_resource_type, new_amount, delta, source);
            }
            return;
        }

        switch (m_player_resource_type)
        {
            case PlayerResourceType.CurrencyPremium:
                {
                    if (null != on_currency_premium_changed_event)
                    {
                        on_currency_premium_changed_event(new_amount, delta, source);
                    }
                }
                break;
            case PlayerResourceType.LevelBalls:
                {
                    if (null != on_level_balls_changed_event)
                    {
                        on_level_balls_changed_event(new_amount, delta, source);
                    }
                }
                break;
            case PlayerResourceType.LevelScore:
                {
                    if (null != on_level_score_changed_event)
                    {
                        on_level_score_changed_event(new_amount, delta, source);
                    }
                }
                break;
            case PlayerResourceType.Lives:
                {
                    if (null != on_lives_changed_event)
                    {
                        on_lives_changed_event(new_amount, delta, source);
                    }
                }
                break;
            // All power-up types share one event that also carries the resource type.
            case PlayerResourceType.PowerUpExplosiveBarrel:
            case PlayerResourceType.PowerUpFireball:
            case PlayerResourceType.PowerUpMultiBall:
            case PlayerResourceType.PowerUpLightningBall:
            case PlayerResourceType.PowerUpMagnetPaddle:
            case PlayerResourceType.PowerUpMeteorStorm:
            case PlayerResourceType.PowerUpMagicMissile:
            case PlayerResourceType.PowerUpLevelBalls:
            case PlayerResourceType.PowerUpSlowField:
                {
                    if (null != on_power_up_changed_event)
                    {
                        on_power_up_changed_event(m_player_resource_type, new_amount, delta, source);
                    }
                }
                break;
            default:
                // need no explicit event
                break;
        }

        if (null != on_resource_changed_event)
        {
            on_resource_changed_event(m_player_resource_type, new_amount, delta, source);
        }
    }
    #endregion
}
