/*
 * Each test resets and boots to the map, taps a pin and reads LevelManager. A tap only readies
 * PendingLevel and PendingLevelDefinition, while the Play click builds CurrentLevel. The play test
 * boots with tutorials marked read and waits until a ball is pending launch before checking the
 * built level.
 */
using UnityEngine;
using Xunit;

// Jobs 5 and 7: a tap on a level pin readies the level (or tells why not); Play on PopupLevelReady builds it and spends a life.
public class LevelStartTests
{
	static LevelManager levels { get { return MonoBehaviourSingleton<LevelManager>.Instance; } }
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }
	static PopupManager popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	[Fact]
	public void a_tap_on_the_current_level_pin_preps_the_level_and_shows_level_ready()
	{
		Scene.reset();
		Scene.boot();

		Scene.tap_pin(0);

		Assert.Same(levels.LevelDefinitions[0], levels.PendingLevelDefinition);
		Assert.NotNull(levels.PendingLevel);
		Assert.True(popups.is_active<PopupLevelReady>());
	}

	[Fact]
	public void a_tap_on_a_level_beyond_the_progression_only_says_when_it_unlocks()
	{
		Scene.reset();
		Scene.boot();

		// On a fresh boot, pin 3 lies beyond the progression, so nothing is pending and only
		// PopupGenericMessage shows.
		Scene.tap_pin(3);

		Assert.Null(levels.PendingLevelDefinition);
		Assert.True(popups.is_active<PopupGenericMessage>());
		Assert.False(popups.is_active<PopupLevelReady>());
	}

	[Fact]
	public void with_no_lives_left_a_tap_on_a_pin_offers_lives_instead_of_the_level()
	{
		Scene.reset();
		Scene.boot();
		resources.remove_all(PlayerResourceType.Lives, PlayerResourceSource.DebugMenu);

		Scene.tap_pin(0);

		Assert.True(popups.is_active<PopupLives>());
		Assert.False(popups.is_active<PopupLevelReady>());
	}

	[Fact]
	public void play_on_level_ready_builds_the_level_sets_its_objective_and_spends_a_life()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		int lives = resources.get_amount(PlayerResourceType.Lives);
		Scene.tap_pin(0);

		popups.get<PopupLevelReady>().on_play_click();
		PlayerLoop.RunUntil(() => MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch, 400);

		Assert.NotNull(levels.CurrentLevel);
		Assert.Same(levels.LevelDefinitions[0], levels.CurrentLevelDefinition);
		Assert.Equal(Host.LEVEL_BRICK_CELLS.Length, MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(WorldObjectType.Brick));
		// Assert.Single fails unless there is exactly one objective and returns it. IsType then
		// requires a destroy-all objective that targets every brick cell.
		ObjectiveDestroyAll objective = Assert.IsType<ObjectiveDestroyAll>(Assert.Single(levels.CurrentLevel.Objectives));
		Assert.Equal(Host.LEVEL_BRICK_CELLS.Length, objective.TotalTargetCount);
		Assert.Equal(lives - 1, resources.get_amount(PlayerResourceType.Lives));
		// Lives were read before the tap, so lives - 1 shows that the Play click spends exactly
		// one.
		Assert.Equal(levels.CurrentLevel.StartingBalls, resources.get_amount(PlayerResourceType.LevelBalls));
		Assert.NotNull(MonoBehaviourSingleton<BallManager>.Instance.LaunchBall);
	}
}
