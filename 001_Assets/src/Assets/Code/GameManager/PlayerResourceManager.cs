/*
 * Singleton that gathers every PlayerResource child, routes all add, remove and query calls to the
 * child matching a resource type, and regenerates lives on a timer. The regeneration time is kept
 * as an absolute UTC date in SaveSystem, so elapsed time while the game is closed still counts.
 * Awake registers the instance and hooks level events, and setup must run before load or any query
 * because it fills m_resources and the regen rate. Level setup and quit events reset the per-level
 * ball and score resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class PlayerResourceManager : MonoBehaviourSingletonVersioned<PlayerResourceManager>
{
    public const string DATE_LIFE_READY_SAVE_KEY = "PlayerResourceManager::DateLifeAwarded";

    #region Fields

    /// <summary>
    /// Regeneration period for one life, in seconds, read from ABVariables in setup.
    /// </summary>
    private float m_seconds_per_life;

    private List<PlayerResource> m_resources;
    
    #endregion  

    #region Events 

    public static event Action on_player_resources_loaded_event;

    #endregion

    #region Properties

    /// <summary>
    /// UTC time at which the next life becomes due.
    /// </summary>
    public DateTime DateLifeReady
    {
        get { return SaveSystem.get_date(DATE_LIFE_READY_SAVE_KEY); }
        private set { SaveSystem.set_date(DATE_LIFE_READY_SAVE_KEY, value); }
    }

    public float SecondsUntilLifeReady
    {
        get { return (float)(DateLifeReady - DateTime.UtcNow).TotalSeconds; }
    }

    /// <summary>
    /// Uses the base lives cap from ABVariables, not a doubled cap. E.g. cap 5, 2 lives, 100 s to
    /// the next life and 1800 s per life: 100 + 2 * 1800 = 3700.
    /// </summary>
    public float SecondsUntilLivesFull
    {
        get
        {
            int lives_difference = ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value - get_amount(PlayerResourceType.Lives);
            if (lives_difference <= 0)
                return 0;

            return SecondsUntilLifeReady + ((lives_difference - 1) * m_seconds_per_life);
        }
    }

    public override int SystemVersion
    {
        get { return 1; }
    }

    protected override string SystemSaveKey
    {
        get { return "PlayerResourceManager"; }
    }

    #endregion

    #region Functions

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_ready_life_early(float seconds)
    {
        DateLifeReady = DateTime.UtcNow.AddSeconds(seconds);
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_reset_all()
    {
        // Restarts the life timer at a full period, then resets every resource to its start
        // amount.
        DateLifeReady = DateTime.UtcNow.AddSeconds(m_seconds_per_life);
        m_resources.ForEach(x =>
        {
            x.debug_reset();
        });
    }

    public void add_amount(List<PlayerResourceChangeData> list, PlayerResourceSource source)
    {
        list.ForEach(x => { add_amount(x, source); });
    }

    public void add_amount(PlayerResourceChangeData data, PlayerResourceSource source)
    {
        if (data == null)
            return;

        add_amount(data.PlayerResourceType, data.ChangeAmount, source);
    }

    /// <summary>
    /// Negative deltas and the Invalid type are ignored; the resource then clamps the result to its
    /// max.
    /// </summary>
    public void add_amount(PlayerResourceType resource_type, int delta, PlayerResourceSource source)
    {
        if (PlayerResourceType.Invalid == resource_type) return;
        if (delta < 0) return;

        get_resource(resource_type).change_amount(delta, source);
    }

    /// <summary>
    /// Succeeds only when the whole amount is available; nothing is removed on failure.
    /// </summary>
    public bool remove_amount(PlayerResourceType resource_type, int delta, PlayerResourceSource source)
    {
        if (PlayerResourceType.Invalid == resource_type) return false;
        if (delta < 0) return false;

        PlayerResource player_resource = get_resource(resource_type);
        if (player_resource.has_amount(delta))
        {
            player_resource.change_amount(-(delta), source);
            return true;
        }

        return false;
    }

    /// <summary>
    /// When the amount is already 0, the removal becomes a zero delta, which raises no events.
    /// </summary>
    public bool remove_all(PlayerResourceType resource_type, PlayerResourceSource source)
    {
        return remove_amount(resource_type, get_resource(resource_type).Amount, source);
    }

    public bool remove_amount(PlayerResourceChangeData data, PlayerResourceSource source)
    {
        return remove_amount(data.PlayerResourceType, data.ChangeAmount, source);
    }

    /// <summary>
    /// The result is reported as two changes, removal of the old amount then addition of the new
    /// one, and the new amount is still clamped to the max.
    /// </summary>
    public void set_amount(PlayerResourceType resource_type, int amount, PlayerResourceSource source)
    {
        remove_all(resource_type, source);
        add_amount(resource_type, amount, source);
    }

    public bool has_amount(PlayerResourceChangeData data)
    {
        return has_amount(data.PlayerResourceType, data.ChangeAmount);
    }

    public bool has_amount(PlayerResourceType resource_type, int quantity)
    {
        if (resource_type == PlayerResourceType.Invalid)
        {
            return false;
        }

        return get_resource(resource_type).has_amount(quantity);
    }

    public int get_amount(PlayerResourceType resource_type)
    {
        if (resource_type == PlayerResourceType.Invalid)
        {
            return 0;
        }

        return get_resource(resource_type).Amount;
    }

    public int get_amount_max(PlayerResourceType resource_type)
    {
        if (resource_type == PlayerResourceType.Invalid)
        {
            return 0;
        }

        return get_resource(resource_type).AmountMax;
    }

    /// <summary>
    /// Raises the cap and then adds the value as a delta, not as the amount. E.g. amount 2 and new
    /// max 5 gives 7, clamped to 5.
    /// </summary>
    public void set_amount_max(PlayerResourceType resource_type, int value, PlayerResourceSource source)
    {
        if (resource_type == PlayerResourceType.Invalid)
            return;

        var resource = get_resource(resource_type);
        resource.AmountMax = value; 
        resource.change_amount(value, source);
    }

    public bool is_amount_maxed(PlayerResourceType resource_type)
    {
        return get_resource(resource_type).IsMaxed;
    }

    /// <summary>
    /// Resources without a max count here only when they sit at Int32.MaxValue.
    /// </summary>
    public bool is_any_amount_maxed()
    {
        foreach (var amount in m_resources)
        {
            if (amount.IsMaxed)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null when no child has that type; the callers in this class use the result without a
    /// null check, so every type they are given needs a matching child.
    /// </summary>
    public PlayerResource get_resource(PlayerResourceType resource_type)
    {
        return m_resources.FirstOrDefault(x => x.PlayerResourceType == resource_type);
    }

    public PlayerResourceType get_player_resource_type(string player_resource_string)
    {
        try
        {
            // Case-insensitive; any parse exception, such as a null or unknown name, falls through
            // to Invalid.
            return (PlayerResourceType)Enum.Parse(typeof(PlayerResourceType), player_resource_string, true);
        }
        catch (Exception)
        {
            // parse failure
        }

        return PlayerResourceType.Invalid;
    }

    public void setup()
    {
        m_seconds_per_life = ABVariables.PLAYER_RESOURCE_LIVES_REGEN_RATE.Value;

        // Only PlayerResource components on this object or its children are managed.
        m_resources = new List<PlayerResource>(GetComponentsInChildren<PlayerResource>());
        m_resources.ForEach(x => { x.on_setup(); });

        StartCoroutine(life_regen_coroutine());
    }

    public override void load()
    {
        base.load();

        // A first run gets a life timer one full period ahead.
        if (!SaveSystem.has_key(DATE_LIFE_READY_SAVE_KEY, SaveKeyType.Other))
        {
            DateLifeReady = DateTime.UtcNow.AddSeconds(m_seconds_per_life);
        }

        // Each resource loads after its on_setup has already run in setup.
        m_resources.ForEach(x => { x.load(); });

        if (null != on_player_resources_loaded_event)
        {
            on_player_resources_loaded_event();
        }
    }

    public override void save()
    {
        base.save();

        m_resources.ForEach(x => { x.save(); });
    }

    #endregion

    #region Backend

    /// <summary>
    /// Polls once per second. While lives are full, the due date keeps sliding one period ahead, so
    /// no regeneration credit builds up.
    /// </summary>
    private IEnumerator life_regen_coroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            if (is_amount_maxed(PlayerResourceType.Lives))
            {
                DateLifeReady = DateTime.UtcNow.AddSeconds(m_seconds_per_life);
                continue;
            }

            if (SecondsUntilLifeReady > 0)
            {
                continue;
            }

            // E.g. period 1800 and 4000 s past due: lives = 1 + 2 = 3, and 4000 % 1800 = 400 s of
            // progress carries over, so the next life is due in 1400 s. add_amount clamps the
            // lives to the cap.
            float excess_seconds = (float)(DateTime.UtcNow - DateLifeReady).TotalSeconds;
            int lives = 1 + (Mathf.FloorToInt(excess_seconds / m_seconds_per_life) );
            float seconds_to_add  = m_seconds_per_life;

            if ( !is_amount_maxed(PlayerResourceType.Lives) )
            {
                seconds_to_add -= (excess_seconds % m_seconds_per_life);
            }

            DateLifeReady = DateTime.UtcNow.AddSeconds(seconds_to_add);
            add_amount(PlayerResourceType.Lives, lives, PlayerResourceSource.LifeRegen);
        }
    }

    private void on_level_setup_start_listener()
    {
        // Each level starts with its pending level's ball count and a score of zero.
        set_amount(PlayerResourceType.LevelBalls, MonoBehaviourSingleton<LevelManager>.Instance.PendingLevel.StartingBalls, PlayerResourceSource.LevelSetup);
        remove_all(PlayerResourceType.LevelScore, PlayerResourceSource.LevelSetup);
    }

    private void on_level_quit_listener(LevelQuitSource quit_source)
    {
        PlayerResourceSource source = PlayerResourceSource.Invalid;

        // A quit source not listed here leaves the removal source as Invalid.
        switch ( quit_source )
        {
            case LevelQuitSource.LevelAbandoned:    source = PlayerResourceSource.LevelAbandoned; break;
            case LevelQuitSource.LevelComplete:     source = PlayerResourceSource.LevelComplete; break;
            case LevelQuitSource.LevelFailed:       source = PlayerResourceSource.LevelFailed; break;
            case LevelQuitSource.LevelRetry:        source = PlayerResourceSource.LevelRetry; break;
        }

        remove_all(PlayerResourceType.LevelBalls, source);
        remove_all(PlayerResourceType.LevelScore, source);
    }

    private void Awake()
    {
        MonoBehaviourSingleton<PlayerResourceManager>.Instance = this;

        LevelManager.on_level_setup_start_event += new Action(on_level_setup_start_listener);
        LevelManager.on_level_quit_event += new Action<LevelQuitSource>(on_level_quit_listener);
    }

    #endregion
}
