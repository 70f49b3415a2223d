/*
 * Links products to store offers through IAPHelper: subclasses supply offer, sale and consumable
 * key names, and the offer, price, sale state and amount are resolved from them on every access. A
 * purchase takes two steps: finalize_purchase only starts the store purchase, and the base
 * bookkeeping runs later when IAPHelper reports success for this product's offer, so setup must
 * run first to register that listener.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public abstract class ProductIAP : ProductBase
{
	protected const string OFFER_ID_TEMPLATE = "{0}Variant{1}";
	protected const string OFFER_ID_PACK_TEMPLATE = "{0}{1}";
	protected const string OFFER_ID_SALE_TEMPLATE = "{0}Sale{1}";
	
	public string DisplayPrice{ get{ return this.Offer.Price; } }

	public IAPOffer Offer{ get{ return IAPHelper.get_offer(this.OfferName, this.SaleName); } }
	public override bool IsOnSale{ get{ return IAPHelper.is_on_sale(this.OfferName, this.SaleName); } }
	
	//Returns -1 if this product is unavailable, which is externally checked for...
	public virtual int Amount
	{
		get
		{
			if(this.Offer == null) return 0;
			
			Dictionary<string, int> amount_table = this.Offer.consumable_info;
			int amount = 0;
			// A missing key still counts as available with amount 0 when the offer carries
			// entitlements; without entitlements -1 marks the product unavailable, and a missing
			// offer yields 0.
			if(!amount_table.TryGetValue(this.OfferKey, out amount) && !this.Offer.has_entitlements()) return -1;
			
			return (amount);
		}
	}
	
	public virtual float Appraisal
	{
		get
		{
			// Values the product in money as its amount times the per-unit price of premium
			// variant One, plus each gift's own appraisal.
			float appraisal = this.Amount * MonoBehaviourSingleton<ProductManager>.Instance.calculate_price_per_currency_premium();
			foreach(GiftWithPurchase gift in this.Gifts)
			{
				appraisal += gift.appraise();
			}
			return (appraisal);
		}
	}
	
	////////////////////
	/// IMPLEMENTED PROPERTIES
	//For override...
	public virtual PlayerResourceType PlayerResourceType{ get{ return PlayerResourceType.Invalid; } }
	////////////////////

	//////////
	/// IMPLEMENTED ABSTRACT PROPERYIES
	/// Override these...
	protected abstract string OfferKey{ get; }
	protected abstract string OfferName{ get; }
	protected abstract string SaleName{ get; }
	//////////
	/// OVERRIDDEN METHODS
	//////////
	public override void setup()
	{
		base.setup();

		// Each call adds one more subscription to the static event, so a second setup would
		// finalize each purchase twice.
		IAPHelper.on_purchase_successful_event += this.on_purchase_successful_listener;
		
		//ADDITIONAL GIFT
		ABVariableInt gift_amount_var = System.Array.Find(ABVariables.IAP_EXTRA_GIFT_AMOUNTS, delegate(ABVariableInt x){ return x.Name.EndsWith(this.OfferName); });
		// The extra gift comes from the first AB variable whose name ends with OfferName and is
		// added only to the first gift component.
		if(gift_amount_var != null && gift_amount_var.Value > 0)
		{
			if(this.Gifts.Length == 0) return;
			this.Gifts[0].add_amount(this.PlayerResourceType, gift_amount_var.Value);
		}
	}
	
	public override void finalize_purchase()
	{
		this.Offer.purchase(null);
		//After the purchase handshake is complete, the invoked offer will succeed. We'll complete the purchase in the callback for that...
	}
	
	public float get_percent_free()
	{
		if(!this.IsOnSale) return 0f;
		
		IAPOffer sale_offer = IAPHelper.get_offer(this.SaleName, null);
		if(sale_offer == null) return 0f;
		IAPOffer offer = IAPHelper.get_offer(this.OfferName, null);
		if(offer == null) return 0f;
		
		int free;
		if(!sale_offer.consumable_info.TryGetValue(this.OfferKey, out free)) return 0f;
		int normal;
		if(!offer.consumable_info.TryGetValue(this.OfferKey, out normal)) return 0f;
		
		// Integer difference, then float division: 150 on sale against 100 normally gives (150 -
		// 100) / 100 = 0.5.
		return ((free - normal) / (float)normal);
	}

	//////////
	/// LISTENERS
	//////////
	private void on_purchase_successful_listener(IAPOffer offer)
	{
		// Success events for other offers are ignored; the comparison is against the offer
		// resolved right now from OfferName and SaleName.
		if(offer != this.Offer) return;
		
		this.on_purchase_successful();
	}
	
	//Override this instead of listening to the Static IAPHelper event directly.
	protected virtual void on_purchase_successful()
	{
		base.finalize_purchase();
	}
}
