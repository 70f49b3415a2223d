using UnityEngine;
using Xunit;

// Job 13: a turret fires at the paddle while a ball is in play; its projectile's hit puts a status effect on the paddle
// (a stun holds it still) which a swipe shakes off.
public class EnemyTests
{
	static Paddle paddle { get { return MonoBehaviourSingleton<Paddle>.Instance; } }

	static string turret(ProjectileType projectile_type, float status_effect_duration)
	{
		// InvariantCulture keeps the duration written with a '.' in the JSON on any locale. The
		// doubled braces are literal braces in string.Format.
		string values = string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"\"m_projectile_data\":{{\"m_projectile_type\":{0},\"m_direction\":{1},\"m_projectile_target_type\":{2},\"m_homing_type\":-1," +
			"\"m_target_world_object_types\":[],\"m_target_cells\":[],\"m_launch_delay\":{{\"m_value_easy\":0.5,\"m_value_hard\":0.5}}," +
			"\"m_projectile_speed\":{{\"m_value_easy\":8,\"m_value_hard\":8}},\"m_status_effect_duration\":{{\"m_value_easy\":{3},\"m_value_hard\":{3}}},\"m_is_valid\":true}}",
			(int)projectile_type, (int)ProjectileDirection.Direct, (int)ProjectileTargetType.Player, status_effect_duration);
		// Vitality.Invulnerable keeps the ball from destroying the turret before it fires.
		return SpecialBlockTests.world_object(WorldObjectType.Turret, Host.TURRET_1X1_RESOURCE_ID, 10, 8, Vitality.Invulnerable, values);
	}

	static void touch(float x, TouchPhase phase)
	{
		// The touch is queued and read on the one step that follows, so each call is exactly one
		// frame of input.
		Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(x, -4f)), phase = phase });
		PlayerLoop.Step();
	}

	// Runs until one of the turret's projectiles ends its flight on the paddle.
	static void run_until_the_paddle_is_hit()
	{
		bool hit = false;
		// The flag is OR-ed, so a later projectile ending elsewhere cannot clear a hit already
		// seen.
		ProjectileBase.on_projectile_murder_event += p => hit |= p.Position.y < Host.PADDLE_Y + 1f;
		PlayerLoop.RunUntil(() => hit, 600);
		Assert.True(hit);
	}

	[Fact]
	public void a_turret_projectile_stuns_the_paddle_until_a_swipe_shakes_it_off()
	{
		SpecialBlockTests.start_level_with(turret(ProjectileType.Turret_00, 10f));
		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		run_until_the_paddle_is_hit();
		float x = paddle.transform.position.x;

		// Stunned: the paddle does not follow a held touch.
		touch(3f, TouchPhase.Began);
		// Twenty held frames at x = 3 would move a free paddle. The position checked to 3 decimals
		// shows it stayed put.
		for (int i = 0; i < 20; i++) touch(3f, TouchPhase.Stationary);
		touch(3f, TouchPhase.Ended);
		Assert.Equal(x, paddle.transform.position.x, 3);

		// A swipe one way and back ends the stun long before its time: the paddle follows again.
		touch(0f, TouchPhase.Began);
		touch(2f, TouchPhase.Moved);
		touch(0f, TouchPhase.Moved);
		for (int i = 0; i < 30; i++) touch(3f, TouchPhase.Moved);

		// This is checked to 1 decimal place: after 30 moves the paddle has caught up with the
		// touch at x = 3.
		Assert.Equal(3f, paddle.transform.position.x, 1);
	}
}
