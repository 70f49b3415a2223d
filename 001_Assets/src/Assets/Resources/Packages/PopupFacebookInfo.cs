/*
 * Facebook account popup that shows the login button when logged out and the logout button when
 * logged in, and posts the cloud save on show. Login shows the no-internet popup when offline and
 * does nothing if Facebook is not initialised.
 */
using UnityEngine;

public class PopupFacebookInfo : PopupBase
{
	[SerializeField]
	private UIButton m_button_login  = null;
	[SerializeField]
	private UIButton m_button_logout = null;

	public void on_login_click()
	{
		// Dismissed first, so every path leaves this popup closed even when login cannot go ahead.
		dismiss();
		
		if (!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();

			return;
		}
		
		if (!GCFacebookManager.Instance.IsInitialized)
		{
			return;
		}
		
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
	}
	
	public void on_logout_click()
	{
		dismiss();
		
		GCFacebookManager.Instance.logout();
	}
	
	protected override void on_show_start()
	{
		base.on_show_start();

		NGUITools.SetActive(m_button_login,  !GCFacebookManager.Instance.IsLoggedIn);
		NGUITools.SetActive(m_button_logout, GCFacebookManager.Instance.IsLoggedIn);

		BoACloudSaveManager.post();
	}
}
