/*
 * Offers a free power-up in exchange for watching a video. The static Pending flag is consumed by
 * show_if_pending, which picks the incent power-up and opens this popup. The watch button hands
 * the power-up to PowerUpManager and redirects to the video provider. on_web_redirect_complete
 * then reports the outcome back to PowerUpManager.
 */
using System;
using UnityEngine;

public class PopupPowerUpIncent : PopupBase
{
	// Delegates
	public static event Action<PowerUpBase> on_watch_click_event;

	// Properties
	public static bool Pending { get; set; }
	public PowerUpBase PowerUp { get; private set; }

	// Methods
	public static bool show_if_pending()
	{
		// The popup waits while any popup or tutorial is active, and Pending stays set so a later
		// call can try again.
		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		// It also waits while pre-level power-ups are pending or the device is offline, again
		// leaving Pending set.
		if (MonoBehaviourSingleton<PowerUpManager>.Instance.NumPendingPreLevelPowerUps > 0 || !NetworkStateManager.isConnected)
		{
			return false;
		}

		// Pending is cleared before the lookup, so a null result below still uses up the request.
		Pending = false;
		PowerUpBase incentPowerUp = MonoBehaviourSingleton<PowerUpManager>.Instance.get_incent_power_up();

		if (incentPowerUp == null)
		{
			return false;
		}

		// Any queued power-ups are dropped before the offer is shown.
		MonoBehaviourSingleton<PowerUpManager>.Instance.dequeue_all();
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPowerUpIncent>().show(incentPowerUp);

		return true;
	}

	/// <summary>
	/// Calls to this method are removed from builds that define neither UNITY_EDITOR nor DEBUG.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_auto_show_early()
	{
		Pending = true;
		MonoBehaviourSingleton<PopupManager>.Instance.show_pending_popups();
	}

	public void on_watch_click()
	{
		dismiss();
		// PowerUpManager learns which power-up was requested before the redirect starts, so the
		// later result in on_web_redirect_complete applies to it.
		MonoBehaviourSingleton<PowerUpManager>.Instance.request_incent_power_up(PowerUp);
		MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(this, WebRedirectDestination.VideoProvider, WebRedirectSource.IncentPowerUp);

		if (on_watch_click_event != null)
		{
			on_watch_click_event(PowerUp);
		}
	}

	public override bool on_web_redirect_complete(int points = 0)
	{
		// Any nonzero point count is reported as a successful video, and zero as a failure.
		MonoBehaviourSingleton<PowerUpManager>.Instance.incent_video_successful((points != 0));
		return true;
	}

	public void show(PowerUpBase power_up)
	{
		PowerUp = power_up;
		show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		// PowerUp is null only when show() ran without show(PowerUpBase) setting it first, and
		// then the popup closes itself.
		if (PowerUp == null)
		{
			dismiss();
			return;
		}

		m_label_name.text = StringDefinitions.DISPLAY_NAMES_PLAYER_RESOURCE[PowerUp.PlayerResourceType];
		UIHelper.attach_widget(PowerUp, m_widget_attach);
	}

	// Variables
	[SerializeField] private Transform m_widget_attach;
	[SerializeField] private UILabel m_label_name;
}
