/*
 * Exercises gameplay by queuing touches in world coordinates, stepping the player loop and reading
 * state back from the ball, paddle, resource and world-object singletons. Every test resets the
 * scene, boots with tutorials marked read and starts level 0 before any input. launch_ball is the
 * shared route from an aim vector to a ball in play, and later steps wait on conditions with
 * PlayerLoop.RunUntil.
 */
using UnityEngine;
using Xunit;

// Jobs 8 to 11 and 15: the paddle follows the touch, a drag up from the paddle aims and a release launches the ball, the ball
// flies and bounces off the bounds, bricks and paddle, and is lost in the fail zone; a brick hit is destroyed and scores;
// destroying every brick completes the level's objectives.
public class GameplayTests
{
	static BallManager balls { get { return MonoBehaviourSingleton<BallManager>.Instance; } }
	static Paddle paddle { get { return MonoBehaviourSingleton<Paddle>.Instance; } }
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }
	static WorldObjectManager world_objects { get { return MonoBehaviourSingleton<WorldObjectManager>.Instance; } }

	static void touch(Vector2 world_point, TouchPhase phase)
	{
		Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(world_point), phase = phase });
	}

	// A touch above the paddle dragged towards the aim, then released: the ball leaves along the aim.
	public static Ball launch_ball(Vector2 aim)
	{
		Vector2 center = paddle.LaunchTransformCenter.position;
		// The touch begins two units above the launch centre and drags four units along the aim.
		// For example, (-1, 4) normalises to about (-0.243, 0.970), so the release lands near
		// (-0.97, 3.88) from the centre.
		touch(center + Vector2.up * 2f, TouchPhase.Began);
		touch(center + aim.normalized * 4f, TouchPhase.Moved);
		touch(center + aim.normalized * 4f, TouchPhase.Ended);
		PlayerLoop.Run(3);
		return balls.LaunchBall;
	}

	[Fact]
	public void a_drag_up_from_the_paddle_then_release_launches_the_ball_along_the_aim_and_spends_a_level_ball()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		int level_balls = resources.get_amount(PlayerResourceType.LevelBalls);

		Ball ball = launch_ball(new Vector2(-1f, 4f));
		Vector3 start = ball.Position;
		PlayerLoop.Run(10);

		Assert.Equal(BallState.InPlay, balls.BallState);
		Assert.Equal(level_balls - 1, resources.get_amount(PlayerResourceType.LevelBalls));
		Assert.True(ball.Position.y > start.y + 0.5f);
		Assert.True(ball.Position.x < start.x);
	}

	[Fact]
	public void a_touch_that_never_drags_above_the_paddle_does_not_launch()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		Vector2 center = paddle.LaunchTransformCenter.position;

		touch(center + Vector2.up * 2f, TouchPhase.Began);
		// The drag ends only 0.1 above the launch centre, and this stroke must be ignored: no
		// launch, no brick lost and all three level balls still held.
		touch(center + Vector2.up * 0.1f, TouchPhase.Moved);
		touch(center + Vector2.up * 0.1f, TouchPhase.Ended);
		PlayerLoop.Run(5);

		Assert.Equal(BallState.PendingLaunch, balls.BallState);
		Assert.Equal(Host.LEVEL_BRICK_CELLS.Length, world_objects.get_spawned_object_count(Vitality.One));
		Assert.Equal(3, resources.get_amount(PlayerResourceType.LevelBalls));
	}

	[Fact]
	public void the_paddle_follows_a_held_touch_within_its_range()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		launch_ball(new Vector2(-0.3f, 1f));

		for (int i = 0; i < 30; i++)
		{
			// Thirty touches at x = 3 are queued, the first as Began, against thirty frames, and
			// the paddle must end at that x to two decimal places.
			touch(new Vector2(3f, -4f), i == 0 ? TouchPhase.Began : TouchPhase.Stationary);
		}
		PlayerLoop.Run(30);
		Assert.Equal(3f, paddle.transform.position.x, 2);

		for (int i = 0; i < 30; i++)
		{
			touch(new Vector2(-9f, -4f), TouchPhase.Moved);
		}
		PlayerLoop.Run(30);
		// The touch at x = -9 lies past the paddle's reach, and the paddle stops at -4.5, the left
		// end of its range in this level.
		Assert.Equal(-4.5f, paddle.transform.position.x, 2);
	}

	[Fact]
	public void the_ball_bounces_off_the_top_edge_destroys_the_brick_it_hits_and_scores()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		Ball ball = launch_ball(new Vector2(0.5f, 4f));

		// This wait stops at the first frame the ball moves downward, and the assertion places
		// that turn within one unit of EDGE_TOP_Y.
		PlayerLoop.RunUntil(() => ball.Velocity.y < 0f, 600);
		Assert.True(ball.Position.y > Host.EDGE_TOP_Y - 1f);
		PlayerLoop.RunUntil(() => world_objects.get_spawned_object_count(Vitality.One) < Host.LEVEL_BRICK_CELLS.Length, 600);

		// The first brick has been destroyed while the ball was falling, so the ball must be
		// moving up again and the score must hold exactly one brick's points.
		Assert.True(ball.Velocity.y > 0f);
		Assert.Equal(Host.LEVEL_BRICK_CELLS.Length - 1, world_objects.get_spawned_object_count(Vitality.One));
		Assert.Equal(Host.BRICK_POINTS, resources.get_amount(PlayerResourceType.LevelScore));
	}

	[Fact]
	public void a_ball_that_reaches_the_paddle_bounces_back_up()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		Ball ball = launch_ball(new Vector2(0.5f, 4f));
		PlayerLoop.RunUntil(() => world_objects.get_spawned_object_count(Vitality.One) < Host.LEVEL_BRICK_CELLS.Length, 600);
		PlayerLoop.RunUntil(() => ball.Velocity.y < 0f, 600);

		// The paddle is moved under the falling ball.
		for (int frames = 0; frames < 600 && paddle.BallBounces == 0 && balls.BallState == BallState.InPlay; frames++)
		{
			touch(new Vector2(ball.Position.x, -4f), frames == 0 ? TouchPhase.Began : TouchPhase.Moved);
			PlayerLoop.Step();
		}

		Assert.Equal(1, paddle.BallBounces);
		Assert.True(ball.Velocity.y > 0f);
		Assert.Equal(BallState.InPlay, balls.BallState);
	}

	[Fact]
	public void a_ball_lost_in_the_fail_zone_is_counted_and_the_next_ball_waits_on_the_paddle()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		Host.start_level(0);
		launch_ball(new Vector2(0.5f, 4f));

		PlayerLoop.RunUntil(() => balls.LostBallCount > 0, 2000);

		Assert.Equal(1, balls.LostBallCount);
		Assert.Equal(BallState.PendingLaunch, balls.BallState);
		// Three balls at the start, one spent by the launch, and losing the ball takes nothing
		// more. The next ball sits no higher than half a unit above the launch centre.
		Assert.Equal(2, resources.get_amount(PlayerResourceType.LevelBalls));
		Assert.True(balls.LaunchBall.Position.y < paddle.LaunchTransformCenter.position.y + 0.5f);
	}

	[Fact]
	public void destroying_every_brick_completes_the_level_objectives()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		LevelBase level = Host.start_level(0);
		ObjectiveBase completed = null;
		LevelBase.on_all_objectives_complete_event += objective => completed = objective;
		// HUDTop shows the objective's progress in the level.
		UILabel progress = UIManager.HUDTop.GetComponentInChildren<WidgetObjectiveProgress>().transform.Find("m_label_progress").GetComponent<UILabel>();
		Assert.Equal("0/" + Host.LEVEL_BRICK_CELLS.Length, progress.text);
		launch_ball(Vector2.up);

		// Each brick gets one point of impact damage and two frames. Checking completed before
		// each hit proves the event waits for the last brick.
		foreach (WorldObjectBase brick in world_objects.get_world_objects(WorldObjectType.Brick))
		{
			Assert.Null(completed);
			brick.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact });
			PlayerLoop.Run(2);
		}

		Assert.NotNull(completed);
		Assert.Equal(1f, level.ObjectivesProgress);
		Assert.Equal(Host.LEVEL_BRICK_CELLS.Length + "/" + Host.LEVEL_BRICK_CELLS.Length, progress.text);
	}
}
