// Stand-in for the studio's in-app purchase library: one store offer (an SKU) with its display price and what it
// grants. Offers belong to IAPManager, which builds them for the game's product names; a purchase goes through
// IAPManager and answers failed (unpaid) unless a test allowed the next one.
using System.Collections.Generic;

public class IAPOffer
{
	#region Member Variables

	private IAPManager m_manager;

	#endregion

	#region Properties

	public string Sku { get; private set; }

	// The store's localized price text.
	public string Price { get; private set; }

	// Consumable name ("CurrencyPremium", "MaxLives") -> amount granted by one purchase.
	public Dictionary<string, int> consumable_info { get; private set; }

	// The regular offer this one replaces while a sale is active, or null for a regular offer.
	public IAPOffer RegularOffer { get; private set; }

	public bool OfferEnabled { get { return m_manager.is_offer_enabled(this); } }

	#endregion

	public IAPOffer(IAPManager manager, string sku, string price, string consumable_name, int consumable_amount, IAPOffer regular_offer)
	{
		m_manager = manager;
		Sku = sku;
		Price = price;
		consumable_info = new Dictionary<string, int>();
		consumable_info[consumable_name] = consumable_amount;
		RegularOffer = regular_offer;
	}

	#region Interface

	// Whether the offer unlocks something permanent (restorable): every offer of this catalogue grants consumables only.
	public bool has_entitlements()
	{
		return false;
	}

	public void purchase(object developer_payload)
	{
		m_manager.purchase(this);
	}

	#endregion
}
