/*
 * Base for every shop product: holds its inspector-set sorting and badge data, lazily collects
 * GiftWithPurchase components from the same object, and keeps per-product purchase history in
 * SaveSystem under keys built from the object's ToString. finalize_purchase completes a purchase:
 * it activates the gifts, bumps the sale or non-sale counter and date from Main.LastConfirmedDate,
 * then raises the static on_purchased_event that ProductManager listens to.
 */
using UnityEngine;

public abstract class ProductBase : MonoBehaviour, ISortable
{
	[SerializeField]
	private ResourceID m_widget_id;
	[SerializeField]
	private string m_display_name;
	[SerializeField]
	private int m_sort_weight;
	[SerializeField]
	private bool m_best_deal;
	[SerializeField]
	private bool m_most_popular;
	
	private GiftWithPurchase[] m_gifts;
	
	/// <summary>
	/// A plain static delegate field rather than an event, so subscribers must use +=; a plain
	/// assignment would drop every other listener.
	/// </summary>
	public static System.Action<ProductBase> on_purchased_event = null;

	//////////
	/// IMPLEMENTATIONS
	//////////
	// ISortable Implementation
	public ResourceID WidgetID{ get{ return m_widget_id; } }
	public virtual string DisplayName{ get{ return m_display_name; } }
	public bool BestDeal{ get{ return m_best_deal; } }
	public bool MostPopular{ get{ return m_most_popular; } }
	public int SortWeight{ get{ return m_sort_weight; } }
	
	//////////
	/// PROPERTIES
	//////////
	public string ObjectName{ get{ return this.ToString(); } }

	public int NumPurchasesNoSale
	{
		get{ return SaveSystem.get_int(NumPurchasesNoSaleSaveKey, 0); }
		private set{ SaveSystem.set_int(NumPurchasesNoSaleSaveKey, value); }
	}
	public int NumPurchasesSale
	{
		get{ return SaveSystem.get_int(NumPurchasesSaleSaveKey, 0); }
		private set{ SaveSystem.set_int(NumPurchasesSaleSaveKey, value); }
	}

	public System.DateTime LastPurchaseDateNoSale
	{
		get{ return SaveSystem.get_date(LastPurchaseDateNoSaleSaveKey, new System.DateTime()); }
		private set{ SaveSystem.set_date(LastPurchaseDateNoSaleSaveKey, value); }
	}
	public System.DateTime LastPurchaseDateSale
	{
		get{ return SaveSystem.get_date(LastPurchaseDateSaleSaveKey, new System.DateTime()); }
		private set{ SaveSystem.set_date(LastPurchaseDateSaleSaveKey, value); }
	}
	
	/// <summary>
	/// Sale and non-sale histories are stored separately; these two properties merge them, taking
	/// the later date, so a default DateTime means no purchase at all.
	/// </summary>
	public int NumPurchases{ get{ return this.NumPurchasesNoSale + this.NumPurchasesSale; } }
	
	public System.DateTime LastPurchaseDate
	{
		get
		{
			return (this.LastPurchaseDateNoSale > this.LastPurchaseDateSale ? this.LastPurchaseDateNoSale : this.LastPurchaseDateSale);
		}
	}
	
	public GiftWithPurchase[] Gifts
	{
		get
		{
			// The lookup happens once and is cached; GiftWithPurchase components added after the
			// first access are not seen.
			if(m_gifts == null)
			{
				m_gifts = this.GetComponents<GiftWithPurchase>();
			}
			return m_gifts;
		}
	}
	
	public virtual bool IsOnSale{ get{ return false; } }
	
	/// <summary>
	/// Keys depend on ToString, so renaming the object changes every key and the history restarts
	/// from zero; an ObjectName of X yields X::NumPurchases.
	/// </summary>
	private string NumPurchasesNoSaleSaveKey{ get{ return (this.ObjectName + "::NumPurchases"); } }
	private string NumPurchasesSaleSaveKey{ get{ return (this.ObjectName + "::NumPurchasesSale"); } }
	private string LastPurchaseDateNoSaleSaveKey{ get{ return (this.ObjectName + "::LastPurchaseDateNoSale"); } }
	private string LastPurchaseDateSaleSaveKey{ get{ return (this.ObjectName + "::LastPurchaseDateSale"); } }
	
	//////////
	/// METHODS
	//////////
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_reset_purchase_history()
	{
		// Writes the same defaults the getters fall back to, so the product reads as never
		// purchased.
		this.NumPurchasesNoSale = 0;
		this.NumPurchasesSale = 0;
		this.LastPurchaseDateNoSale = new System.DateTime();
		this.LastPurchaseDateSale = new System.DateTime();
	}	

	public static PlayerResourceSource get_shop_source(PlayerResourceChangeData change)
	{
		// Only premium currency changes count as shop purchases; every other resource type maps to
		// Invalid.
		if(change.PlayerResourceType == PlayerResourceType.CurrencyPremium) return PlayerResourceSource.Shop;
		return PlayerResourceSource.Invalid;
	}
	
	public virtual void finalize_purchase()
	{
		foreach(GiftWithPurchase gift in this.Gifts)
		{
			gift.activate();
		}
		
		// IsOnSale is read at completion time, and that decides which counter and date receive
		// this purchase.
		if(this.IsOnSale)
		{
			this.NumPurchasesSale++;
			this.LastPurchaseDateSale = Main.LastConfirmedDate;
		}
		else
		{
			this.NumPurchasesNoSale++;
			this.LastPurchaseDateNoSale = Main.LastConfirmedDate;
		}
		
		if(on_purchased_event != null)
		{
			on_purchased_event(this);
		}
	}

	public virtual void setup(){}
}
