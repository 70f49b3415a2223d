/*
 * Shows one of two limit messages, chosen by m_is_app_invite, which show(bool) sets before
 * on_show_start reads it.
 */
using UnityEngine;

public class PopupFacebookLimitReached : PopupBase
{
	[SerializeField]
	private GameObject m_display_max_invite  = null;
	[SerializeField]
	private GameObject m_display_max_request = null;

	/// <summary>
	/// Kept between shows, so a plain show() reuses the last value.
	/// </summary>
	private bool m_is_app_invite = false;

	public void show(bool is_app_invite)
	{
		m_is_app_invite = is_app_invite;
		
		show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();

		NGUITools.SetActive(m_display_max_invite,   m_is_app_invite);
		NGUITools.SetActive(m_display_max_request, !m_is_app_invite);
	}
}
