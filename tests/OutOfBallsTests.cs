using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 18: out of balls once the lightning ball is unlocked, the level offers more balls (PopupOutOfBalls), or says it was so
// close (PopupSoClose) when nine tenths of its objectives are done; declining shows the level lost.
public class OutOfBallsTests
{
	static PopupManager popups { get { return MonoBehaviourSingleton<PopupManager>.Instance; } }

	// A player who has reached the level that unlocks the lightning ball.
	static void run_with_lightning_ball_unlocked(System.Action play)
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		// Reaching the unlock index is what unlocks the ball; the assert checks that precondition.
		MonoBehaviourSingleton<LevelManager>.Instance.debug_set_current_progression_index(ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_LIGHTNING_BALL.Value);
		Assert.True(MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up<PowerUpLightningBall>().IsUnlocked);
		play();
	}

	// The level starts; the player closes the popups of the power-ups unlocked on the way, and the ball waits on the paddle.
	internal static LevelBase start_level(int index = 0)
	{
		LevelBase level = Host.start_level(index);
		// At most ten popups are closed, so a popup that keeps reopening cannot loop forever. Each
		// one is only dismissed once it accepts input.
		for (int i = 0; i < 10 && popups.is_any_active(); i++)
		{
			UIBase top = UIManager.Instance.debug_get_top_ui();
			PlayerLoop.RunUntil(() => !top.InputDisabled, 100);
			top.dismiss();
			PlayerLoop.Run(30);
		}
		Host.run_until_level_ready();
		Assert.Equal(BallState.PendingLaunch, MonoBehaviourSingleton<BallManager>.Instance.BallState);
		return level;
	}

	static void lose_all_balls()
	{
		// Three losses, the number of starting balls that PowerUpTests also counts.
		for (int i = 0; i < 3; i++)
		{
			LevelEndTests.lose_ball();
		}
		PlayerLoop.Run(5);
	}

	[Fact]
	public void out_of_balls_far_from_done_offers_more_balls_and_declining_shows_the_level_lost()
	{
		run_with_lightning_ball_unlocked(() =>
		{
			start_level();

			lose_all_balls();

			Assert.True(popups.is_active<PopupOutOfBalls>());
			Assert.False(popups.is_active<PopupLevelLose>());
			PopupOutOfBalls popup = popups.get<PopupOutOfBalls>();
			PlayerLoop.RunUntil(() => !popup.InputDisabled, 100);
			popup.on_decline_click();
			PlayerLoop.Run(5);
			Assert.True(popups.is_active<PopupLevelLose>());
		});
	}

	[Fact]
	public void out_of_balls_with_nine_tenths_of_the_bricks_down_says_so_close()
	{
		run_with_lightning_ball_unlocked(() =>
		{
			// A level of ten bricks in a row, all but the leftmost destroyed (the balls are lost on the right).
			LevelBase prefab = Resources.Load<GameObject>(Host.level_path(0)).GetComponent<LevelBase>();
			// Overwrites the loaded level's objects with ten bricks in columns 2 to 11
			// (Enumerable.Range(2, 10)) on row 10.
			JsonUtility.FromJsonOverwrite("{\"m_world_object_data\":[" + string.Join(",", Enumerable.Range(2, 10).Select(column => string.Format(
				"{{\"m_world_object_type\":{0},\"m_vitality\":1,\"m_visaul_variant\":0,\"m_resource_id\":{1},\"m_column\":{2},\"m_row\":10}}",
				(int)WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, column))) + "]}", prefab);
			LevelBase level = start_level();
			List<WorldObjectBase> bricks = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(WorldObjectType.Brick);
			Assert.Equal(10, bricks.Count);
			// Nine of ten destroyed gives a progress of 0.9, which must reach OBJECTIVE_PERCENT.
			foreach (WorldObjectBase brick in bricks.OrderBy(b => b.Position.x).Skip(1))
			{
				brick.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact });
			}
			PlayerLoop.Run(30);
			Assert.True(level.ObjectivesProgress >= PopupSoClose.OBJECTIVE_PERCENT);

			lose_all_balls();

			Assert.True(popups.is_active<PopupSoClose>());
			Assert.False(popups.is_active<PopupLevelLose>());
		});
	}
}
