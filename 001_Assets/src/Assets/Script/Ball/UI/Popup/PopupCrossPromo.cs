/*
 * Popup that shows the cross-promotion image with decline and download buttons. Both buttons
 * dismiss first; when the device is offline, download opens the no-internet popup instead.
 */
using UnityEngine;

public class PopupCrossPromo : PopupBase
{
	#region Member Variables
	
	[SerializeField] private UITexture m_cross_promo_texture;
	
	#endregion
	
	#region Event Methods
	
	public void on_decline_click()
	{
		dismiss();
		CrossPromo.decline();
	}
	
	
	public void on_download_click()
	{
		dismiss();
		
		if (NetworkStateManager.isConnected)
		{
			CrossPromo.download();
		}
		else
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
		}
	}
	
	#endregion
	
	#region PopupBase Methods
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		m_cross_promo_texture.mainTexture = CrossPromo.PopupTexture;
		// Sizes the widget to match the assigned texture.
		m_cross_promo_texture.MakePixelPerfect();
	}
	#endregion
}
