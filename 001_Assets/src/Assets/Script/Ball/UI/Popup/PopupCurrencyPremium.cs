/*
 * Premium-currency product popup. On show it picks at most one extra offer, tried in order: the
 * starter pack, then the max-lives purchase, then the m_display_tapjoy panel. Each later offer is
 * shown only when the earlier ones are hidden. Its product list is taken from ProductManager's
 * premium-currency list.
 */
using System;

using UnityEngine;

public class PopupCurrencyPremium : PopupProducts
{
	#region Member Variables
	
	[SerializeField] private GameObject m_display_tapjoy;
	
	[SerializeField] private UILabel m_lives_max_label_description;
	[SerializeField] private UILabel m_lives_max_label_current;
	[SerializeField] private UILabel m_lives_max_label_new;
	
	[SerializeField] private WidgetProductIAP m_lives_max_iap;
	
	[SerializeField] private WidgetProductIAP m_starter_pack;
	
	#endregion
	
	#region Event Methods
	
	public override void on_tapjoy_click()
	{
		// Closes this popup before the base click handling runs.
		dismiss();
		base.on_tapjoy_click();
	}
	
	#endregion

	#region PopupBase Methods
	
	protected override void on_show_start()
	{
		base.on_show_start();
		
		// The starter pack needs to be available and the progression index must reach the A/B
		// threshold; for example, with a threshold of 10, index 9 hides it and index 10 shows it.
		bool starter_pack_display = StarterPack.IsAvailable && (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex >= ABVariables.STARTER_POPUP_CURRENCY_PREMIUM_RPI.Value);
		
		NGUITools.SetActive(m_starter_pack, starter_pack_display);
		if (starter_pack_display)
		{
			m_starter_pack.populate(StarterPack.Product);
		}
		
		// The max-lives offer gives way to the starter pack even when it is available.
		bool lives_max_iap_display = LivesMaxIAP.IsAvailable && !starter_pack_display;
		
		NGUITools.SetActive(m_lives_max_iap, lives_max_iap_display);
		if (lives_max_iap_display)
		{
			m_lives_max_iap.populate(LivesMaxIAP.Product);
			
			m_lives_max_label_current.text = ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value.ToString();
			// The offer doubles the configured maximum; for example, a maximum of 5 displays 5 and
			// 10.
			m_lives_max_label_new.text = (ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value * 2).ToString();
			m_lives_max_label_description.text = string.Format("Double Your Max Lives From {0} to {1}!", m_lives_max_label_current.text, m_lives_max_label_new.text);
		}
		
		// The last panel needs its own progression threshold and appears only when neither offer
		// above is shown.
		bool tapjoy_display = (MonoBehaviourSingleton<LevelManager>.Instance.CurrentProgressionIndex >= ABVariables.TAPJOY_REQUIRED_PROGRESSION_INDEX.Value) && !starter_pack_display && !lives_max_iap_display;
		NGUITools.SetActive(m_display_tapjoy, tapjoy_display);
	}


	protected override void fetch_products()
	{
		m_products = MonoBehaviourSingleton<ProductManager>.Instance.ProductsIAPCurrencyPremium;
	}
	
	#endregion
}
