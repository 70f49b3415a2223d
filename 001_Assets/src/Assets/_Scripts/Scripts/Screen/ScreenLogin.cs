/*
 * Entry screen showing the star total, a Facebook connect button only while logged out, and a
 * purchase-restore button only on iOS. refresh rebuilds those three elements; it runs on show and,
 * while showing, after a Facebook login succeeds or fails, and after logout via the base class.
 * Back navigation opens a quit confirmation instead of leaving the screen.
 */
using UnityEngine;

public class ScreenLogin : ScreenBase 
{
	#region Events
	#endregion
	
	#region Interfaces
	#endregion
	
	#region Fields
	[SerializeField]UIButton m_button_facebook = null;
	[SerializeField]UIButton m_button_restore = null;
	[SerializeField]UILabel m_star_label = null;
	#endregion
	
	#region Unity
	#endregion

	#region Properties
	#endregion

	#region UIBase
	/// <summary>
	/// Returns true so the back press counts as handled.
	/// </summary>
	public override bool navigate_backwards()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupQuitGame>().show();
		return true;
	}
	#endregion

	#region Methods
	#region UIBase
	public override void refresh ()
	{
		base.refresh();
		NGUITools.SetActive(m_button_facebook, GCFacebookManager.Instance.IsLoggedIn == false);
		NGUITools.SetActive(m_button_restore, Platforms.IsiOS);
		// Maximum stars are three per level up to the last level's DisplayIndex, e.g. 57 tiers
		// earned and last DisplayIndex 40 give "57 / 120".
		m_star_label.text = string.Format("{0} / {1}", MonoBehaviourSingleton<LevelManager>.Instance.ScoreTiersEarned, GameHelper.last(MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions).DisplayIndex * 3);
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		refresh();
	}

	protected override void setup_listeners ()
	{
		base.setup_listeners();

		GCFacebookManager.on_login_complete_event += on_login_complete_listener;
		GCFacebookManager.on_login_failed_event += on_login_failed_listener;
	}
	#endregion
	
	#region GUI Event Callbacks
	public void on_facebook_info_click()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookInfo>().show();
	}
	
	public void on_facebook_click()
	{
		if(NetworkStateManager.isConnected == false)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
			return;
		}
		
		// Clicks before the Facebook SDK is initialized are ignored without feedback.
		if(GCFacebookManager.Instance.IsInitialized == false)
		{
			return;
		}
		
		// No logged-in check is made here because refresh hides this button while logged in.
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
	}
	
	public void on_play_click()
	{
		dismiss();
	}

	public void on_restore_click()
	{
		IAPHelper.restore_transactions();
	}
	
	public void on_settings_click()
	{
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupSettings>().show();
	}
	#endregion
	
	#region Private
	void on_login_complete_listener()
	{
		if(IsShowing == true)
		{
			refresh();
		}
	}
	
	/// <summary>
	/// The failure message is ignored; refreshing just restores the button state.
	/// </summary>
	void on_login_failed_listener(string message)
	{
		if(IsShowing == true)
		{
			refresh();
		}
	}
	#endregion
	#endregion
}
