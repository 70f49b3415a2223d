/*
 * Drives gem and money purchases through the product widgets inside the shop popups, then checks
 * balances, purchase counters and the popups that follow. A money purchase fails unpaid unless
 * IAPManager.allow_next_purchase_for_test is called first, so the paid tests call it right before
 * the click. Each test gets a fresh, booted run, and the expected amounts assume no gems or
 * power-ups beyond what the test adds through the debug source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 23, 27, 28: power-ups bought with gems, gems and Max Lives bought with money, the starter pack.
public class ShopTests : LoggedTest
{
	public ShopTests()
	{
		Scene.reset();
		Scene.boot();
	}

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	/// <summary>
	/// Returns the first widget of that type in the popup's hierarchy, so the tests buy whichever
	/// product it holds, not one chosen by name.
	/// </summary>
	static T first_widget<T>(PopupBase popup) where T : WidgetProductBase
	{
		return popup.GetComponentInChildren<T>();
	}

	[Fact]
	public void buying_a_power_up_with_gems_spends_the_price_and_queues_it()
	{
		Resources.add_amount(PlayerResourceType.CurrencyPremium, 100, PlayerResourceSource.DebugMenu);
		PowerUpBase barrel = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpExplosiveBarrel);

		// Goes through the level-ready widget's add button, as a player would; that is what opens
		// the pre-level popup checked on the next lines.
		PowerUpTests.level_ready_widget<PowerUpExplosiveBarrel>().on_add_click();
		PlayerLoop.Run(2);
		PopupPowerUpPreLevel popup = Popups.get<PopupPowerUpPreLevel>();
		Assert.True(popup.IsShowing);
		first_widget<WidgetProductPlayerResource>(popup).on_purchase_click();
		PlayerLoop.Run(2);

		// The expected balance takes the first entry of the A/B price table, so the test follows
		// the configured price; for example, a price of 40 would leave 60 of the 100 gems.
		Assert.Equal(100 - ABVariables.POWER_UP_PRICES_EXPLOSIVE_BARREL[0].Value, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(1, Resources.get_amount(PlayerResourceType.PowerUpExplosiveBarrel));
		// A bought power-up is both added to the stock and queued for the level, and the popup
		// closes afterwards.
		Assert.True(MonoBehaviourSingleton<PowerUpManager>.Instance.is_queued(barrel));
		Assert.False(popup.IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_power_up_without_enough_gems_grants_nothing_and_offers_gems()
	{
		Resources.add_amount(PlayerResourceType.CurrencyPremium, 10, PlayerResourceSource.DebugMenu);
		PowerUpBase barrel = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpExplosiveBarrel);

		// Shown directly for the barrel, without the level-ready widget, since only the purchase
		// path matters here.
		Popups.get<PopupPowerUpPreLevel>().show(barrel);
		PlayerLoop.Run(2);
		first_widget<WidgetProductPlayerResource>(Popups.get<PopupPowerUpPreLevel>()).on_purchase_click();
		PlayerLoop.Run(2);

		// With 10 gems the price is not met: the balance and the stock stay unchanged, and the gem
		// shop opens instead.
		Assert.Equal(10, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.PowerUpExplosiveBarrel));
		Assert.True(Popups.get<PopupCurrencyPremium>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void buying_gems_with_money_fails_unpaid_and_grants_nothing()
	{
		PopupCurrencyPremium popup = Popups.get<PopupCurrencyPremium>();
		popup.show();
		PlayerLoop.Run(2);

		first_widget<WidgetProductIAP>(popup).on_purchase_click();
		PlayerLoop.Run(3);

		Assert.Equal(0, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.False(MonoBehaviourSingleton<ProductManager>.Instance.HasPurchasedProductIAP);
		Assert.True(popup.IsShowing);
		// After the failed purchase the popup stays open and accepts input again, so the player
		// can try again or leave.
		Assert.False(popup.InputDisabled);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_paid_gem_purchase_grants_the_gems_and_ends_the_starter_pack()
	{
		PopupCurrencyPremium popup = Popups.get<PopupCurrencyPremium>();
		popup.show();
		PlayerLoop.Run(2);
		WidgetProductIAP widget = first_widget<WidgetProductIAP>(popup);
		Assert.True(StarterPack.IsAvailable);

		IAPManager.allow_next_purchase_for_test();
		widget.on_purchase_click();
		PlayerLoop.Run(3);

		Assert.Equal(widget.Product.Amount, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(1, widget.Product.NumPurchases);
		Assert.True(MonoBehaviourSingleton<ProductManager>.Instance.HasPurchasedProductIAP);
		// The paid purchase in the gem shop ends the starter pack offer, which was available
		// before it.
		Assert.False(StarterPack.IsAvailable);
		Assert.True(Popups.get<PopupPurchaseSuccessful>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void the_starter_pack_grants_its_gems_and_gifts_when_paid()
	{
		PopupStarterPack popup = Popups.get<PopupStarterPack>();
		popup.show();
		PlayerLoop.Run(2);
		IAPManager.allow_next_purchase_for_test();
		popup.GetComponentInChildren<WidgetProductStarterPack>().on_purchase_click();
		PlayerLoop.Run(3);

		// The pack grants its product's gems plus 100 more, along with the power-up gifts; for
		// example, a product of 500 gems ends at 600.
		Assert.Equal(StarterPack.Product.Amount + 100, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(2, Resources.get_amount(PlayerResourceType.PowerUpFireball));
		Assert.Equal(1, Resources.get_amount(PlayerResourceType.PowerUpExplosiveBarrel));
		Assert.False(StarterPack.IsAvailable);
		Assert.Empty(m_errors);
	}
}
