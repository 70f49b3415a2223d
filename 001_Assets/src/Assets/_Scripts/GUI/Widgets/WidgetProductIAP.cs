/*
 * Displays an in-app purchase product and runs its purchase flow. It shows the product amount plus
 * any gift bonuses, a sale label with the percent free, and the price and appraisal text. A click
 * first checks for a network connection and for overflow of the player's resource. It then
 * subscribes to the IAPHelper events, calls purchase() and raises on_purchase_click_event. The
 * IAPHelper listeners lock or unlock the parent UI's input and unsubscribe once the purchase fails
 * or succeeds.
 */
using UnityEngine;

public class WidgetProductIAP : WidgetProductBase
{
	#region Exposed to Inspector
	[SerializeField] private UILabel m_label_appraisal		= null;
	#endregion
	
	#region Events
	public static event System.Action<WidgetProductIAP> on_purchase_click_event = null;
	#endregion

	#region Properties
	public ProductIAP Product
	{
		get
		{
			return Data as ProductIAP;
		}
	}
	#endregion

	#region Interface
	public override void refresh()
	{
		// Data that is null or not a ProductIAP hides the widget and skips base.refresh.
		if(Product == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}
	

		if(m_label_amount != null)
		{
			int amount = Product.Amount;
			
			// Gift amounts for the product's resource type are added to the base amount, so Amount
			// 1000 plus a 200 gift shows "1,200".
			foreach(GiftWithPurchase gift in Product.Gifts)
			{
				amount += gift.get_amount(Product.PlayerResourceType);
			}

			m_label_amount.text = amount.ToString("N0");
		}

		if(m_display_sale != null)
		{
			NGUITools.SetActive(m_display_sale, Product.IsOnSale);

			// Every label under the sale display gets the same percent-free text.
			UILabel[] labels = m_display_sale.GetComponentsInChildren<UILabel>();
			string percent_text = StringDefinitions.build_percent_free(Product.get_percent_free());
			
			foreach(UILabel label in labels)
			{
				label.text = percent_text;
			}
		}
		
		base.refresh();
	}

	public override void on_purchase_click()
	{
		if(!NetworkStateManager.isConnected)
		{
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupNoInternet>().show();
		}
		else if(MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(Product.PlayerResourceType) > (int.MaxValue - Product.Amount))
		{
			string message = string.Format("You've maxed your resource!\n\n{0}", StringDefinitions.DESCRIPTIONS_PLAYER_RESOURCE[PlayerResourceType.CurrencyPremium]);
			MonoBehaviourSingleton<PopupManager>.Instance.get<PopupGenericMessage>().show("Error", message);
		}
		else
		{
			// Listeners are attached before purchase() so that IAPHelper events raised during the
			// purchase are caught.
			add_listeners();
			purchase();
			
			if(on_purchase_click_event != null)
			{
				on_purchase_click_event(this);
			}
		}
	}
	#endregion
	
	#region Internal Logic
	protected override void set_price_text()
	{	
		if(Product == null)
		{
			return;
		}
		
		if(m_label_price != null)
		{
			m_label_price.text = Application.isEditor ? "$00.00" : Product.DisplayPrice;
		}
		
		if(m_label_appraisal == null)
		{
			return;
		}
		
		// The currency symbol is everything before the first digit, so "$4.99" gives "$". A price
		// with no digit makes IndexOfAny return -1, which clamps to 0 and gives an empty symbol.
		int start_index = Mathf.Max(0, m_label_price.text.IndexOfAny("0123456789".ToCharArray()));
		string symbol = m_label_price.text.Substring(0, start_index);
		
		// The appraisal is rounded up to a whole number and then shown with two decimals, so 12.3
		// becomes "13.00".
		m_label_appraisal.text = symbol + Mathf.Ceil(Product.Appraisal).ToString("0.00");
	}

	private void add_listeners()
	{
		// Removing the handlers first keeps each one subscribed at most once, because the
		// initiated listener calls this method again.
		remove_listeners();
		
		IAPHelper.on_purchase_failed_event += on_purchase_failed_listener;
		IAPHelper.on_purchase_initiated_event += on_purchase_initiated_listener;
		IAPHelper.on_purchase_successful_event += on_purchase_successful_listener;
	}
	
	private void remove_listeners()
	{
		IAPHelper.on_purchase_failed_event -= on_purchase_failed_listener;
		IAPHelper.on_purchase_initiated_event -= on_purchase_initiated_listener;
		IAPHelper.on_purchase_successful_event -= on_purchase_successful_listener;
	}
	
	private void on_purchase_failed_listener(string sku)
	{
		remove_listeners();
		m_parent_ui.enable_input(this);		
	}
	
	private void on_purchase_initiated_listener(string sku)
	{
		add_listeners();
		m_parent_ui.disable_input(this);
	}
	
	private void on_purchase_successful_listener(IAPOffer offer)
	{
		remove_listeners();
		m_parent_ui.enable_input(this);
		m_parent_ui.dismiss();
		
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPurchaseSuccessful>().show(Product);
	}
	
	private void on_initialized_listener()
	{
		// The handler unsubscribes itself, so it runs once per initialization.
		IAPHelper.on_initialized_event -= on_initialized_listener;
		set_price_text();
	}

	private void Awake()
	{
		// Only when the plugin is not yet initialized does the widget wait for the event that sets
		// its price text.
		if(!IAPHelper.PluginInitialized)
		{
			IAPHelper.on_initialized_event += on_initialized_listener;
		}
	}
	#endregion
}
