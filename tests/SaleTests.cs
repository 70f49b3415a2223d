/*
 * Checks restoring purchases on the login screen, and a timed gem sale that is switched on by
 * adding an A/B variable before the boot. boot_and_play boots and then leaves the login screen so
 * the pending popups appear. The sale tests read ProductManager's sale counters after a paid
 * purchase, or after the sale has been ended early. The shared variable lives in the static
 * all_ab_variable_data, so it is added per test and removed in Dispose; otherwise the sale would
 * stay on for later tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 27 and 28: restoring purchases from the login screen (nothing to restore: every offer is consumable), and the gem
// sale (SaleCurrencyPremium01): PopupSaleCurrencyPremium as a pending popup and ProductManager's sale tracking.
public class SaleTests : LoggedTest
{
	// The A/B server's switch that turns the gem sale on.
	static readonly ABTestManager.ABVariableData s_gem_sale_on = new ABTestManager.ABVariableData
	{
		LeanplumName = "GemSaleAvailability", LeanplumValue = true, LocalName = "GemSaleAvailability", LocalValue = null
	};

	/// <summary>
	/// Only a reset here: each test boots by itself, and the sale tests boot only after they have
	/// added the A/B variable.
	/// </summary>
	public SaleTests()
	{
		Scene.reset();
	}

	/// <summary>
	/// Removing a variable that was never added, or was already removed, changes nothing, so every
	/// test in the class can share this cleanup.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		ABTestManager.all_ab_variable_data.Remove(s_gem_sale_on);
	}

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }
	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static ProductManager Products { get { return MonoBehaviourSingleton<ProductManager>.Instance; } }
	static ScreenManager Screens { get { return MonoBehaviourSingleton<ScreenManager>.Instance; } }

	// Boots, then leaves the login screen with the play button: the pending popups show when it is dismissed.
	static void boot_and_play()
	{
		Scene.boot();
		PlayerLoop.Run(3);
		Screens.get<ScreenLogin>().on_play_click();
		PlayerLoop.Run(10);
	}

	[Fact]
	public void restoring_purchases_from_the_login_screen_finds_nothing_and_grants_nothing()
	{
		Scene.boot();
		PlayerLoop.Run(3);
		ScreenLogin login = Screens.get<ScreenLogin>();

		login.on_restore_click();
		PlayerLoop.Run(5);

		// After a restore the button is deactivated, while the login screen stays up and no gems,
		// purchase flag or popup appear.
		Assert.False(login.transform.Find("m_button_restore").gameObject.activeSelf);
		Assert.True(login.IsShowing);
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.False(Products.HasPurchasedProductIAP);
		Assert.False(Popups.is_any_active());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_gem_sale_shows_its_popup_and_a_paid_sale_purchase_is_counted_as_a_sale()
	{
		ABTestManager.all_ab_variable_data.Add(s_gem_sale_on);

		boot_and_play();
		PopupSaleCurrencyPremium popup = Popups.get<PopupSaleCurrencyPremium>();
		Assert.True(IAPHelper.IsSaleActive);
		Assert.True(popup.IsShowing);
		Assert.True(SaleCurrencyPremiumBase.TimeRemainingSeconds > 0f);

		WidgetProductIAP widget = popup.GetComponentInChildren<WidgetProductIAP>();
		ProductIAPCurrencyPremium product = (ProductIAPCurrencyPremium)widget.Product;
		Assert.True(product.IsOnSale);
		// Without this call a money purchase fails unpaid, as the gem purchase test in ShopTests
		// shows; it is called right before the click so that the click is the purchase it allows.
		IAPManager.allow_next_purchase_for_test();
		widget.on_purchase_click();
		PlayerLoop.Run(3);

		Assert.Equal(product.Amount, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		// The purchase lands in the sale counters, not the regular ones, and its date is recorded
		// as the run's confirmed date.
		Assert.Equal(1, product.NumPurchasesSale);
		Assert.Equal(0, product.NumPurchasesNoSale);
		Assert.Equal(Main.LastConfirmedDate, product.LastPurchaseDateSale);
		Assert.True(Products.UtilizedLastSale);
		Assert.Equal(0, Products.NumSalesIgnored);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_gem_sale_that_ends_without_a_purchase_is_counted_as_ignored()
	{
		ABTestManager.all_ab_variable_data.Add(s_gem_sale_on);
		boot_and_play();
		Assert.True(IAPHelper.IsSaleActive);
		// The switch is taken away once the sale is running, so the checks below run with the sale
		// no longer switched on.
		ABTestManager.all_ab_variable_data.Remove(s_gem_sale_on);

		SaleCurrencyPremiumBase.debug_end_early(2f);
		// RunUntil steps frames until the sale is no longer active, stopping after 600 frames; the
		// assert on the next line then fails if that cap was reached first.
		PlayerLoop.RunUntil(() => !IAPHelper.IsSaleActive, 600);

		Assert.False(IAPHelper.IsSaleActive);
		Assert.Equal(1, Products.NumSalesIgnored);
		Assert.False(Products.UtilizedLastSale);
		Assert.Empty(Products.ProductsIAPCurrencyPremiumOnSale);
		Assert.Empty(m_errors);
	}
}
