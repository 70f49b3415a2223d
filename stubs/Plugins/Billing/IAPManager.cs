// Stand-in for the studio's in-app purchase library (the store client behind IAPHelper). There is no store here:
// - the offers are this stand-in's own catalogue, built for the SKU names the ProductIAP* classes ask for
//   ("CurrencyPremiumVariantOne", "CurrencyPremiumSaleOne", "CurrencyPremiumPackOne", "MaxLivesOne", ...), each with a
//   price text and the consumable it grants; the real catalogue was store/server data that the project does not hold;
// - initialize connects at once and reports it on the next frame;
// - a purchase is reported initiated, then failed (unpaid) on the next frame. Only a test's own call,
//   IAPManager.allow_next_purchase_for_test, makes the next purchase succeed, and a paid purchase delivers the offer's
//   consumables that are player resources ("CurrencyPremium") to PlayerResourceManager before reporting success;
// - process_sales runs the game's [IAPSaleName] sales: the first that should activate becomes the active sale, and
//   while one is active the "...Sale..." offers replace their regular offers;
// - every offer is consumable, so restoring transactions finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
	#region Member Variables

	private const string CONSUMABLE_CURRENCY_PREMIUM = "CurrencyPremium";
	private const string CONSUMABLE_MAX_LIVES = "MaxLives";

	// Catalogue, by tier (Variant One = tier 1). Sale offers keep the regular price and grant half as much again.
	private static readonly float[] CURRENCY_PREMIUM_PRICES = { 0.99f, 4.99f, 9.99f, 19.99f, 49.99f, 99.99f, 1.99f };
	private static readonly int[] CURRENCY_PREMIUM_AMOUNTS = { 100, 550, 1200, 2500, 6500, 14000, 210 };
	private static readonly float[] CURRENCY_PREMIUM_PACK_PRICES = { 2.99f, 4.99f, 9.99f, 19.99f, 49.99f };
	private static readonly int[] CURRENCY_PREMIUM_PACK_AMOUNTS = { 300, 550, 1200, 2500, 6500 };
	private static readonly float[] MAX_LIVES_PRICES = { 0.99f, 1.99f, 2.99f, 3.99f, 4.99f, 5.99f };
	private static readonly int[] MAX_LIVES_AMOUNTS = { 1, 2, 3, 4, 5, 6 };

	private static IAPManager s_instance = null;
	private static bool s_next_purchase_succeeds = false;

	private Dictionary<string, IAPOffer> m_offers = new Dictionary<string, IAPOffer>();
	private List<IAPSale> m_sales = new List<IAPSale>();
	private IAPSale m_active_sale = null;
	private bool m_is_initialized = false;

	#endregion

	#region Events

	public event Action on_initialized_event;
	public event Action<IAPOffer> on_purchase_successful_event;
	public event Action<string> on_purchase_failed_event;
	public event Action<string> on_purchase_initiated_event;
	public event Action<IIAPSale, IIAPSale> on_active_sale_changed_event;

	#endregion

	#region Properties

	public static IAPManager Instance
	{
		get {
			if (s_instance == null) {
				GameObject manager_go = new GameObject("IAPManager");
				DontDestroyOnLoad(manager_go);
				s_instance = manager_go.AddComponent<IAPManager>();
			}
			return s_instance;
		}
	}

	#endregion

	#region Test Entry

	// Test-only: the next purchase is paid and succeeds. Nothing in the game calls this.
	public static void allow_next_purchase_for_test()
	{
		s_next_purchase_succeeds = true;
	}

	#endregion

	#region Interface

	public void initialize()
	{
		if (m_is_initialized) {
			return;
		}
		m_is_initialized = true;

		PluginCallbackQueue.post(() => {
			if (on_initialized_event != null) {
				on_initialized_event();
			}
		});
	}

	public IAPOffer get_offer_by_name(string name)
	{
		IAPOffer offer;
		if (string.IsNullOrEmpty(name) || !m_offers.TryGetValue(name, out offer)) {
			return null;
		}
		return offer;
	}

	public void process_sales()
	{
		IAPSale next_sale = m_sales.FirstOrDefault(x => x.should_activate());
		if (next_sale == m_active_sale) {
			return;
		}

		IAPSale old_sale = m_active_sale;
		if (old_sale != null) {
			old_sale.deactivate();
		}

		m_active_sale = next_sale;
		if (next_sale != null) {
			next_sale.activate();
		}

		if (on_active_sale_changed_event != null) {
			on_active_sale_changed_event(old_sale, next_sale);
		}
	}

	// Only entitlements are restored, and no offer here has any.
	public void restore_transactions()
	{
	}

	#endregion

	#region IAPOffer

	internal bool is_offer_enabled(IAPOffer offer)
	{
		bool is_sale_active = (m_active_sale != null);
		if (offer.RegularOffer != null) {
			return is_sale_active;
		}
		return !(is_sale_active && m_offers.Values.Any(x => x.RegularOffer == offer));
	}

	internal void purchase(IAPOffer offer)
	{
		if (on_purchase_initiated_event != null) {
			on_purchase_initiated_event(offer.Sku);
		}

		bool is_paid = s_next_purchase_succeeds;
		s_next_purchase_succeeds = false;

		PluginCallbackQueue.post(() => {
			if (is_paid) {
				deliver_consumables(offer);
				if (on_purchase_successful_event != null) {
					on_purchase_successful_event(offer);
				}
			} else if (on_purchase_failed_event != null) {
				on_purchase_failed_event(offer.Sku);
			}
		});
	}

	#endregion

	#region Internal

	// A paid purchase delivers the offer's consumables to the player's balance, as the store library did: the game's own
	// code only adds the products' extra gifts (GiftWithPurchase). "MaxLives" is not a balance: the game raises the maximum.
	private void deliver_consumables(IAPOffer offer)
	{
		foreach (KeyValuePair<string, int> consumable in offer.consumable_info) {
			PlayerResourceType resource_type;
			if (Enum.TryParse(consumable.Key, out resource_type) && Enum.IsDefined(typeof(PlayerResourceType), consumable.Key)) {
				MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(resource_type, consumable.Value, PlayerResourceSource.IAP);
			}
		}
	}

	private void build_offers()
	{
		string currency_premium = PlayerResourceType.CurrencyPremium.ToString();

		foreach (ProductIAPCurrencyPremium.Variant variant in Enum.GetValues(typeof(ProductIAPCurrencyPremium.Variant))) {
			bool is_pack = (variant >= ProductIAPCurrencyPremium.Variant.PackOne);
			int tier = is_pack ? ((int)variant - (int)ProductIAPCurrencyPremium.Variant.PackOne + 1) : (int)variant;

			if (is_pack) {
				if (tier >= 1 && tier <= CURRENCY_PREMIUM_PACK_PRICES.Length) {
					add_offer(currency_premium + variant, CURRENCY_PREMIUM_PACK_PRICES[tier - 1], CONSUMABLE_CURRENCY_PREMIUM, CURRENCY_PREMIUM_PACK_AMOUNTS[tier - 1], null);
				}
			} else if (tier >= 1 && tier <= CURRENCY_PREMIUM_PRICES.Length) {
				IAPOffer regular = add_offer(currency_premium + "Variant" + variant, CURRENCY_PREMIUM_PRICES[tier - 1], CONSUMABLE_CURRENCY_PREMIUM, CURRENCY_PREMIUM_AMOUNTS[tier - 1], null);
				add_offer(currency_premium + "Sale" + variant, CURRENCY_PREMIUM_PRICES[tier - 1], CONSUMABLE_CURRENCY_PREMIUM, CURRENCY_PREMIUM_AMOUNTS[tier - 1] * 3 / 2, regular);
			}
		}

		foreach (ProductIAPLivesMax.Variant variant in Enum.GetValues(typeof(ProductIAPLivesMax.Variant))) {
			int tier = (int)variant;
			if (tier >= 1 && tier <= MAX_LIVES_PRICES.Length) {
				add_offer(CONSUMABLE_MAX_LIVES + variant, MAX_LIVES_PRICES[tier - 1], CONSUMABLE_MAX_LIVES, MAX_LIVES_AMOUNTS[tier - 1], null);
			}
		}
	}

	private IAPOffer add_offer(string sku, float price, string consumable_name, int consumable_amount, IAPOffer regular_offer)
	{
		IAPOffer offer = new IAPOffer(this, sku, price.ToString("0.00", CultureInfo.InvariantCulture), consumable_name, consumable_amount, regular_offer);
		m_offers[sku] = offer;
		return offer;
	}

	// The library runs every sale class that carries an [IAPSaleName], in name order.
	private void create_sales()
	{
		IEnumerable<Type> sale_types = typeof(IAPSale).Assembly.GetTypes()
			.Where(x => x.IsSubclassOf(typeof(IAPSale)) && !x.IsAbstract && x.IsDefined(typeof(IAPSaleNameAttribute), false))
			.OrderBy(x => ((IAPSaleNameAttribute)Attribute.GetCustomAttribute(x, typeof(IAPSaleNameAttribute))).Name, StringComparer.Ordinal);

		foreach (Type sale_type in sale_types) {
			m_sales.Add((IAPSale)gameObject.AddComponent(sale_type));
		}
	}

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		build_offers();
		create_sales();
	}

	#endregion
}
