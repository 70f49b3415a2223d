using UnityEngine;
using Xunit;

// Job 13: the status effects a turret's projectile puts on the paddle: a charge (Turret_02) knocks it back, slime (Turret_01)
// slows it.
public class PaddleStatusEffectTests
{
	static Paddle paddle { get { return MonoBehaviourSingleton<Paddle>.Instance; } }

	static void start_level_with_turret(ProjectileType projectile_type, float launch_delay, float status_effect_duration)
	{
		// The invariant culture keeps 0.5 written with a dot in the JSON whatever the machine's
		// locale. Argument {4} fills both launch delays and {3} both durations.
		string values = string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"\"m_projectile_data\":{{\"m_projectile_type\":{0},\"m_direction\":{1},\"m_projectile_target_type\":{2},\"m_homing_type\":-1," +
			"\"m_target_world_object_types\":[],\"m_target_cells\":[],\"m_launch_delay\":{{\"m_value_easy\":{4},\"m_value_hard\":{4}}}," +
			"\"m_projectile_speed\":{{\"m_value_easy\":8,\"m_value_hard\":8}},\"m_status_effect_duration\":{{\"m_value_easy\":{3},\"m_value_hard\":{3}}},\"m_is_valid\":true}}",
			(int)projectile_type, (int)ProjectileDirection.Direct, (int)ProjectileTargetType.Player, status_effect_duration, launch_delay);
		// The turret is invulnerable, so the ball cannot destroy it before it fires.
		SpecialBlockTests.start_level_with(SpecialBlockTests.world_object(WorldObjectType.Turret, Host.TURRET_1X1_RESOURCE_ID, 10, 8, Vitality.Invulnerable, values));
		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		bool hit = false;
		// Counts only a projectile that dies within a unit above the paddle, which means it struck
		// the paddle.
		ProjectileBase.on_projectile_murder_event += p => hit |= p.Position.y < Host.PADDLE_Y + 1f;
		PlayerLoop.RunUntil(() => hit, 600);
		Assert.True(hit);
	}

	static void hold_touch(float x, int frames)
	{
		// A touch begins, then moves once per frame at the same point, so the paddle keeps being
		// pulled toward it.
		Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(x, -4f)), phase = TouchPhase.Began });
		PlayerLoop.Step();
		for (int i = 0; i < frames; i++)
		{
			Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(x, -4f)), phase = TouchPhase.Moved });
			PlayerLoop.Step();
		}
	}

	[Fact]
	public void a_charge_knocks_the_paddle_back_and_holds_it_until_the_effect_is_over()
	{
		// One shot in three seconds, which knocks the paddle back for half a second.
		start_level_with_turret(ProjectileType.Turret_02, 3f, 0.5f);
		Transform hero = paddle.transform.Find("m_hero_visual");
		float x = paddle.transform.position.x;

		hold_touch(x + 3f, 5);
		Assert.True(hero.localPosition.y < -0.1f);
		// During the knockback the paddle must not move, to three decimal places, even though the
		// touch pulls it.
		Assert.Equal(x, paddle.transform.position.x, 3);

		// Once the knockback is over the hero is back in place and the paddle follows the touch again.
		hold_touch(x + 3f, 60);
		Assert.Equal(0f, hero.localPosition.y, 3);
		// Checked to one decimal place, because the paddle closes in on the touch rather than
		// jumping to it.
		Assert.Equal(x + 3f, paddle.transform.position.x, 1);
	}

	[Fact]
	public void slime_slows_the_paddle_which_still_follows_a_touch()
	{
		start_level_with_turret(ProjectileType.Turret_01, 0.5f, 10f);
		float x = paddle.transform.position.x;

		// Unslowed, the paddle reaches a touch this far within 7 frames; slowed, it is well short of it after 10.
		hold_touch(x + 3f, 10);

		float moved = paddle.transform.position.x - x;
		Assert.True(moved > 0.2f, "moved " + moved);
		Assert.True(moved < 1.5f, "moved " + moved);
	}
}
