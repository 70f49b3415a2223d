using UnityEngine;
using Xunit;

// Job 12: the air jet blows along its direction over its range: a ball that enters its wind is pushed that way.
public class AirJetTests
{
	[Fact]
	public void a_ball_entering_an_air_jets_wind_is_pushed_along_its_direction()
	{
		// A jet at the left of row 8 blowing right across the ball's straight path up from the paddle.
		SpecialBlockTests.start_level_with(SpecialBlockTests.world_object(WorldObjectType.AirJet, Host.AIR_JET_1X1_RESOURCE_ID, 2, 8, Vitality.Invulnerable,
			"\"m_anisotropic_direction\":" + (int)WorldObjectDirection.Right));
		Ball ball = GameplayTests.launch_ball(Vector2.up);
		Assert.Equal(0f, ball.Velocity.x, 2);
		float row_y = LevelCells.get_cell(2, 8).Position.y;

		PlayerLoop.RunUntil(() => ball.Position.y > row_y + 0.5f, 300);

		Assert.True(ball.Velocity.x > 1f, "velocity " + ball.Velocity);
		Assert.True(ball.Position.x > MonoBehaviourSingleton<Paddle>.Instance.transform.position.x + 0.1f);
	}
}
