/*
 * Lives shop popup with a Facebook route to ask friends for lives. Products come from the lives
 * category, and any change in the lives count closes it while it is showing.
 */
using UnityEngine;

public class PopupLives : PopupProducts
{
	public void on_facebook_click()
	{
		// When offline, the no-internet popup opens over this one; if Facebook is not initialized,
		// the click does nothing.
		if (!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
		}
		else if (GCFacebookManager.Instance.IsInitialized)
		{
			dismiss();
			// Logged-in players get the request popup or the limit popup, depending on whether
			// requests can still be sent; others get the connecting popup.
			if (GCFacebookManager.Instance.IsLoggedIn)
			{
				if (MonoBehaviourSingleton<SocialManager>.Instance.can_send_requests())
				{
					MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookRequest>().show(PlayerResourceType.Lives);
				}
				else
				{
					MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookLimitReached>().show(false);
				}
			}
			else
			{
				MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
			}
		}
	}

	protected override void fetch_products()
	{
		m_products = MonoBehaviourSingleton<ProductManager>.Instance.get_products(PlayerResourceType.Lives);
	}

	protected override void setup_listeners()
	{
		base.setup_listeners();
		PlayerResource.on_lives_changed_event += on_player_resource_lives_changed_listener;
	}

	private void on_player_resource_lives_changed_listener(int amount, int delta, PlayerResourceSource source)
	{
		if (IsShowing)
		{
			dismiss();
		}
	}
}
