/*
 * Abstract base for UI panels that tracks whether a panel is showing, pauses the world while it
 * shows when configured to, and counts input-disable requests per requesting GameObject. show
 * activates the object and runs on_show_start, whose default schedules on_show_complete. dismiss
 * clears IsShowing and runs on_dismiss_start, whose default schedules on_dismiss_complete, which
 * calls revert_states to deactivate the panel. tombstone skips those hooks and reverts at once,
 * but only when the subclass approves the requester. Buttons turn unavailable when the first
 * disable request arrives and available again when the list empties, and stale requesters are
 * pruned lazily. A countdown coroutine decrements m_seconds, which subclasses refill through
 * fetch_seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class UIBase : MonoBehaviour
{
	public bool IsFacebookPostPending { get; private set; }
	public bool IsShowing		      { get; private set; }

	/// <summary>
	/// Stale requesters are pruned first, so a destroyed or deactivated requester stops blocking
	/// input; a hidden panel always reports input as disabled.
	/// </summary>
	public bool InputDisabled
	{
		get
		{
			validate_disable_input_requests();
			return m_disable_input_requests.Count > 0 || !IsShowing;
		}
	}

	/// <summary>
	/// When true, every show is paired with an unpause in dismiss or tombstone, with this panel
	/// passed as the key.
	/// </summary>
	[SerializeField] private bool m_pauses_world		 = true;
	[SerializeField] protected UILabel m_label_timer 	 = null;

	/// <summary>
	/// Each requester appears at most once, because disable_input checks Contains; a non-empty list
	/// means the buttons are unavailable.
	/// </summary>
	protected List<GameObject> m_disable_input_requests  = new List<GameObject>();
	protected ParticleSystem[] m_particle_systems 		 = null;
	protected float m_seconds 							 = 0;

	private UIButton[] m_buttons 						 = null;
	/// <summary>
	/// Stays true from dismiss until revert_states runs, and blocks show so the panel cannot reopen
	/// before its dismiss completion deactivates it.
	/// </summary>
	private bool m_dismiss_in_progress		 		 	 = false;
	private bool m_timer_coroutine_active 				 = false;

	public void show()
	{
		if (IsShowing || m_dismiss_in_progress)
		{
			return;
		}

		IsShowing = true;
		// The object is activated before pausing and before the subclass hook runs.
		NGUITools.SetActive(gameObject, true);

		if (m_pauses_world)
		{
			Main.pause_world(this);
		}

		on_show_start();
	}

	public void dismiss()
	{
		if (!IsShowing)
		{
			return;
		}

		// IsShowing is cleared at once, so InputDisabled is already true during the outro, while
		// the object stays active until revert_states.
		IsShowing = false;
		m_dismiss_in_progress = true;

		if (m_pauses_world)
		{
			Main.unpause_world(this);
		}

		on_dismiss_start();
	}

	/// <summary>
	/// Hides immediately without on_dismiss_start or on_dismiss_complete; revert_states also clears
	/// m_dismiss_in_progress.
	/// </summary>
	public void tombstone(MonoBehaviour requester)
	{
		if (!IsShowing)
		{
			return;
		}

		if (!verify_tombstone_request(requester))
		{
			return;
		}

		IsShowing = false;
		if (m_pauses_world)
		{
			Main.unpause_world(this);
		}

		revert_states();
	}

	public virtual bool navigate_backwards()
	{
		validate_disable_input_requests();

		// Returns false without dismissing while any live requester still holds input.
		if (m_disable_input_requests.Count > 0)
		{
			return false;
		}

		dismiss();
		return true;
	}

	/// <summary>
	/// The default reports the redirect as not handled.
	/// </summary>
	public virtual bool on_web_redirect_complete(int points = 0)
	{
		return false;
	}

	public void validate_disable_input_requests()
	{
		if (m_disable_input_requests.Count == 0)
		{
			return;
		}

		// Null entries are removed first because Unity's overloaded == treats destroyed objects as
		// null, and those must not reach the activeInHierarchy check.
		m_disable_input_requests.RemoveAll(x => x == null);
		m_disable_input_requests.RemoveAll(x => !x.activeInHierarchy);

		// Inputs are restored only when pruning emptied the list; an already empty list returned
		// early without toggling.
		if (m_disable_input_requests.Count == 0)
		{
			toggle_all_buttons_available(true);
			toggle_additional_input(true);
		}
	}

	public void disable_input(MonoBehaviour requester)
	{
		if (requester != null)
		{
			disable_input(requester.gameObject);
		}
	}

	public void disable_input(GameObject requester)
	{
		// Ignored while this panel's own object is inactive, and duplicates are ignored. Example:
		// A disables (count 1, buttons off), B disables (count 2, no toggle), A enables (count 1,
		// still off), B enables (count 0, buttons on).
		if (requester == null || !gameObject.activeSelf || m_disable_input_requests.Contains(requester))
		{
			return;
		}

		m_disable_input_requests.Add(requester);
		if (m_disable_input_requests.Count == 1)
		{
			toggle_all_buttons_available(false);
			toggle_additional_input(false);
		}
	}

	public void enable_input(MonoBehaviour requester)
	{
		if (requester != null)
		{
			enable_input(requester.gameObject);
		}
	}

	public void enable_input(GameObject requester)
	{
		if (requester == null || !gameObject.activeSelf || !m_disable_input_requests.Contains(requester))
		{
			return;
		}

		m_disable_input_requests.Remove(requester);
		if (m_disable_input_requests.Count == 0)
		{
			toggle_all_buttons_available(true);
			toggle_additional_input(true);
		}
	}

	public void enable_input(MonoBehaviour requester, float delay)
	{
		// Unlike the overload without a delay, this one does not null-check requester.
		enable_input(requester.gameObject, delay);
	}

	public void enable_input(GameObject requester, float delay)
	{
		// The delayed call is hosted by the UIManager singleton rather than by this panel.
		GameHelper.wait_to_call(MonoBehaviourSingleton<UIManager>.Instance, () => enable_input(requester), delay, false);
	}

	protected abstract bool verify_tombstone_request(MonoBehaviour requester);

	protected virtual void toggle_additional_input(bool available)
	{
	}

	protected virtual void on_show_start()
	{
		GameHelper.wait_to_call(this, on_show_complete, 0.0f, false);
	}

	protected virtual void on_dismiss_start()
	{
		GameHelper.wait_to_call(this, on_dismiss_complete, 0.0f, false);
	}

	protected virtual void on_show_complete()
	{
	}

	/// <summary>
	/// Overrides must still reach revert_states; otherwise the panel stays active with
	/// m_dismiss_in_progress set, and show keeps returning early.
	/// </summary>
	protected virtual void on_dismiss_complete()
	{
		revert_states();
	}

	/// <summary>
	/// Shared by dismiss completion and tombstone. It resets timer and input state, restores all
	/// inputs and deactivates the object.
	/// </summary>
	private void revert_states()
	{
		m_seconds						= 0;
		m_timer_coroutine_active 		= false;
		m_dismiss_in_progress			= false;

		m_disable_input_requests.Clear();
		toggle_all_buttons_available(true);
		toggle_additional_input(true);

		NGUITools.SetActive(gameObject, false);
	}

	private void toggle_all_buttons_available(bool available)
	{
		if (m_buttons == null)
		{
			// Cached on first use, including inactive children; buttons added under the panel
			// later are not in the cache.
			m_buttons = GetComponentsInChildren<UIButton>(true);
		}

		foreach (UIButton button in m_buttons)
		{
			button.IsAvailable = available;
		}
	}

	/// <summary>
	/// With no connection, shows the no-internet popup and leaves the pending flag unchanged. When
	/// logged in, it posts now; otherwise it posts from the login listener, if the post is still
	/// pending.
	/// </summary>
	protected void try_post_to_feed()
	{
		if (!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
			return;
		}

		IsFacebookPostPending = true;

		if (GCFacebookManager.Instance.IsLoggedIn)
		{
			post_to_feed(string.Empty, string.Empty, string.Empty);
		}
		else
		{
			GCFacebookManager.on_login_complete_event += on_facebook_login_complete_listener;
			GCFacebookManager.Instance.login();
		}
	}

	/// <summary>
	/// Given empty data, the base version returns without posting, and the pending flag is cleared
	/// only after a post is sent.
	/// </summary>
	protected virtual void post_to_feed(string picture_name, string post_name, string description)
	{
		// No valid publish data
		if (string.IsNullOrEmpty(picture_name) || string.IsNullOrEmpty(post_name) || string.IsNullOrEmpty(description))
		{
			return;
		}

		// publish to feed
		FacebookPostData post_data = new FacebookPostData(post_name, "BoA", description, Main.AppPageURL, "http://cdn.example/boa/facebook/" + picture_name);
		GCFacebookManager.Instance.post_to_feed(post_data);
		IsFacebookPostPending = false;
	}

	protected virtual void on_timer_changed()
	{
	}

	protected IEnumerator timer_coroutine()
	{
		// fetch_seconds runs before the active check, so a second start refreshes m_seconds and
		// exits, and the running loop continues with the new value.
		fetch_seconds();
		if (m_timer_coroutine_active)
		{
			yield break;
		}
		m_timer_coroutine_active = true;
		NGUITools.SetActive(m_label_timer, true);

		while (m_seconds > 0f)
		{
			// Decrements before waiting. Example: 2 seconds shows 1.5, 1.0, 0.5 and 0.0 over four
			// polls of 0.5 seconds each.
			m_seconds -= UIManager.TIMER_POLL_RATE;
			m_label_timer.text = StringDefinitions.build_timer(m_seconds);
			on_timer_changed();
			yield return new WaitForSeconds(UIManager.TIMER_POLL_RATE);
			// At zero, fetch_seconds may refill the count; if it stays at zero or below, the loop
			// ends.
			if (m_seconds <= 0f)
			{
				fetch_seconds();
			}
		}

		NGUITools.SetActive(m_label_timer, false);
		yield return new WaitForSeconds(0.5f);

		on_timer_complete();
	}

	protected virtual void on_timer_complete()
	{
		// Overrides must call base to clear the flag; otherwise every later timer_coroutine exits
		// immediately.
		m_timer_coroutine_active = false;
		m_seconds						 = 0;
	}

	protected virtual void fetch_seconds()
	{
	}

	protected virtual void on_login_listener()
	{
		fetch_seconds();
	}

	private void on_interstitial_displayed_listener()
	{
		// The panel itself is the requester, so the displayed and dismissed events form a matching
		// pair.
		disable_input(this);
	}

	private void on_interstitial_dismissed_listener()
	{
		enable_input(this);
	}

	private void on_facebook_login_complete_listener()
	{
		// Unsubscribes first, so the listener runs once per login attempt.
		GCFacebookManager.on_login_complete_event -= on_facebook_login_complete_listener;
		if (!IsFacebookPostPending)
		{
			return;
		}
		post_to_feed(string.Empty, string.Empty, string.Empty);
	}

	protected virtual void on_load_game_state_finished_listener(bool success)
	{
	}

	protected virtual void setup_listeners()
	{
		Main.on_login_event += on_login_listener;
		SaveSystem.on_load_game_state_finished_event += on_load_game_state_finished_listener;

		AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
		AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
	}

	/// <summary>
	/// Overrides must call base to keep the particle cache and the listener subscriptions.
	/// </summary>
	protected virtual void Awake()
	{
		m_particle_systems = GetComponentsInChildren<ParticleSystem>(true);
		setup_listeners();
	}
}
