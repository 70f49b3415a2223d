/*
 * Wraps the IAPManager singleton behind static calls and static events. The first call that
 * touches IAPManagerInstance fetches IAPManager.Instance and subscribes the private listeners;
 * process_sales, restore_transactions, get_offer and is_on_sale all do this. Until one of them has
 * run, none of this class's events fire and neither status flag changes. Each listener records its
 * state where there is one, then forwards its arguments unchanged to subscribers of the matching
 * static event.
 */
using UnityEngine;

public static class IAPHelper {
	public static event System.Action on_initialized_event;
	public static event System.Action<IAPOffer> on_purchase_successful_event;
	public static event System.Action<string> on_purchase_failed_event;
	public static event System.Action<string> on_purchase_initiated_event;
	public static event System.Action<IIAPSale, IIAPSale> on_active_sale_changed_event;
	
	public static bool PluginInitialized { get; private set; }
	public static bool IsSaleActive { get; private set; }
	
	/// <summary>
	/// Cached manager. Whenever it compares equal to null, the getter fetches IAPManager.Instance
	/// again and subscribes the listeners to that object.
	/// </summary>
	private static IAPManager m_iap_manager_instance = null;
	private static IAPManager IAPManagerInstance {
		get {
			if (m_iap_manager_instance == null) {
				m_iap_manager_instance = IAPManager.Instance;
				init(m_iap_manager_instance);
			}
			return m_iap_manager_instance;
		}
	}
	
	private static void init(IAPManager iap_manager) {
		iap_manager.on_initialized_event += on_initialized_listener;
		iap_manager.on_purchase_successful_event += on_purchase_successful_listener;
		iap_manager.on_purchase_failed_event += on_purchase_failed_listener;
		iap_manager.on_purchase_initiated_event += on_purchase_initiated_listener;
		iap_manager.on_active_sale_changed_event += on_active_sale_changed_listener;
	}
	
	public static void process_sales() {
		IAPManagerInstance.process_sales();
	}
	
	public static void restore_transactions() {
		IAPManagerInstance.restore_transactions();
	}
	
	/// <summary>
	/// Returns null and logs an error when offer_name is unknown. A disabled offer is swapped for
	/// the override_name offer when one is given, e.g. a disabled "coins" offer with override
	/// "coins_sale" returns the "coins_sale" offer; that second offer is not checked for existence
	/// or for being enabled.
	/// </summary>
	public static IAPOffer get_offer(string offer_name, string override_name = null) {
		IAPOffer offer = IAPManagerInstance.get_offer_by_name(offer_name);
		if (offer == null) {
			Debug.LogError(string.Format("No offer for {0} in IAPManagerInstance", offer_name));
			return null;
		}
		if (!offer.OfferEnabled && !string.IsNullOrEmpty(override_name)) {
			offer = IAPManagerInstance.get_offer_by_name(override_name);
		}
		return offer;
	}
	
	/// <summary>
	/// True only when offer_name exists but is disabled, and sale_name exists and is enabled.
	/// </summary>
	public static bool is_on_sale(string offer_name, string sale_name) {
		IAPOffer offer = IAPManagerInstance.get_offer_by_name(offer_name);
		if (offer == null || offer.OfferEnabled) {
			return false;
		}
		offer = IAPManagerInstance.get_offer_by_name(sale_name);
		if (offer != null && offer.OfferEnabled) {
			return true;
		}
		return false;
	}
	
	private static void on_initialized_listener() {
		PluginInitialized = true;
		if (on_initialized_event != null) {
			on_initialized_event();
		}
	}
	
	private static void on_purchase_successful_listener(IAPOffer offer) {
		if (on_purchase_successful_event != null) {
			on_purchase_successful_event(offer);
		}
	}
	
	private static void on_purchase_failed_listener(string reason) {
		if (on_purchase_failed_event != null) {
			on_purchase_failed_event(reason);
		}
	}
	
	private static void on_purchase_initiated_listener(string sku) {
		if (on_purchase_initiated_event != null) {
			on_purchase_initiated_event(sku);
		}
	}
	
	private static void on_active_sale_changed_listener(IIAPSale old_sale, IIAPSale new_sale) {
		IsSaleActive = new_sale != null;
		if (on_active_sale_changed_event != null) {
			on_active_sale_changed_event(old_sale, new_sale);
		}
	}
}
