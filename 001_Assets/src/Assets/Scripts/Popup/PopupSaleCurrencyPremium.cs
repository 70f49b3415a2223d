/*
 * Lists premium-currency products that are on sale, with a countdown. show_if_pending needs no
 * popup, screen or tutorial to be active. fetch_products takes the on-sale list from
 * ProductManager, fetch_seconds reads the sale's remaining time, and each show starts
 * timer_coroutine.
 */
using UnityEngine;

public class PopupSaleCurrencyPremium : PopupProducts
{
	// Properties
	public static bool Pending { get; set; }

	// Methods
	public static bool show_if_pending()
	{
		if (!Pending || MonoBehaviourSingleton<PopupManager>.Instance.is_any_active() || MonoBehaviourSingleton<ScreenManager>.Instance.is_any_active() || MonoBehaviourSingleton<TutorialManager>.Instance.is_any_active())
		{
			return false;
		}

		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupSaleCurrencyPremium>().show();
		Pending = false;
		return true;
	}

	protected override void on_show_start()
	{
		base.on_show_start();
		StartCoroutine(timer_coroutine());
	}

	protected override void fetch_products()
	{
		m_products = MonoBehaviourSingleton<ProductManager>.Instance.ProductsIAPCurrencyPremiumOnSale;
	}

	protected override void fetch_seconds()
	{
		m_seconds = SaleCurrencyPremiumBase.TimeRemainingSeconds;
	}
}
