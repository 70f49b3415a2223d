/*
 * Ends level 0 in each possible way and checks resources, progression and which popup or screen is
 * active. A win comes from damaging every brick directly after debug_launch_ball puts a ball in
 * play. A loss comes from launching balls down into the fail zone until none remain, and
 * fail_level chains a level start with three such losses. Popup buttons are clicked only after the
 * popup's InputDisabled has cleared, and thirty frames are run after each click before state is
 * read.
 */
using UnityEngine;
using Xunit;

// Jobs 16 to 20: a level won (bonuses, a life, progression, celebration, score saved, back to the map), lost when out of balls,
// retried, or abandoned.
public class LevelEndTests
{
	static LevelManager levels { get { return MonoBehaviourSingleton<LevelManager>.Instance; } }
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }
	static PopupManager popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }
	static BallManager balls { get { return MonoBehaviourSingleton<BallManager>.Instance; } }

	// The ball hits every brick of the level.
	internal static void destroy_all_bricks()
	{
		// One point of impact damage per brick destroys it, as the gameplay tests show, so the
		// loop clears the level without aiming the ball.
		foreach (WorldObjectBase brick in MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(WorldObjectType.Brick))
		{
			brick.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact });
		}
	}

	// A ball launched down past the paddle's side, lost in the fail zone.
	internal static void lose_ball()
	{
		// The direction (1, -0.5) points downward. The wait ends as soon as the ball leaves
		// InPlay, whether the next ball is waiting or the level has ended.
		balls.debug_launch_ball(new Vector2(1f, -0.5f));
		PlayerLoop.RunUntil(() => balls.BallState != BallState.InPlay, 1000);
	}

	static bool map_shown()
	{
		return MonoBehaviourSingleton<ScreenManager>.Instance.get<ScreenMap>().gameObject.activeInHierarchy;
	}

	[Fact]
	public void winning_a_level_gives_a_life_advances_the_progression_and_celebrates()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		int lives = resources.get_amount(PlayerResourceType.Lives);
		balls.debug_launch_ball(Vector2.up);

		destroy_all_bricks();
		PlayerLoop.RunUntil(() => LevelCelebration.IsPlaying, 300);

		Assert.Equal(lives + 1, resources.get_amount(PlayerResourceType.Lives));
		// Winning level 0 moves the progression index from 0 to 1, and the celebration must be
		// over by the time PopupLevelWon shows.
		Assert.Equal(1, levels.CurrentProgressionIndex);
		Assert.True(LevelCelebration.IsPlaying);
		PlayerLoop.RunUntil(() => popups.is_active<PopupLevelWon>(), 2000);
		Assert.False(LevelCelebration.IsPlaying);
	}

	[Fact]
	public void a_won_level_keeps_its_score_and_stars_and_continue_returns_to_the_map()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		balls.debug_launch_ball(Vector2.up);
		destroy_all_bricks();

		PlayerLoop.RunUntil(() => popups.is_active<PopupLevelComplete>() && !popups.get<PopupLevelComplete>().InputDisabled, 3000);
		LevelDefinition level = levels.CurrentLevelDefinition;
		int score = resources.get_amount(PlayerResourceType.LevelScore);
		// The score must be at least one BRICK_POINTS per brick, so anything added at the end can
		// only raise it. The definition stores that score and the tier the level's ScoreDefinition
		// gives for it.
		Assert.True(score >= Host.BRICK_POINTS * Host.LEVEL_BRICK_CELLS.Length);
		Assert.Equal(score, level.Score);
		Assert.Equal(levels.CurrentLevel.ScoreDefinition.get_score_tier(score), level.ScoreTier);
		Assert.True(level.ScoreTier > ScoreTier.Zero);

		popups.get<PopupLevelComplete>().on_continue_click();
		PlayerLoop.Run(30);

		Assert.Null(levels.CurrentLevel);
		Assert.True(map_shown());
	}

	[Fact]
	public void running_out_of_balls_before_the_lightning_ball_unlocks_shows_level_lost_then_level_failed()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);

		lose_ball();
		lose_ball();
		// With three starting balls, two losses leave a ball and no lose popup. The third loss
		// shows PopupLevelLose, then PopupLevelFailed, while the level stays current.
		Assert.False(popups.is_active<PopupLevelLose>());
		lose_ball();

		Assert.True(popups.is_active<PopupLevelLose>());
		PlayerLoop.RunUntil(() => popups.is_active<PopupLevelFailed>(), 600);
		Assert.True(popups.is_active<PopupLevelFailed>());
		Assert.NotNull(levels.CurrentLevel);
	}

	static PopupLevelFailed fail_level()
	{
		Host.start_level(0);
		lose_ball();
		lose_ball();
		lose_ball();
		PlayerLoop.RunUntil(() => popups.is_active<PopupLevelFailed>() && !popups.get<PopupLevelFailed>().InputDisabled, 600);
		PlayerLoop.Run(2);	// its show completes on the next frame
		return popups.get<PopupLevelFailed>();
	}

	[Fact]
	public void retry_after_failing_quits_the_level_and_offers_it_again()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		PopupLevelFailed failed = fail_level();
		LevelDefinition level = levels.CurrentLevelDefinition;
		// One life is set so the retry has a life to spend and can offer the same definition again
		// through PopupLevelReady.
		resources.set_amount(PlayerResourceType.Lives, 1, PlayerResourceSource.LifeRegen);

		failed.on_retry_click();
		PlayerLoop.Run(30);

		Assert.Null(levels.CurrentLevel);
		Assert.Same(level, levels.PendingLevelDefinition);
		Assert.True(popups.is_active<PopupLevelReady>());
	}

	[Fact]
	public void retry_without_a_life_offers_lives_and_stays_in_the_failed_level()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		PopupLevelFailed failed = fail_level();
		resources.set_amount(PlayerResourceType.Lives, 0, PlayerResourceSource.DebugMenu);

		failed.on_retry_click();
		PlayerLoop.Run(30);

		Assert.True(popups.is_active<PopupLives>());
		Assert.NotNull(levels.CurrentLevel);
		Assert.False(popups.is_active<PopupLevelReady>());
	}

	[Fact]
	public void abandoning_a_level_quits_it_keeps_the_spent_life_and_counts_a_fail()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		int lives = resources.get_amount(PlayerResourceType.Lives);
		PopupQuitLevel quit = popups.get<PopupQuitLevel>();
		quit.show();
		PlayerLoop.RunUntil(() => !quit.InputDisabled, 100);

		quit.on_quit_click();
		PlayerLoop.Run(30);

		Assert.Null(levels.CurrentLevel);
		Assert.True(map_shown());
		// Lives were read after start_level had spent one, so an equal count means abandoning
		// neither refunds nor takes another. LevelBalls drops to 0, one fail is counted and the
		// progression stays at 0.
		Assert.Equal(lives, resources.get_amount(PlayerResourceType.Lives));
		Assert.Equal(0, resources.get_amount(PlayerResourceType.LevelBalls));
		Assert.Equal(1, MonoBehaviourSingleton<DynamicDifficultyManager>.Instance.CurrentLevelNumFails);
		Assert.Equal(0, levels.CurrentProgressionIndex);
	}
}
