/*
 * Base for NGUI toast popups that show through a set of tweens, count down a wait that can be
 * paused, then dismiss and report it. A subclass sets m_remaining_wait and calls play_tweens().
 * When the show tween ends, on_show_tweens_finished settles the tweened transforms, and subclasses
 * start waiting_coroutine there. That coroutine ends in dismiss(), which replays the tweens, then
 * deactivates the object and raises the static event.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class ToastBase : MonoBehaviour
{
    [SerializeField] protected UITweener[] m_tweens;
    [SerializeField] protected float m_wait_duration;

    protected Transform m_transform;
    protected float m_remaining_wait;
    protected int m_pause_requests;

    public static event System.Action<ToastBase> on_dismiss_tweens_finished_event;

    protected ToastBase()
    {

    }

    /*****************************************
     * PUBLIC METHODS
     *****************************************/
    public void pause()
    {
        // Pauses nest as a counter, so each pause() needs its own unpause() before the countdown
        // resumes.
        m_pause_requests = Mathf.Max(0, m_pause_requests + 1);
    }

    public void unpause()
    {
        // Extra unpause calls cannot push the count below zero: pause once and unpause twice
        // leaves 0.
        m_pause_requests = Mathf.Max(0, m_pause_requests - 1);
    }

    public virtual void dismiss()
    {
        // An inactive toast is already dismissed or was never shown, so it gets no second dismiss
        // tween or event.
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Clearing pause requests means the next show starts unpaused.
        m_pause_requests = 0;

        UITweener dismiss_tween = UIHelper.play_tweens(m_tweens, false);
        if (dismiss_tween != null)
        {
            // Deactivation waits for the tween's delay plus duration; if no tween is returned, the
            // object stays active and no event fires.
            GameHelper.wait_to_call(this, on_dismiss_tweens_finished, dismiss_tween.duration + dismiss_tween.delay);
        }
    }

    /*****************************************
     * PUBLIC LISTENERS
     *****************************************/
    public virtual void on_click()
    {
        dismiss();
    }

    /*****************************************
     * PUBLIC EVENT LISTENERS
     *****************************************/
    public virtual void setup_listeners()
    {

    }

    /*****************************************
     * PROTECTED
     *****************************************/
    protected virtual void on_show_tweens_finished()
    {
        foreach (UITweener tween in m_tweens)
        {
            Transform tween_transform = tween.transform;
            GameHelper.reset_locals(tween_transform);

            TweenPosition tween_position = tween as TweenPosition;
            if (tween_position != null)
            {
                // After resetting locals, position tweens are snapped to their end point so the
                // toast rests in its shown place.
                tween_transform.localPosition = tween_position.to;
            }

            // Lets NGUI widgets under the tween redraw after their transforms changed.
            tween_transform.BroadcastMessage("MarkAsChanged", SendMessageOptions.DontRequireReceiver);

        }
    }

    protected virtual void on_dismiss_tweens_finished()
    {
        NGUITools.SetActive(gameObject, false);

        if (on_dismiss_tweens_finished_event != null)
        {
            on_dismiss_tweens_finished_event(this);
        }
    }

    protected void play_tweens()
    {
        NGUITools.SetActive(this.gameObject, true);
        UITweener show_tween = UIHelper.play_tweens(m_tweens);
        if (show_tween != null)
        {
            GameHelper.wait_to_call(this, on_show_tweens_finished, show_tween.duration + show_tween.delay);
        }
    }

    protected IEnumerator waiting_coroutine()
    {
        // Starts counting down after this is no longer paused.
        while (m_pause_requests > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        // Counts down in steps of at most 0.5 s: 1.2 s waits 0.5, 0.5 and 0.2, running on_wait
        // three times. Pauses are checked between steps, not during one.
        while (m_remaining_wait > 0.0f)
        {
            yield return new WaitForSeconds(Math.Min(m_remaining_wait, 0.5f));

            while (m_pause_requests > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            m_remaining_wait = Mathf.Max(0.0f, m_remaining_wait - 0.5f);
            // The hook runs once per step, and the next step waits until it finishes.
            yield return StartCoroutine(on_wait());
        }

        dismiss();
    }

    protected virtual IEnumerator on_wait()
    {
        yield break;
    }

    /*****************************************
     * UNITY
     *****************************************/
    protected virtual void Awake()
    {
        m_transform = transform;
    }
}
