using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI State designed to reflect a ball
/// </summary>
public class AIStateHitReflection : AIStateBase
{
	public override List<DynamicDifficultyFloat> fetch_dynamic_difficulty_floats()
	{
		List<DynamicDifficultyFloat> dynamic_difficulty_float_list = base.fetch_dynamic_difficulty_floats();

		dynamic_difficulty_float_list.Add(m_min_speed_increase);
		dynamic_difficulty_float_list.Add(m_percent_gain);

		return dynamic_difficulty_float_list;
	}

	/// <summary>
	/// Compute reflection direction randomly within threshold and compute acceleration given config
	/// </summary>
	/// <param name="direction"></param>
	/// <param name="ball"></param>
	/// <returns></returns>
	public float reflect_and_boost(ref Vector2 direction, Ball ball)
	{
		// rotate starting direction to input direction
		Vector2 direction_left = Vector2.zero;

		switch(m_reflect_direction)
		{
			case WorldObjectDirection.None:
			{
				direction_left = -direction.normalized;

				break;
			}
			case WorldObjectDirection.Down:
			{
				direction_left = -Vector2.up;

				break;
			}
			case WorldObjectDirection.Up:
			{
				direction_left = Vector2.up;

				break;
			}
			case WorldObjectDirection.Left:
			{
				direction_left = -Vector2.right;

				break;
			}
			case WorldObjectDirection.Right:
			{
				direction_left = Vector2.right;

				break;
			}
		}

		Vector2 ball_direction_to_target = (Vector2)(ball.Position - Enemy.Center);

		if(Vector2.Dot(ball_direction_to_target.normalized, direction_left) <= Mathf.Cos(m_boost_angle_threshold * Mathf.Deg2Rad))
		{
			return 0.0f;
		}

		float rand_degrees = Random.Range(-m_max_reflection_angle, m_max_reflection_angle);
		direction = MathHelper.rotate(direction_left, (rand_degrees * Mathf.Deg2Rad));

		float acceleration = Mathf.Min(ball.AccelerationTime + m_min_speed_increase.Value + (m_percent_gain.Value * (ball.AccelerationDuration - ball.AccelerationTime)), ball.AccelerationDuration);
		
		return acceleration;
	}

	[SerializeField]
	private WorldObjectDirection m_reflect_direction;
	// degrees AFTER the ball has already been reflected to m_reflect_direction
	[SerializeField]
	[Range(0.0f, 180.0f)]
	private float m_max_reflection_angle;
	// degrees threshold. If the ball direction is perpendicular to m_reflect_direction, no acceleration
	[SerializeField]
	[Range(0.0f, 90.0f)]
	private float m_boost_angle_threshold;

	// min speed gain = ball.AccelerationTime + m_min_speed_increase, but never faster than ball.AccelerationDuration
	[SerializeField]
	private DynamicDifficultyFloat m_min_speed_increase = null;
	// speed gain = min(ball.AccelerationTime + m_min_speed_increase + m_percent_gain * (ball.AccelerationDuration - ball.AccelerationTime), ball.AccelerationDuration)
	[SerializeField]
	private DynamicDifficultyFloat m_percent_gain = null;


}
