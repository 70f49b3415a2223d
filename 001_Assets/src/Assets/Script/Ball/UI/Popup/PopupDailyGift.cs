using System;

using UnityEngine;

public class PopupDailyGift : PopupBase
{
	#region Events
	
	public static event Action on_cancel_clicked_event;
	public static event Action on_collect_clicked_event;
	
	#endregion

	#region Consts
	
	public const string DATE_GIFT_READY_SAVE_KEY = "PopupDailyGift::DateGiftReady";
	
	#endregion
	
	#region Member Variables

	[SerializeField] private GameObject m_display_available;
	[SerializeField] private GameObject m_display_unavailable;
	
	#endregion

	#region Properties

	/// <summary>
	/// Gets or sets the <c>System.DateTime</c> that the daily gift will be ready.
	/// </summary>
	/// <value>The <c>System.DateTime</c> that the daily gift will be ready.</value>
	public static DateTime DateGiftReady
	{
		get
		{
			return SaveSystem.get_date(PopupDailyGift.DATE_GIFT_READY_SAVE_KEY);
		}

		set
		{
			SaveSystem.set_date(PopupDailyGift.DATE_GIFT_READY_SAVE_KEY, value);
		}
	}


	/// <summary>
	/// Gets the remaining seconds until the gift is ready.
	/// </summary>
	/// <value>The remaining seconds until the gift is ready.</value>
	public static float SecondsUntilGiftReady
	{
		get
		{
			return (float)(DateGiftReady - Main.LastConfirmedDate).TotalSeconds;
		}
	}


	/// <summary>
	/// Checks the availability of the gift.
	/// </summary>
	/// <value><c>true</c> if the gift is ready; otherwise, <c>false</c>.</value>
	public static bool IsAvailable
	{
		get
		{
			return SecondsUntilGiftReady <= 0;
		}
	}
	
	#endregion
	
	#region Static Methods

	/// <summary>
	/// Debug method that sets the date for gift to be ready <b>before</b> it actually is.
	/// <para><i>NOTE:</i> If invoked outside the <c>UNITY_EDITOR</c> and outside a <c>DEBUG</c> build, this will do nothing.</para>
	/// </summary>
	/// <param name="seconds">The seconds ahead of time to make the gift available. This value may be negative.</param>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	[System.Diagnostics.Conditional("DEBUG")]
	public static void debug_ready_gift_early(float seconds)
	{
		DateGiftReady = Main.LastConfirmedDate.AddSeconds(seconds);
	}
	
	#endregion

	#region Event Methods

	public override bool navigate_backwards()
	{
		if (!base.navigate_backwards())
		{
			return false;
		}
		
		if (on_cancel_clicked_event != null)
		{
			on_cancel_clicked_event();
		}
		
		return true;
	}
	
	
	public void on_cancel_click()
	{
		dismiss();
		
		if (on_cancel_clicked_event != null)
		{
			on_cancel_clicked_event();
		}
	}
	
	
	public void on_collect_click()
	{
		dismiss();
		
		MonoBehaviourSingleton<PopupManager>.Instance.web_redirect(this, WebRedirectDestination.VideoProvider, WebRedirectSource.DailyGift);
		
		if (on_collect_clicked_event != null)
		{
			on_collect_clicked_event();
		}
	}

	#endregion

	#region PopupBase Methods

	protected override void on_show_start()
	{
		base.on_show_start();
		
		refresh();
	}
	
	
	protected override void on_timer_complete()
	{
		refresh();
	}
	
	
	protected override void on_timer_changed()
	{
		base.on_timer_changed();
		
		float x_amount = m_label_timer.width / 8f * 0.5f * m_label_timer.text.Length;
		m_label_timer.transform.localPosition = new Vector3(-x_amount, 0, 0);
	}
	
	
	protected override void fetch_seconds()
	{
		m_seconds = SecondsUntilGiftReady;
	}
	
	#endregion
	
	#region Helper Methods

	private void refresh()
	{
		NGUITools.SetActive(m_display_available, IsAvailable);
		NGUITools.SetActive(m_display_unavailable, !IsAvailable);
		if (!IsAvailable)
		{
			StartCoroutine(timer_coroutine());
		}
	}

	#endregion
}
