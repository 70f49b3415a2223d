/*
 * The notification and vibration buttons flip static flags on Main and refresh their tweens. The
 * link buttons open configured URLs, and the quit button swaps this popup for PopupQuitGame.
 * Button states are refreshed on each show and on login.
 */
using System;
using UnityEngine;

public class PopupSettings : PopupBase
{
	// Delegates
	public static event Action on_feedback_click_event;

	// Methods
	public void on_notifications_click()
	{
		Main.NotificationsOn = !Main.NotificationsOn;
		update_buttons();
	}

	public void on_vibration_click()
	{
		Main.VibrationOn = !Main.VibrationOn;
		update_buttons();
	}

	public void on_feedback_click()
	{
		// m_feedback_email is opened through open_url like the other links, and then the feedback
		// event fires.
		MonoBehaviourSingleton<UIManager>.Instance.open_url(m_feedback_email);

		if (on_feedback_click_event != null)
		{
			on_feedback_click_event();
		}
	}

	public void on_privacy_click()
	{
		MonoBehaviourSingleton<UIManager>.Instance.open_url(m_privacy_url);
	}

	public void on_terms_of_service_click()
	{
		MonoBehaviourSingleton<UIManager>.Instance.open_url(m_terms_of_service_url);
	}

	public void on_tips_hints_click()
	{
		MonoBehaviourSingleton<UIManager>.Instance.open_url(m_tips_hints_url);
	}

	public void on_quit_click()
	{
		// This popup is dismissed before PopupQuitGame is shown.
		dismiss();
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupQuitGame>().show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		update_buttons();
		// The version label is rebuilt on every show.
		m_label_version_number.text = StringDefinitions.build_version_number();
	}
	
	protected override void on_login_listener()
	{
		base.on_login_listener();
		update_buttons();
	}

	/// <summary>
	/// A tween played forward marks a setting as off, and one played in reverse marks it as on.
	/// </summary>
	private void update_buttons()
	{
		if (Main.NotificationsOn)
		{
			m_tween_notifications.PlayReverse();
		}
		else
		{
			m_tween_notifications.PlayForward();
		}

		if (Main.VibrationOn)
		{
			m_tween_vibration.PlayReverse();
		}
		else
		{
			m_tween_vibration.PlayForward();
		}
	}

	// Variables
	[SerializeField] private UILabel m_label_version_number;
	[SerializeField] private UITweener m_tween_notifications;
	[SerializeField] private UITweener m_tween_vibration;
	[SerializeField] private string m_feedback_email;
	[SerializeField] private string m_privacy_url;
	[SerializeField] private string m_terms_of_service_url;
	[SerializeField] string m_tips_hints_url;
}
