/*
 * Popup that offers two ways to lift the current level lock: paying premium currency or asking
 * Facebook friends. When it opens, the Facebook login state picks the layout: whether the friend
 * row shows, the background height and the button label. It also fills in the price and the friend
 * widgets, then starts the inherited timer coroutine. That timer reads its seconds from the level
 * lock's remaining time. The button callbacks send the player to another popup through
 * PopupManager whenever a precondition such as connectivity, login or funds is not met.
 */
using UnityEngine;

public class PopupUnlockLevel : PopupBase
{
	#region Events
	#endregion

	#region Interfaces
	#endregion

	#region Fields
	[SerializeField]UISprite m_background = null;
	[SerializeField]UIAnchor m_display_anchor = null;
	[SerializeField]GameObject m_display_friends = null;
	[SerializeField]UILabel m_label_facebook = null;
	[SerializeField]UILabel m_label_price = null;
	[SerializeField]WidgetFacebookFriend[] m_widgets_friend = null;
	/// <summary>
	/// Two heights in one vector: x is used when logged in to Facebook (friend row visible), y when
	/// logged out; the chosen value is rounded to an int.
	/// </summary>
	[SerializeField]Vector2 m_background_height = Vector2.zero;
	#endregion

	#region Properties
	#endregion

	#region Methods
	#region Unity
	#endregion

	#region GUI Event Callbacks
	public void on_facebook_click()
	{
		if(NetworkStateManager.isConnected == false)
		{	
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
			return;
		}

		// If the Facebook SDK is not initialized, the click does nothing and gives no feedback.
		if(GCFacebookManager.Instance.IsInitialized == false)
		{
			return;
		}

		if(GCFacebookManager.Instance.IsLoggedIn == true)
		{
			if(MonoBehaviourSingleton<SocialManager>.Instance.can_send_requests() == true)
			{
				MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookRequest>().show(PlayerResourceType.UnlockLevel);
			}
			else
			{
				MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookLimitReached>().show();
			}
		}
		else
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupFacebookConnecting>().show();
		}
	}

	public void on_unlock_click()
	{
		// The lock price is cast to int for the balance check; with too little premium currency
		// the currency popup opens and the lock stays in place.
		if(MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.CurrencyPremium, (int)MonoBehaviourSingleton<LevelManager>.Instance.LevelLock.Price) == false)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupCurrencyPremium>().show();
		}
		else
		{
			dismiss();
			MonoBehaviourSingleton<LevelManager>.Instance.LevelLock.unlock();
		}
	}
	#endregion

	#region Virtuals
	protected override void on_show_start()
	{
		base.on_show_start();

		NGUITools.SetActive(m_display_friends, GCFacebookManager.Instance.IsLoggedIn);

		m_background.height = Mathf.RoundToInt(GCFacebookManager.Instance.IsLoggedIn ? m_background_height.x : m_background_height.y);

		m_label_facebook.text = GCFacebookManager.Instance.IsLoggedIn ? "ask friends" : "connect";
		m_label_price.text = MonoBehaviourSingleton<LevelManager>.Instance.LevelLock.Price.ToString("N0");
		m_display_anchor.enabled = true;

		// Widget i is filled with the friend at index i from SocialManager, so the number of
		// widgets in the inspector sets how many friends are requested.
		for(int i = 0; i < m_widgets_friend.Length; ++i)
		{
			m_widgets_friend[i].populate(MonoBehaviourSingleton<SocialManager>.Instance.get_unlock_friend(i));
		}

		StartCoroutine(timer_coroutine());
	}

	protected override void fetch_seconds()
	{
		// With no active lock the countdown reports zero seconds rather than reading through a
		// null reference.
		if(MonoBehaviourSingleton<LevelManager>.Instance.LevelLock == null)
		{
			m_seconds = 0f;
			return;
		}

		m_seconds = MonoBehaviourSingleton<LevelManager>.Instance.LevelLock.TimeRemainingSeconds;
	}

	protected override void on_timer_changed()
	{
		base.on_timer_changed();

		// Shifts the label left in proportion to its text length, e.g. width 80 and text "00:59"
		// (5 chars): 80 / 8 * 0.5 * 5 = 25, so the label sits at x = -25.
		float offset = m_label_timer.width / 8f * 0.5f * m_label_timer.text.Length;
		m_label_timer.transform.localPosition = new Vector3(-offset, 0f , 0f);
	}
	#endregion
	#endregion
}
