/*
 * Blocks progress at an unlock level until one of three things happens: a saved unlock date is
 * reached, a resource count hits NUM_FRIENDS, or premium currency is spent. Its saved keys are
 * built from the definition's UniqueID, so setup must assign LevelDefinition before any saved
 * property is read. Every unlock path ends in finalize_unlock, which raises
 * on_level_lock_unlocked_event for LevelManager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;

public class LevelLock : MonoBehaviour, IPoolResource
{
    public static event Action<LevelLock> on_level_lock_unlocked_event;
    public const int NUM_FRIENDS = 3;

    [SerializeField]
    int m_price = 0;

    public LevelDefinition LevelDefinition { get; private set; }

    public int ResourceID { get; set; }

    public int Price { get { return m_price; } }

    /// <summary>
    /// Defaults to NUM_FRIENDS when nothing has been saved.
    /// </summary>
    public int FriendsNeeded { get { return SaveSystem.get_int(SaveKeyFriendsNeeded, NUM_FRIENDS); }
                               private set { SaveSystem.set_int(SaveKeyFriendsNeeded, value); } }

    /// <summary>
    /// Clamped at zero. Example: an unlock date 90 s after the last confirmed date gives 90.
    /// </summary>
    public float TimeRemainingSeconds { get { return Mathf.Max(0.0f, (float)(this.DateUnlocked - Main.LastConfirmedDate).TotalSeconds); } }

    public DateTime DateUnlocked
    {
        get { return SaveSystem.get_date(SaveKeyDateUnlocked); }
        private set { SaveSystem.set_date(SaveKeyDateUnlocked, value); }
    }

    /// <summary>
    /// Keys include UniqueID so each lock keeps its own saved timer.
    /// </summary>
    string SaveKeyBase { get { return string.Format("LevelLock[{0}]::", this.LevelDefinition.UniqueID); } }

    string SaveKeyDateUnlocked { get { return this.SaveKeyBase + "TimeRemaining"; } }

    string SaveKeyFriendsNeeded { get { return this.SaveKeyBase + "FriendsNeeded"; } }

    [Conditional("DEBUG")]
    [Conditional("UNITY_EDITOR")]
    public void debug_reset(LevelDefinition level_definition)
    {
        SaveSystem.delete_key(this.SaveKeyDateUnlocked, SaveKeyType.Other);
        SaveSystem.delete_key(this.SaveKeyFriendsNeeded, SaveKeyType.Other);
        this.setup(level_definition);
    }

    [Conditional("UNITY_EDITOR")]
    [Conditional("DEBUG")]
    public void debug_end_early(float seconds)
    {
        this.DateUnlocked = Main.LastConfirmedDate.AddSeconds(seconds);
    }

    public void setup(LevelDefinition level_definition)
    {
        // Stops any earlier poll so re-running setup never leaves two polls running.
        StopAllCoroutines();

        this.LevelDefinition = level_definition;

        // The date is written only the first time, so rebuilding the lock resumes the countdown
        // instead of restarting it.
        if (!SaveSystem.has_key(this.SaveKeyDateUnlocked, SaveKeyType.Other))
        {
            this.DateUnlocked = Main.LastConfirmedDate.AddSeconds(ABVariables.ROADBLOCK_TIME_TO_WAIT.Value);
        }

        StartCoroutine(poll_date_coroutine());
    }

    public void unlock()
    {
        // Unlocks only if removing the price in premium currency succeeds.
        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.CurrencyPremium, this.Price, PlayerResourceSource.UnlockLevel))
        {
            finalize_unlock();
        }
    }

    void finalize_unlock()
    {
        StopAllCoroutines();

        // Setting the date to now makes a later setup see the lock as expired.
        this.DateUnlocked = Main.LastConfirmedDate;
        this.LevelDefinition.score_unlock_level(NUM_FRIENDS);

        MonoBehaviourSingleton<SocialManager>.Instance.clear_unlock_friends();

        if (on_level_lock_unlocked_event != null)
        {
            on_level_lock_unlocked_event(this);
        }
    }

    IEnumerator poll_date_coroutine()
    {
        // Checks once per second and leaves the loop when the date passes or the resource count
        // equals exactly NUM_FRIENDS.
        while (this.DateUnlocked > Main.LastConfirmedDate)
        {
            // We unlocked by resources
            if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.UnlockLevel) == NUM_FRIENDS)
            {
                break;
            }

            yield return new WaitForSeconds(1.0f);
        }

        finalize_unlock();
    }
}
