/*
 * Two groups of tests. The first covers power-ups that fire when the level starts, queued through
 * PowerUpTests.play_with on PopupLevelReady; the second covers those that fire on launch, queued
 * through start_with on the pre-launch toast. Each test then runs frames until the effect shows in
 * play and checks counts of world objects and balls, or a ball's speed, position or aim.
 * start_with sets the progression to the smallest RequiredProgressionIndex among the pre-launch
 * power-ups so that the toast offers them. PowerUpTests also calls start_with for its fireball
 * test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 21 and 22: a power-up queued before play fires when the level starts (the explosive barrel, the meteor storm) or when
// the ball is launched (multi-ball, magnet paddle, slow field, magic missile, lightning ball), and its effect shows in play.
public class PreLevelPowerUpTests
{
	static PowerUpManager power_ups { get { return MonoBehaviourSingleton<PowerUpManager>.Instance; } }

	static int count(WorldObjectType type)
	{
		return MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(type).Count;
	}

	[Fact]
	public void a_queued_explosive_barrel_turns_bricks_into_explosives_when_the_level_starts()
	{
		Scene.reset();
		Scene.boot_tutorials_read();

		PowerUpTests.play_with<PowerUpExplosiveBarrel>();
		// Waits up to 600 frames for the queued power-up to finish firing.
		PlayerLoop.RunUntil(() => !power_ups.HasPendingPreLevelPowerUps, 600);

		Assert.False(power_ups.HasPendingPreLevelPowerUps);
		// After firing, two of the bricks have become explosives and one is still a brick, and the
		// power-up's owned amount is spent.
		Assert.Equal(2, count(WorldObjectType.Explosive));
		Assert.Equal(1, count(WorldObjectType.Brick));
		Assert.Equal(0, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PowerUpExplosiveBarrel));
	}

	[Fact]
	public void a_queued_meteor_storm_drops_its_meteors_on_the_bricks_when_the_level_starts()
	{
		Scene.reset();
		Scene.boot_tutorials_read();

		PowerUpTests.play_with<PowerUpMeteorStorm>();
		PlayerLoop.RunUntil(() => !power_ups.HasPendingPreLevelPowerUps, 600);

		Assert.False(power_ups.HasPendingPreLevelPowerUps);
		// With no meteors left in flight, every meteor has landed, so the brick count is final.
		Assert.Equal(0, PowerUpMeteor.NumActiveMeteors);
		Assert.Equal(0, count(WorldObjectType.Brick));
	}
}

public class PreLaunchPowerUpTests
{
	static PowerUpManager power_ups { get { return MonoBehaviourSingleton<PowerUpManager>.Instance; } }
	static BallManager balls { get { return MonoBehaviourSingleton<BallManager>.Instance; } }

	// A player who has reached the level that unlocks the first pre-launch power-up (from then on the toast offers them while
	// the ball waits on the paddle) and owns one of T: the level starts, the player closes the popup of that unlock, then taps
	// T's widget on the toast.
	internal static void start_with<T>() where T : PowerUpBase
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		MonoBehaviourSingleton<LevelManager>.Instance.debug_set_current_progression_index(
			power_ups.PowerUps.Where(p => p.PowerUpActivationType == PowerUpActivationType.PreLaunch).Min(p => p.RequiredProgressionIndex));
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(power_ups.get_power_up<T>().PlayerResourceType, 1, PlayerResourceSource.Shop);
		Host.start_level(0);
		// Reaching the unlock index shows PopupPowerUpUnlocked, which must be closed before the
		// level can get ready.
		MonoBehaviourSingleton<PopupManager>.Instance.get<PopupPowerUpUnlocked>().dismiss();
		Host.run_until_level_ready();

		// First throws if the toast offers no widget for T.
		UIManager.Toaster.ToastPowerUpPreLaunch.GetComponentsInChildren<WidgetPowerUp>().First(w => w.PowerUp is T).on_toggle_click();
		Assert.True(power_ups.is_queued<T>());
	}

	static Ball[] balls_in_play()
	{
		// Balls whose objects are inactive in the hierarchy are not counted as in play.
		return Object.FindObjectsOfType<Ball>().Where(b => b.gameObject.activeInHierarchy).ToArray();
	}

	static int bricks()
	{
		return MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(WorldObjectType.Brick).Count;
	}

	[Fact]
	public void a_queued_multi_ball_puts_two_more_balls_in_play_on_launch()
	{
		start_with<PowerUpMultiBall>();
		// Only the launch ball is active before launch.
		Assert.Single(balls_in_play());

		balls.debug_launch_ball(Vector2.up);
		PlayerLoop.Run(5);

		// The launched ball plus two more make three, and the owned multi-ball is spent.
		Assert.Equal(3, balls_in_play().Length);
		Assert.Equal(0, MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PowerUpMultiBall));
	}

	[Fact]
	public void a_queued_magnet_paddle_holds_the_ball_that_comes_back_to_it()
	{
		start_with<PowerUpMagnetPaddle>();
		Paddle paddle = MonoBehaviourSingleton<Paddle>.Instance;

		// Keeps a reference to the launch ball so it can still be checked after it leaves the
		// paddle.
		Ball ball = balls.LaunchBall;
		balls.debug_launch_ball(Vector2.up);
		PlayerLoop.Run(2);
		Assert.True(paddle.IsMagnetic);
		// A disabled collider marks the ball as held by the magnet; waits up to 1000 frames for it
		// to return.
		PlayerLoop.RunUntil(() => !ball.Collider.enabled, 1000);
		PlayerLoop.Run(30);

		Assert.False(ball.Collider.enabled);
		Assert.Equal(BallState.InPlay, balls.BallState);
		// Thirty frames later the ball is still held within half a unit of the launch point's
		// height, and the state stays InPlay.
		Assert.True(Mathf.Abs(ball.Position.y - paddle.LaunchTransformCenter.position.y) < 0.5f);
	}

	[Fact]
	public void a_touch_in_the_next_level_does_not_relaunch_the_ball_the_magnet_paddle_held_when_the_level_was_quit()
	{
		start_with<PowerUpMagnetPaddle>();
		Ball held = balls.LaunchBall;
		balls.debug_launch_ball(Vector2.up);
		PlayerLoop.RunUntil(() => !held.Collider.enabled, 1000);
		// The level is quit while the magnet still holds the ball.
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelAbandoned);

		Host.start_level(0);
		Ball ball = GameplayTests.launch_ball(new Vector2(-1f, 4f));
		Vector2 aim = ball.Velocity.normalized;
		// A touch in the new level must not act on the held ball from the quit level, so the new
		// ball's aim stays the same to two decimals.
		Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(3f, -4f)), phase = TouchPhase.Began });
		PlayerLoop.Run(2);

		Assert.Equal(aim.x, ball.Velocity.normalized.x, 2);
	}

	[Fact]
	public void a_queued_slow_field_slows_the_ball_inside_it()
	{
		start_with<PowerUpSlowField>();
		Ball ball = balls.LaunchBall;
		balls.debug_launch_ball(Vector2.up);
		PlayerLoop.Run(1);
		// Speed is sampled one frame after launch, as the baseline to compare with.
		float speed = ball.Velocity.magnitude;

		PlayerLoop.Run(45);

		Assert.True(PowerUpSlowField.Instance.IsActive);
		Assert.True(PowerUpSlowField.Instance.contains(ball.Position));
		// After 45 frames the ball is inside the field and moving at less than 80 percent of that
		// speed.
		Assert.True(ball.Velocity.magnitude < speed * 0.8f);
	}

	[Fact]
	public void a_queued_magic_missile_shoots_missiles_that_destroy_a_brick()
	{
		start_with<PowerUpMagicMissile>();

		// A shallow leftward launch; the level starts with three bricks, and up to 300 frames are
		// allowed for one of them to be destroyed.
		balls.debug_launch_ball(new Vector2(-1f, 0.2f));
		PlayerLoop.RunUntil(() => bricks() < 3, 300);

		Assert.True(bricks() < 3);
	}

	[Fact]
	public void a_queued_lightning_ball_strikes_a_brick_from_afar()
	{
		start_with<PowerUpLightningBall>();

		balls.debug_launch_ball(new Vector2(-1f, 0.2f));
		PlayerLoop.RunUntil(() => bricks() < 3, 300);

		// The lightning ball must be active as well as a brick gone.
		Assert.True(power_ups.get_power_up<PowerUpLightningBall>().IsActive);
		Assert.True(bricks() < 3);
	}
}
