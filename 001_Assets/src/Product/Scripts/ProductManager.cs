/*
 * Scene singleton that gathers every product component beneath it, sets each one up and sorts the
 * groups by weight, then answers queries by type, variant and availability. It also keeps global
 * purchase flags and a count of premium sales that ended without a premium purchase, updated from
 * the static sale start and end events and from ProductBase.on_purchased_event. setup must run
 * before any query, because the product arrays stay null until then.
 */
using UnityEngine;

public class ProductManager : MonoBehaviourSingleton<ProductManager>
{
	public const string HAS_PURCHASED_IAP_SAVE_KEY = "ProductManager::HasPurchasedIAP";
	public const string HAS_PURCHASED_LIVES_MAX_IAP_SAVE_KEY = "ProductManager::HasPurchasedMaxLivesIAP";
	private const string NUM_SALES_IGNORED_SAVE_KEY = "ProductManager::NumSalesIgnored";
	private const string UTILIZED_LAST_SALE_SAVE_KEY = "ProductManager::UtilizedLastSale";
	
	/// <summary>
	/// Filled by setup from child components and sorted by weight there; the filtering properties
	/// below return new arrays rather than these.
	/// </summary>
	private ProductStandardPlayerResource[] m_products_standard_player_resource;
	private ProductIAPCurrencyPremium[] m_products_iap_currency_premium;
	private ProductIAPLivesMax[] m_products_iap_lives_max;

	//////////
	/// PROPERTIES
	//////////
	public int NumSalesIgnored
	{
		get{ return SaveSystem.get_int(NUM_SALES_IGNORED_SAVE_KEY, 0); }
		private set{ SaveSystem.set_int(NUM_SALES_IGNORED_SAVE_KEY, value); }
	}
	
	public bool UtilizedLastSale
	{
		get{ return SaveSystem.get_bool(UTILIZED_LAST_SALE_SAVE_KEY, false); }
		private set{ SaveSystem.set_bool(UTILIZED_LAST_SALE_SAVE_KEY, value); }
	}
	
	public bool HasPurchasedProductIAP
	{
		get{ return SaveSystem.get_bool(HAS_PURCHASED_IAP_SAVE_KEY, false); }
		private set{ SaveSystem.set_bool(HAS_PURCHASED_IAP_SAVE_KEY, value); }
	}
	
	public bool HasPurchasedMaxLivesIAP
	{
		get{ return SaveSystem.get_bool(HAS_PURCHASED_LIVES_MAX_IAP_SAVE_KEY, false); }
		private set{ SaveSystem.set_bool(HAS_PURCHASED_LIVES_MAX_IAP_SAVE_KEY, value); }
	}
	
