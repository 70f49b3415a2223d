using UnityEngine;
using Xunit;

// Job 13: an enemy acts through the AI its kingdom's behaviours give it (KingdomManager.assign_ai): it idles and walks its
// patrol, and fires at the paddle, but only once a ball is in play.
public class EnemyAITests : LoggedTest
{
	[Fact]
	public void an_enemy_patrols_to_its_waypoint_and_fires_at_the_paddle_through_its_ai_once_a_ball_is_in_play()
	{
		SpecialBlockTests.start_level_with(SpecialBlockTests.world_object(WorldObjectType.Enemy, Host.ENEMY_1X1_RESOURCE_ID, 10, 8, Vitality.Two,
			"\"m_enemy_data\":{\"m_waypoints\":[{\"m_x\":10,\"m_y\":8},{\"m_x\":6,\"m_y\":8}],\"m_ai_variant\":-1}"));
		WorldObjectBase enemy = LevelCells.get_cell(10, 8).WorldObject;
		int launched = 0;
		int hit_paddle = 0;
		// The handler counts every projectile whose flight ends, and counts it as a paddle hit
		// only if it ends below PADDLE_Y + 1.
		ProjectileBase.on_projectile_murder_event += p => { launched++; if (p.Position.y < Host.PADDLE_Y + 1f) hit_paddle++; };
		Assert.NotNull(Object.FindObjectOfType<AIStateMachine>());

		// While the ball waits on the paddle, the enemy walks to its waypoint, but does not fire.
		PlayerLoop.RunUntil(() => enemy.Column == 6, 600);
		Assert.Equal(6, enemy.Column);
		Assert.Same(enemy, LevelCells.get_cell(6, 8).WorldObject);
		// No projectile has ended yet, so the enemy held its fire all the way to its waypoint
		// while the ball sat on the paddle.
		Assert.Equal(0, launched);

		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		PlayerLoop.RunUntil(() => hit_paddle > 0, 600);

		// The run stops on the first frame with a hit, so exactly one paddle hit is expected.
		Assert.Equal(1, hit_paddle);
	}

	[Fact]
	public void an_enemy_whose_patrol_has_a_single_waypoint_walks_to_it_without_an_error()
	{
		SpecialBlockTests.start_level_with(SpecialBlockTests.world_object(WorldObjectType.Enemy, Host.ENEMY_1X1_RESOURCE_ID, 10, 8, Vitality.Two,
			"\"m_enemy_data\":{\"m_waypoints\":[{\"m_x\":6,\"m_y\":8}],\"m_ai_variant\":-1}"));
		WorldObjectBase enemy = LevelCells.get_cell(10, 8).WorldObject;

		// With only one waypoint there is no second point to turn back to, yet the walk must still
		// end at column 6.
		PlayerLoop.RunUntil(() => enemy.Column == 6, 600);

		Assert.Same(enemy, LevelCells.get_cell(6, 8).WorldObject);
		// m_errors holds what LoggedTest captured, so this fails if the single-waypoint patrol
		// logged any error.
		Assert.Empty(m_errors);
	}
}
