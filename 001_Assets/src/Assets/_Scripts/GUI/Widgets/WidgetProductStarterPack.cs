/*
 * Fills a starter pack widget from its first gift. Slot 0 shows the total premium currency, the
 * gift amount plus Product.Amount, with the icon of a premium currency product. Each gifted
 * power-up fills the next slot with its single-variant product's icon and the gifted count. The
 * widget hides if the product is missing, has no gifts, or any power-up has no product.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetProductStarterPack : WidgetProductIAP
{
	#region Exposed to Inspector
	[SerializeField] private UILabel m_label_price_bubble = null;

	[SerializeField] private Transform[] m_widgets_attach		= null;
	[SerializeField] private UILabel[] m_labels_amount			= null;
	#endregion

	#region Interface
	public override void refresh()
	{	
		if(Product == null || Product.Gifts.Length == 0)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
		
		GiftWithPurchase gift = Product.Gifts[0];
		ResourceID resource_id = null;
		int premium_currency = gift.get_amount(PlayerResourceType.CurrencyPremium) + Product.Amount;
		
		// The last qualifying product in array order wins: for amounts 100, 500, 1200 and a total
		// of 600, the 500 product's icon is used; if none qualifies, resource_id stays null.
		for(int i = 0; i < MonoBehaviourSingleton<ProductManager>.Instance.ProductsIAPCurrencyPremium.Length; i++)
		{
			if(premium_currency >= MonoBehaviourSingleton<ProductManager>.Instance.ProductsIAPCurrencyPremium[i].Amount)
			{
				resource_id = MonoBehaviourSingleton<ProductManager>.Instance.ProductsIAPCurrencyPremium[i].WidgetID;
			}
		}
		
		UIHelper.attach_widget(resource_id, m_widgets_attach[0]);
		m_labels_amount[0].text = premium_currency.ToString("N0");
		
		List<PlayerResourceChangeData> power_ups = gift.PowerUps;
		
		for(int i = 0; i < power_ups.Count; i++)
		{
			ProductStandardPlayerResource power_up_product = MonoBehaviourSingleton<ProductManager>.Instance.get_product(power_ups[i].PlayerResourceType, ProductStandardPlayerResource.Variant.One);
			
			if(power_up_product == null)
			{
				NGUITools.SetActive(gameObject, false);
				return;
			}
			
			// Slots are offset by one because slot 0 holds the currency, so both arrays need one
			// more element than there are power-ups.
			UIHelper.attach_widget(power_up_product.WidgetID, m_widgets_attach[i + 1]);
			m_labels_amount[i + 1].text = power_ups[i].ChangeAmount.ToString("N0");
		}
		
		base.refresh();
	}
	#endregion
	
	#region Internal Logic
	protected override void set_price_text()
	{
		base.set_price_text();

		// Runs after the base has written m_label_price; if the base returned early, this copies
		// whatever text the label already had.
		m_label_price_bubble.text = m_label_price.text;
	}
	#endregion
}
