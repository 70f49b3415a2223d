/*
 * Hosts the in-level toast widgets and routes level, screen and debug events to them. Awake
 * indexes the child resource widgets by type and wires up each toast's listeners, while
 * setup_listeners subscribes to level and screen events. faded_background_on and
 * faded_background_off share a request counter, so the dimmed background stays up while any caller
 * still holds a request. In debug builds a coroutine started on show plays queued debug messages
 * one at a time while the toaster is showing.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class Toaster : UIBase
{
	const string DEBUG_TOAST_SAVE_KEY = "Toaster::DebugToast";
	/// <summary>
	/// Seconds each debug message stays on screen, and also the wait before the next message is
	/// taken from the queue.
	/// </summary>
	const float DEBUG_TOAST_POLL_RATE = 3.5f;

	// note - we ignore these entirely when the Toaster container goes hidden
	[SerializeField] GameObject[] m_minimize_on_screen_show;

	[SerializeField] ToastPowerUpPreLaunch m_toast_power_up_pre_launch;
	[SerializeField] ToastLevelCelebration m_toast_level_celebration;
	[SerializeField] ToastLevelBalls m_toast_level_balls;
	[SerializeField] ToastCurrencyPremium m_toast_currency_premium;
	[SerializeField] ToastMessage m_toast_message;
	[SerializeField] TweenAlpha m_tween_alpha_background;
	[SerializeField] UISprite m_faded_background;

	/// <summary>
	/// Filled in Awake from child widgets; if two children share a ResourceType, the later one
	/// found overwrites the earlier.
	/// </summary>
	Dictionary<PlayerResourceType, WidgetPlayerResource> m_resource_widgets;
	List<string> m_debug_messages = new List<string>(20);
	/// <summary>
	/// Number of outstanding faded-background requests; it cannot drop below zero because
	/// faded_background_off returns early at zero.
	/// </summary>
	int m_faded_background_requests;

	public bool IsDebugToastEnabled
	{
		get { return SaveSystem.get_bool(DEBUG_TOAST_SAVE_KEY, false); }
		set { SaveSystem.set_bool(DEBUG_TOAST_SAVE_KEY, value); }
	}
	public ToastMessage ToastMessage
	{
		get { return m_toast_message; }
	}
	public ToastPowerUpPreLaunch ToastPowerUpPreLaunch
	{
		get { return m_toast_power_up_pre_launch; }
	}

	public void faded_background_on()
	{
		m_faded_background_requests++;

		// Only the 0 to 1 step starts the fade-in, so two tutorials asking in turn give a count of
		// 2 but one fade.
		if (m_faded_background_requests == 1)
		{
			NGUITools.SetActive(m_faded_background, true);
			m_tween_alpha_background.ResetToBeginning();
			m_tween_alpha_background.PlayForward();
		}
	}

	public void faded_background_off()
	{
		// Extra off calls are ignored rather than driving the count negative.
		if (m_faded_background_requests == 0)
		{
			return;
		}

		m_faded_background_requests--;

		// Fades out only when the last request is released: 2 to 1 keeps the background, 1 to 0
		// reverses the tween.
		if (m_faded_background_requests == 0)
		{
			m_tween_alpha_background.PlayReverse();

			// disables the background when the tween finishes, unless it was requested again meanwhile
			GameHelper.wait_to_call(this, 
				() =>
				{
					// Checked again because faded_background_on may have been called while the
					// fade-out was running.
					if (m_faded_background_requests == 0)
					{
						NGUITools.SetActive(m_faded_background, false);
					}
				},
				m_tween_alpha_background.duration);
		}
	}

	public WidgetPlayerResource get_widget(PlayerResourceType resource_type)
	{
		WidgetPlayerResource widget;

		if (m_resource_widgets.TryGetValue(resource_type, out widget))
		{
			return widget;
		}

		// Null when no child widget of this type was found in Awake.
		return null;
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		if (Debug.isDebugBuild)
		{
			StartCoroutine(debug_toast_coroutine());
		}
	}

	protected override sealed bool verify_tombstone_request(MonoBehaviour requester)
	{
		// Only UIManager may tombstone the toaster.
		return requester is UIManager;
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();

		LevelManager.on_level_quit_event += on_level_quit_listener;
		LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
		ScreenBase.on_screen_dismiss_event += on_screen_dismiss_listener;
		ScreenBase.on_screen_show_event += on_screen_show_listener;
	}

	IEnumerator debug_toast_coroutine()
	{		
		while (true)
		{
			yield return new WaitForFixedUpdate();

			// Messages stay queued while the toaster is hidden and play once it shows again.
			if (!IsShowing)
			{
				continue;
			}

			if (m_debug_messages.Count > 0)
			{
				// Oldest message first, each shown for the poll rate.
				m_toast_message.show(m_debug_messages[0], DEBUG_TOAST_POLL_RATE);
				m_debug_messages.RemoveAt(0);

				yield return new WaitForSeconds(DEBUG_TOAST_POLL_RATE);
			}
		}
	}

	void on_level_setup_complete_listener()
	{
		m_toast_message.dismiss();
		m_toast_power_up_pre_launch.show();
		m_toast_level_balls.show();
	}

	void on_level_quit_listener(LevelQuitSource source)
	{
		m_toast_message.dismiss();
		m_toast_power_up_pre_launch.dismiss();
	}

	void on_network_connected_listener(bool is_connected)
	{
		m_toast_message.show(is_connected ? "Connected to Internet" : "Lost Internet Connection",
			-1.0f, null);
	}

	void on_screen_dismiss_listener(ScreenBase screen)
	{
		// While any screen is still open, the widgets stay minimized.
		if (MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active()) return;

		Array.ForEach(m_minimize_on_screen_show,
			x => x.transform.localScale = Vector3.one);
	}

	void on_screen_show_listener(ScreenBase screen)
	{
		// Scaling to zero hides the widgets without deactivating them, so their state is kept.
		Array.ForEach(m_minimize_on_screen_show,
			x => x.transform.localScale = Vector3.zero);
	}

	protected override void Awake()
	{
		base.Awake();

		m_resource_widgets = new Dictionary<PlayerResourceType, WidgetPlayerResource>();
		// Passing true includes inactive children, so hidden resource widgets are indexed too.
		WidgetPlayerResource[] components = GetComponentsInChildren<WidgetPlayerResource>(true);

		foreach (WidgetPlayerResource component in components)
		{
			m_resource_widgets[component.ResourceType] = component;
		}

		// The toasts' listeners are set up here, so they are wired once the toaster itself has
		// woken.
		m_toast_currency_premium.setup_listeners();
		m_toast_level_balls.setup_listeners();
		m_toast_level_celebration.setup_listeners();
		m_toast_message.setup_listeners();
		m_toast_power_up_pre_launch.setup_listeners();
	}
}
