/*
 * Tests the lives resource on a booted scene: regeneration on the life timer, lives missed while
 * away being capped at the maximum, and the gem refill offered from a level pin. The constructor
 * resets and boots the scene, and xUnit builds a new instance for each test, so each fact starts
 * from the state Scene.reset and Scene.boot give. Time moves only through PlayerLoop frames. Each
 * test ends by asserting that m_errors, from LoggedTest, stayed empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 26: lives regenerate on a timer up to the maximum; with none left a level pin offers PopupLives, which refills them for gems.
public class LivesTests : LoggedTest
{
	public LivesTests()
	{
		Scene.reset();
		Scene.boot();
	}

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	/// <summary>
	/// Length of one regeneration period in seconds, read from the tuning variable, so the
	/// assertions follow whatever value it holds.
	/// </summary>
	static float SecondsPerLife { get { return ABVariables.PLAYER_RESOURCE_LIVES_REGEN_RATE.Value; } }

	// The timer is kept as a date against the device's clock (DateTime.UtcNow), checked once a second of play.
	[Fact]
	public void a_life_is_regenerated_when_its_timer_runs_out()
	{
		Resources.set_amount(PlayerResourceType.Lives, 2, PlayerResourceSource.DebugMenu);
		// With the timer set to 60 seconds, the 70 frames run next do not reach it, so the amount
		// must still be 2.
		Resources.debug_ready_life_early(60f);
		PlayerLoop.Run(70);
		Assert.Equal(2, Resources.get_amount(PlayerResourceType.Lives));

		// A negative value leaves the timer already overdue, so the once-a-second check within the
		// next 70 frames grants one life.
		Resources.debug_ready_life_early(-1f);
		PlayerLoop.Run(70);

		Assert.Equal(3, Resources.get_amount(PlayerResourceType.Lives));
		// After a life is granted the timer restarts at a full period, so the time left lies
		// within five seconds below SecondsPerLife.
		Assert.InRange(Resources.SecondsUntilLifeReady, SecondsPerLife - 5f, SecondsPerLife);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void lives_missed_while_away_regenerate_only_up_to_the_maximum()
	{
		Resources.set_amount(PlayerResourceType.Lives, 3, PlayerResourceSource.DebugMenu);
		// Three whole periods overdue on top of 3 lives means more lives are due than fit, so the
		// amount must stop at the maximum instead of going past it.
		Resources.debug_ready_life_early(-SecondsPerLife * 3f);

		PlayerLoop.Run(70);

		Assert.Equal(ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value, Resources.get_amount(PlayerResourceType.Lives));
		Assert.True(Resources.is_amount_maxed(PlayerResourceType.Lives));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void with_no_lives_a_level_pin_offers_a_refill_for_gems()
	{
		Resources.set_amount(PlayerResourceType.Lives, 0, PlayerResourceSource.DebugMenu);
		Resources.add_amount(PlayerResourceType.CurrencyPremium, 100, PlayerResourceSource.DebugMenu);

		// With no lives, a tap on the first pin opens PopupLives instead of the level.
		Scene.tap_pin(0);
		PopupLives popup = MonoBehaviourSingleton<PopupManager>.Instance.get<PopupLives>();
		Assert.True(popup.IsShowing);
		popup.GetComponentInChildren<WidgetProductPlayerResource>().on_purchase_click();
		PlayerLoop.Run(2);

		Assert.Equal(ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value, Resources.get_amount(PlayerResourceType.Lives));
		// The first entry of the lives price list is what was charged; 100 gems are added first so
		// the player can afford it.
		Assert.Equal(100 - ABVariables.PLAYER_RESOURCE_PRICES_LIVES[0].Value, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.False(popup.IsShowing);
		Assert.Empty(m_errors);
	}
}
