/*
 * Drives three rewarded flows (the daily gift, a free power-up and the offer wall) through their
 * own click handlers. It runs frames so the popups can react, then checks that nothing is granted
 * when no video or offer can be shown. Each test ends by asserting that m_errors stays empty; the
 * LoggedTest base fills it from logged errors and exceptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 25, 30, 31: rewards behind a video or the offer wall. No ad or offer is ever available here: the failure paths.
public class RewardTests : LoggedTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own fresh persistent folder
	/// and a newly booted game. Reset has to come before boot so the boot starts from that empty
	/// folder.
	/// </summary>
	public RewardTests()
	{
		Scene.reset();
		Scene.boot();
	}

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	[Fact]
	public void the_daily_gift_with_no_video_shows_video_not_ready_and_stays_available()
	{
		PopupDailyGift.debug_ready_gift_early(-1f);
		PopupDailyGift popup = Popups.get<PopupDailyGift>();
		popup.show();
		PlayerLoop.Run(2);

		popup.on_collect_click();
		// Sixty frames give the failed video request time to resolve and the fallback popup time
		// to open before the asserts run.
		PlayerLoop.Run(60);

		Assert.True(Popups.get<PopupVideoNotReady>().IsShowing);
		Assert.False(Popups.get<PopupDailyGiftReward>().IsShowing);
		Assert.True(PopupDailyGift.IsAvailable);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void a_free_power_up_with_no_video_is_not_granted()
	{
		PowerUpBase fireball = MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpFireball);
		PopupPowerUpIncent popup = Popups.get<PopupPowerUpIncent>();
		popup.show(fireball);
		PlayerLoop.Run(2);

		popup.on_watch_click();
		// The longer run lets the failed watch attempt settle completely before the checks that
		// nothing was granted or activated and that the popup has closed.
		PlayerLoop.Run(600);

		Assert.Equal(0, Resources.get_amount(PlayerResourceType.PowerUpFireball));
		Assert.False(fireball.IsActive);
		Assert.Equal(0, MonoBehaviourSingleton<PowerUpManager>.Instance.NumIncentActivated);
		Assert.False(popup.IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void the_offer_wall_with_no_offers_grants_no_gems_and_shows_tapjoy_pending()
	{
		PopupCurrencyPremium popup = Popups.get<PopupCurrencyPremium>();

		Popups.web_redirect(popup, WebRedirectDestination.Tapjoy, WebRedirectSource.FreeCurrencyPremium);
		PlayerLoop.Run(120);

		Assert.Equal(0, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.True(Popups.get<PopupTapjoyPending>().IsShowing);
		Assert.False(Popups.get<PopupTapjoySuccess>().IsShowing);
		Assert.Empty(m_errors);
	}
}
