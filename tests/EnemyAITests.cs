using UnityEngine;
using Xunit;

// Job 13: an enemy acts through the AI its kingdom's behaviours give it (KingdomManager.assign_ai): it idles, then fires at
// the paddle, but only once a ball is in play.
public class EnemyAITests
{
	[Fact]
	public void an_enemy_fires_at_the_paddle_through_its_ai_once_a_ball_is_in_play()
	{
		SpecialBlockTests.start_level_with(SpecialBlockTests.world_object(WorldObjectType.Enemy, Host.ENEMY_1X1_RESOURCE_ID, 10, 8, Vitality.Two,
			"\"m_enemy_data\":{\"m_waypoints\":[],\"m_ai_variant\":-1}"));
		int launched = 0;
		int hit_paddle = 0;
		ProjectileBase.on_projectile_murder_event += p => { launched++; if (p.Position.y < Host.PADDLE_Y + 1f) hit_paddle++; };
		Assert.NotNull(Object.FindObjectOfType<AIStateMachine>());

		// While the ball waits on the paddle, the enemy only idles.
		PlayerLoop.Run(120);
		Assert.Equal(0, launched);

		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		PlayerLoop.RunUntil(() => hit_paddle > 0, 600);

		Assert.Equal(1, hit_paddle);
	}
}
