/*
 * Each test starts from a fresh boot with the progression set to the roadblock index, because
 * xUnit builds a new instance per test and the constructor does that setup. Tests tap the
 * roadblock pin, then either pay through PopupUnlockLevel or end the wait through the debug menu
 * helpers in DebugToolTests. Each test finishes by asserting that the m_errors list inherited from
 * LoggedTest is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 29: a roadblock level (LevelLock) opens when its wait ends or when it is paid for with gems.
public class LevelLockTests : LoggedTest
{
	const int PRICE = Host.ROADBLOCK_PRICE;

	// A player who has played every level before the roadblock.
	public LevelLockTests()
	{
		Scene.reset();
		Scene.boot();
		Levels.debug_set_current_progression_index(Host.ROADBLOCK_INDEX);
	}

	static LevelManager Levels { get { return MonoBehaviourSingleton<LevelManager>.Instance; } }

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	[Fact]
	public void paying_gems_unlocks_the_roadblock_and_advances_the_progression()
	{
		// Eighty gems are added, so a successful payment leaves 80 - PRICE.
		Resources.add_amount(PlayerResourceType.CurrencyPremium, 80, PlayerResourceSource.DebugMenu);
		Scene.tap_pin(Host.ROADBLOCK_INDEX);
		Assert.True(Popups.get<PopupUnlockLevel>().IsShowing);

		Popups.get<PopupUnlockLevel>().on_unlock_click();
		PlayerLoop.Run(2);

		Assert.Equal(80 - PRICE, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(Host.ROADBLOCK_INDEX + 1, Levels.CurrentProgressionIndex);
		Assert.True(Levels.LevelLock == null);
		Assert.True(PopupUnlockLevelComplete.Pending);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void without_enough_gems_the_roadblock_stays_and_gems_are_offered()
	{
		// One gem short: the balance and the progression stay as they were, and
		// PopupCurrencyPremium is shown instead.
		Resources.add_amount(PlayerResourceType.CurrencyPremium, PRICE - 1, PlayerResourceSource.DebugMenu);
		Scene.tap_pin(Host.ROADBLOCK_INDEX);

		Popups.get<PopupUnlockLevel>().on_unlock_click();
		PlayerLoop.Run(2);

		Assert.Equal(PRICE - 1, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(Host.ROADBLOCK_INDEX, Levels.CurrentProgressionIndex);
		Assert.True(Popups.get<PopupCurrencyPremium>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void the_roadblock_opens_by_itself_when_the_wait_ends()
	{
		Scene.tap_pin(Host.ROADBLOCK_INDEX);
		Assert.True(Levels.LevelLock.TimeRemainingSeconds > 0f);

		// The debug menu's roadblock timer brings the end of the wait nearer.
		WidgetDebug widget = DebugToolTests.open_menu();
		DebugToolTests.pick(widget, "Level Manager...", "Unlock Level...");
		// The timer entries are picked in turn, and 180 frames are run for the lock to open. The
		// balance stays at 0 because no gems were given or spent.
		DebugToolTests.pick_timers(widget, "End in 5:00", "End in 1:00", "End now");
		PlayerLoop.Run(180);

		Assert.Equal(Host.ROADBLOCK_INDEX + 1, Levels.CurrentProgressionIndex);
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Empty(m_errors);
	}
}