	public ProductStandardPlayerResource[] ProductsStandardPowerUp
	{
		// Both filters depend on the declaration order of PlayerResourceType: power-ups are the
		// types after Lives_Max, and currency and lives are those before PowerUpInvalid.
		get{ return System.Array.FindAll(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ return x.Amount.PlayerResourceType > PlayerResourceType.Lives_Max; }); }
	}
	
	public ProductStandardPlayerResource[] ProductsStandardCurrencyLives
	{
		get{ return System.Array.FindAll(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ return x.Amount.PlayerResourceType < PlayerResourceType.PowerUpInvalid; }); }
	}
	
	public ProductIAPCurrencyPremium[] ProductsIAPCurrencyPremium
	{
		// Plain variants are those below PackOne; IsAvailable also applies the AB swap between
		// variants One and Seven.
		get{ return System.Array.FindAll(m_products_iap_currency_premium, delegate(ProductIAPCurrencyPremium x){ return (x.ProductVariant < ProductIAPCurrencyPremium.Variant.PackOne && x.IsAvailable); }); }
	}
	
	public ProductIAPCurrencyPremium[] ProductsIAPCurrencyPremiumPack
	{
		get{ return System.Array.FindAll(m_products_iap_currency_premium, delegate(ProductIAPCurrencyPremium x){ return (x.ProductVariant >= ProductIAPCurrencyPremium.Variant.PackOne && x.IsAvailable); }); }
	}
	
	public ProductIAPCurrencyPremium[] ProductsIAPCurrencyPremiumOnSale
	{
		get{ return System.Array.FindAll(m_products_iap_currency_premium, delegate(ProductIAPCurrencyPremium x){ return (x.IsOnSale && x.IsAvailable); }); }
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_reset_purchase_history()
	{
		this.NumSalesIgnored = 0;
		this.UtilizedLastSale = false;
		this.HasPurchasedProductIAP = false;
		this.HasPurchasedMaxLivesIAP = false;
		
		// Resets each product's own save keys as well, so all history reads as never purchased.
		System.Array.ForEach(m_products_iap_lives_max, delegate(ProductIAPLivesMax x){ x.debug_reset_purchase_history(); });
		System.Array.ForEach(m_products_iap_currency_premium, delegate(ProductIAPCurrencyPremium x){ x.debug_reset_purchase_history(); });
		System.Array.ForEach(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ x.debug_reset_purchase_history(); });
	}

	//////////
	/// SETUP
	//////////
	public void setup()
	{
		m_products_standard_player_resource = this.GetComponentsInChildren<ProductStandardPlayerResource>();
		m_products_iap_currency_premium = this.GetComponentsInChildren<ProductIAPCurrencyPremium>();
		m_products_iap_lives_max = this.GetComponentsInChildren<ProductIAPLivesMax>();
		
		System.Array.ForEach(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ x.setup(); });
		
		foreach(ProductIAPCurrencyPremium product in m_products_iap_currency_premium)
		{
			product.setup();
			// The flags are only raised here, from counts already saved, so an earlier purchase is
			// recognized on a fresh launch; nothing in setup lowers them.
			if(product.NumPurchases > 0) this.HasPurchasedProductIAP = true;
		}
		
		foreach(ProductIAPLivesMax product in m_products_iap_lives_max)
		{
			product.setup();
			if(product.NumPurchases > 0)
			{
				this.HasPurchasedProductIAP = true;
				this.HasPurchasedMaxLivesIAP = true;
			}
		}
		
		// Sorting after setup means later lookups and get_last_product_purchased go through the
		// products in weight order.
		SortingHelper.sort(m_products_standard_player_resource, SortType.Weight, true);
		SortingHelper.sort(m_products_iap_currency_premium, SortType.Weight, true);
		SortingHelper.sort(m_products_iap_lives_max, SortType.Weight, true);
		
		StarterPack.setup();
		LivesMaxIAP.setup();
		
		// Each subscription adds another handler, so setup is meant to run once.
		SaleCurrencyPremiumBase.on_currency_premium_sale_started_event += this.on_currency_premium_sale_started_listener;
		SaleCurrencyPremiumBase.on_currency_premium_sale_ended_event += this.on_currency_premium_sale_ended_listener;
		ProductBase.on_purchased_event += this.on_product_purchased_listener;
	}
	
	//////////
	/// METHODS
	//////////
	public int num_purchases<T>() where T : ProductBase
	{
		int count = 0;
		ProductBase[] products = null;
		// Derived-type arrays are assigned to ProductBase[] through array covariance; any other T
		// leaves products null, and the result is 0.
		if(typeof(T) == typeof(ProductStandardPlayerResource)) products = m_products_standard_player_resource;
		else if(typeof(T) == typeof(ProductIAPCurrencyPremium)) products = m_products_iap_currency_premium;
		else if(typeof(T) == typeof(ProductIAPLivesMax)) products = m_products_iap_lives_max;
		if(products != null)
		{
			foreach(ProductBase product in products)
			{
				count += product.NumPurchases;
			}
		}
		return (count);
	}
	
	public ProductStandardPlayerResource get_product(PlayerResourceType resource_type, ProductStandardPlayerResource.Variant variant)
	{
		// Array.Find returns the first match in weight order, or null when none matches.
		return (System.Array.Find(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ return (x.Amount.PlayerResourceType == resource_type && x.ProductVariant == variant); }));
	}
	
	public ProductStandardPlayerResource[] get_products(PlayerResourceType resource_type)
	{
		return (System.Array.FindAll(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ return (x.Amount.PlayerResourceType == resource_type); }));
	}
	
	public ProductStandardPlayerResource[] get_products(PowerUpBase power_up)
	{
		return (System.Array.FindAll(m_products_standard_player_resource, delegate(ProductStandardPlayerResource x){ return (x.Amount.PlayerResourceType == power_up.PlayerResourceType); }));
	}
	
	public ProductIAPCurrencyPremium get_product(ProductIAPCurrencyPremium.Variant variant)
	{
		return (System.Array.Find(m_products_iap_currency_premium, delegate(ProductIAPCurrencyPremium x){ return (x.ProductVariant == variant); }));
	}
	
	public ProductIAPLivesMax get_product(ProductIAPLivesMax.Variant variant)
	{
		return (System.Array.Find(m_products_iap_lives_max, delegate(ProductIAPLivesMax x){ return (x.ProductVariant == variant); }));
	}
	
	public float calculate_price_per_currency_premium()
	{
		// Variant One is the reference product for valuing premium currency.
		ProductIAPCurrencyPremium product = this.get_product(ProductIAPCurrencyPremium.Variant.One);
		return (this.calculate_price_per_product_iap(product));
	}
	
	private float calculate_price_per_product_iap(ProductIAP product)
	{
		// The zero check keeps the divisions below from dividing by zero.
		if(product == null || product.Amount == 0) return 0f;
		
		if(Application.isEditor)
		{
			// The editor has no store price, so a fixed 1.99 is used: 100 units would give 0.0199
			// per unit.
			return (1.99f / product.Amount);
		}
		float price;
		// A display price that float.TryParse rejects, such as one carrying a currency symbol,
		// yields 0.
		if(!float.TryParse(product.DisplayPrice, out price)) return 0f;
		return (price / product.Amount);
	}
	
	// given a T that inherits from ProductBase (either ProductIAPCurrencyPremium or ProductIAPLivesMax)
	// return the last product that was purchased (as determined by the purchase date)
	public T get_last_product_purchased<T>() where T : ProductBase
	{
		T[] all_products = this.get_products<T>();
		
		T last_product_purchased = null;
		foreach (T product in all_products)
		{
			// The strict greater-than keeps the earlier product when two dates are equal.
			if (last_product_purchased == null || product.LastPurchaseDate > last_product_purchased.LastPurchaseDate)
				last_product_purchased = product;
		}
		
		// A winner still at the default DateTime has never been bought, so null is returned
		// instead of an unpurchased product.
		if (last_product_purchased == null || last_product_purchased.LastPurchaseDate.Equals(new System.DateTime()))
			return null;
		
		return last_product_purchased;
	}
	
	// given a T that inherits from ProductBase (either ProductIAPCurrencyPremium or ProductIAPLivesMax)
	// return all products corresponding to the template (array of ProductIAPCurrencyPremium or array of ProductIAPLivesMax)
	private T[] get_products<T>() where T : ProductBase
	{
		if (typeof(T) == typeof(ProductStandardPlayerResource))
			return m_products_standard_player_resource as T[];
		if(typeof(T) == typeof(ProductIAPCurrencyPremium))
			return m_products_iap_currency_premium as T[];
		if(typeof(T) == typeof(ProductIAPLivesMax))
			return m_products_iap_lives_max as T[];
		return null;
	}
	
	//////////
	/// LISTENERS
	//////////
	private void on_currency_premium_sale_started_listener()
	{
		this.UtilizedLastSale = false;
	}
	
	private void on_currency_premium_sale_ended_listener()
	{
		// Three sales ending in a row with no premium purchase during them leave the count at 3;
		// one utilized sale resets it to 0.
		if(!this.UtilizedLastSale) this.NumSalesIgnored++;
		else this.NumSalesIgnored = 0;
	}
	
	public void on_product_purchased_listener(ProductBase product)
	{
		// Max-lives purchases set both flags and skip the sale tracking below.
		if (product is ProductIAPLivesMax)
		{
			this.HasPurchasedProductIAP = true;
			this.HasPurchasedMaxLivesIAP = true;
			return;
		}
		
		ProductIAPCurrencyPremium premium_product = (product as ProductIAPCurrencyPremium);
		if(premium_product == null) return;
		this.HasPurchasedProductIAP = true;
		// Only a premium purchase made while a sale is active marks that sale as used; standard
		// products drop out at the null check above.
		if(IAPHelper.IsSaleActive)
		{
			this.NumSalesIgnored = 0;
			this.UtilizedLastSale = true;
		}
	}
	
	private void Awake()
	{
		// Registers this component as the shared instance reached through ProductManager.Instance.
		ProductManager.Instance = this;
	}
}
