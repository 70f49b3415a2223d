using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 29: a roadblock level (LevelLock) opens when its wait ends or when it is paid for with gems.
public class LevelLockTests : LoggedTest
{
	const int PRICE = 50;

	// The boot scene with its first level made a roadblock, its prefab a LevelLock, as the level list and prefab would hold.
	public LevelLockTests()
	{
		Scene.reset();
		Host.build_boot_scene();
		JsonUtility.FromJsonOverwrite("{\"m_level_type\":" + (int)LevelType.UnlockLevel + "}", MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions[0]);
		Host.prefab<LevelLock>(Host.level_path(0), "{\"m_price\":" + PRICE + "}");
		PlayerLoop.Run(3);
		// LevelManager.setup prepared the roadblock during the boot, before the network date was known (Main.LastConfirmedDate
		// was still the default date then): the wait starts afresh now, as for a player who reaches the roadblock in play.
		Levels.LevelLock.debug_reset(Levels.LevelDefinitions[0]);
		Host.ui_prefab<PopupUnlockLevel>();
	}

	static LevelManager Levels { get { return MonoBehaviourSingleton<LevelManager>.Instance; } }

	static PopupManager Popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	static PlayerResourceManager Resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }

	static void click_roadblock_pin()
	{
		WidgetMapPip pip = Host.create<WidgetMapPip>("Pip");
		pip.populate(Levels.LevelDefinitions[0]);
		pip.on_click();
		PlayerLoop.Run(2);
	}

	[Fact]
	public void paying_gems_unlocks_the_roadblock_and_advances_the_progression()
	{
		Resources.add_amount(PlayerResourceType.CurrencyPremium, 80, PlayerResourceSource.DebugMenu);
		click_roadblock_pin();
		Assert.True(Popups.get<PopupUnlockLevel>().IsShowing);

		Popups.get<PopupUnlockLevel>().on_unlock_click();
		PlayerLoop.Run(2);

		Assert.Equal(80 - PRICE, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(1, Levels.CurrentProgressionIndex);
		Assert.True(Levels.LevelLock == null);
		Assert.True(PopupUnlockLevelComplete.Pending);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void without_enough_gems_the_roadblock_stays_and_gems_are_offered()
	{
		Resources.add_amount(PlayerResourceType.CurrencyPremium, PRICE - 1, PlayerResourceSource.DebugMenu);
		click_roadblock_pin();

		Popups.get<PopupUnlockLevel>().on_unlock_click();
		PlayerLoop.Run(2);

		Assert.Equal(PRICE - 1, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Equal(0, Levels.CurrentProgressionIndex);
		Assert.True(Popups.get<PopupCurrencyPremium>().IsShowing);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void the_roadblock_opens_by_itself_when_the_wait_ends()
	{
		click_roadblock_pin();
		Assert.True(Levels.LevelLock.TimeRemainingSeconds > 0f);

		// The debug menu's roadblock timer brings the end of the wait nearer.
		WidgetDebug widget = DebugToolTests.open_menu();
		DebugToolTests.pick(widget, "Level Manager...", "Unlock Level...");
		DebugToolTests.pick_timers(widget, "End in 5:00", "End in 1:00", "End now");
		PlayerLoop.Run(180);

		Assert.Equal(1, Levels.CurrentProgressionIndex);
		Assert.Equal(0, Resources.get_amount(PlayerResourceType.CurrencyPremium));
		Assert.Empty(m_errors);
	}
}
