/*
 * Confirms a purchase and plays resource flyoffs for what was bought. Each show overload records
 * the product, derives the resource type and amount, and populates the matching product widget.
 * on_show_start then plays the flyoffs while input is blocked.
 */
using System;
using UnityEngine;

public class PopupPurchaseSuccessful : PopupBase
{
	// Methods
	public void show(ProductIAP product)
	{
		m_product_iap = product;
		m_product_player_resource = null;

		if (product is ProductIAPCurrencyPremium)
		{
			m_player_resource_type = PlayerResourceType.CurrencyPremium;
			m_amount = (m_product_iap as ProductIAPCurrencyPremium).Amount;
			// Gifts that include premium currency add to the shown amount; for example, a 100-unit
			// pack with a 20-unit gift shows 120.
			Array.ForEach(m_product_iap.Gifts, x => { m_amount += x.get_amount(m_player_resource_type); });
		}
		else if (product is ProductIAPLivesMax)
		{
			m_player_resource_type = PlayerResourceType.Lives;
			// A max-lives purchase shows the full lives cap as the amount.
			m_amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount_max(PlayerResourceType.Lives);
		}

		m_widget_product_iap.populate(m_product_iap);
		show();
	}

	public void show(ProductStandardPlayerResource product)
	{
		m_product_iap = null;
		m_product_player_resource = product;
		m_player_resource_type = product.Amount.PlayerResourceType;
		// The amount comes straight from the product's change amount for its resource type.
		m_amount = product.Amount.ChangeAmount;

		if (m_product_iap != null)
		{
			Array.ForEach(m_product_iap.Gifts, x => { m_amount += x.get_amount(m_player_resource_type); });
		}

		m_widget_product_player_resource.populate(m_product_player_resource);
		show();
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		// With no resource type set, no flyoffs play and input is not blocked.
		if (m_player_resource_type == PlayerResourceType.Invalid)
		{
			return;
		}

		disable_input(this);
		// Flyoffs start after the show tweens' duration, and the returned threshold sets how long
		// input stays disabled.
		float thresholdSeconds = MonoBehaviourSingleton<FlyoffManager>.Instance.show_popup_resource_flyoffs(this, m_player_resource_type, m_amount, UIHelper.get_tween_duration(m_show_tweens), m_flyoff_origin);
		enable_input(this, thresholdSeconds);
	}

	// Variables
	[SerializeField] private WidgetProductIAP m_widget_product_iap;
	[SerializeField] private WidgetProductPlayerResource m_widget_product_player_resource;
	[SerializeField] private Transform m_flyoff_origin;
	private ProductIAP m_product_iap;
	private ProductStandardPlayerResource m_product_player_resource;
	private int m_amount;
	private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;
}
