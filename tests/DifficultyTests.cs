using UnityEngine;
using Xunit;

// Job 38: dynamic difficulty. A won level is graded by the balls lost on the way, the grades make the player's rating, and the
// assist points a level is given grow with each attempt.
public class DifficultyTests
{
	static DynamicDifficultyManager difficulty { get { return MonoBehaviourSingleton<DynamicDifficultyManager>.Instance; } }

	static float grade(int level_index)
	{
		return SaveSystem.get_float(string.Format(DynamicDifficultyManager.LEVEL_GRADE_SAVE_KEY, level_index));
	}

	static void win(bool launch)
	{
		if (launch)
		{
			MonoBehaviourSingleton<BallManager>.Instance.debug_launch_ball(Vector2.up);
		}
		LevelEndTests.destroy_all_bricks();
		PlayerLoop.RunUntil(() => LevelCelebration.IsPlaying, 300);
	}

	[Fact]
	public void a_level_won_after_losing_two_balls_is_graded_down_and_the_rating_follows()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		LevelEndTests.lose_ball();
		LevelEndTests.lose_ball();

		win(true);

		float par_deaths = MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions[0].Par * ABVariables.MAX_DEATH_MULTIPLIER.Value;
		float expected = 1f - 2f / par_deaths;
		Assert.Equal(expected, grade(0), 4);
		Assert.Equal(expected, difficulty.PlayerRating, 4);
	}

	[Fact]
	public void a_replayed_level_keeps_its_first_grade()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		win(true);
		Assert.Equal(1f, grade(0));
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelComplete);

		Host.start_level(0);
		LevelEndTests.lose_ball();
		LevelEndTests.lose_ball();
		win(true);

		Assert.Equal(1f, grade(0));
	}

	[Fact]
	public void each_attempt_at_the_current_level_adds_assist_points()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		int first = difficulty.CurrentLevelAssistPoints;
		Assert.Equal(ABVariables.ASSIST_POINTS_MIN_GAIN.Value, first);
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelAbandoned);

		Host.start_level(0);

		Assert.True(difficulty.CurrentLevelAssistPoints > first);
		Assert.Equal(1, difficulty.CurrentLevelNumFails);
	}
}
