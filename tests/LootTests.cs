/*
 * Checks loot dropped by a destroyed brick. Each test starts a level with a single 1x1 brick at
 * cell (7, 5) carrying loot data of one variant, destroys the brick with one impact, and runs
 * frames until the loot count falls back to zero. The score test leaves the ball waiting on the
 * paddle. The gem test launches the ball first and then checks that it is still in play when the
 * gems arrive.
 */
using UnityEngine;
using Xunit;

// Job 14: loot a destroyed brick drops falls to the paddle, which catches it (PaddleCollision → Paddle.on_collision →
// LootBase.acquire) and is granted its resource.
public class LootTests
{
	static PlayerResourceManager resources { get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; } }
	static LootManager loot { get { return MonoBehaviourSingleton<LootManager>.Instance; } }

	static string brick_with_loot(LootTableVariant variant)
	{
		// The variant goes in as its int value, and m_player_resource_type is -1; the doubled
		// braces are literal braces for string.Format.
		return SpecialBlockTests.world_object(WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, 7, 5, Vitality.One,
			string.Format("\"m_loot_data\":{{\"m_loot_table_variant\":{0},\"m_player_resource_type\":-1,\"m_is_valid\":true}}", (int)variant));
	}

	static void destroy_brick()
	{
		// One point of impact damage is enough because the brick was placed with Vitality.One.
		LevelCells.get_cell(7, 5).WorldObject.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact });
		PlayerLoop.Run(2);
	}

	[Fact]
	public void score_loot_from_a_destroyed_brick_starts_at_the_brick_homes_to_the_waiting_paddle_and_adds_its_points()
	{
		SpecialBlockTests.start_level_with(brick_with_loot(Host.LOOT_VARIANT_SCORE));
		Vector2 spawned_at = Vector2.zero;
		LootManager.on_loot_spawned_event += l => spawned_at = l.Position;

		destroy_brick();
		Assert.Equal(1, loot.NumSpawned);
		// The spawn handler records the loot's starting position, which must be the brick's own
		// cell.
		Assert.Equal((Vector2)LevelCells.get_cell(7, 5).Position, spawned_at);
		// The brick's points are counted as soon as it breaks, before the loot is caught.
		Assert.Equal(Host.BRICK_POINTS, resources.get_amount(PlayerResourceType.LevelScore));

		// Waits up to 600 frames for the loot to reach the paddle and be collected.
		PlayerLoop.RunUntil(() => loot.NumSpawned == 0, 600);

		Assert.Equal(Host.BRICK_POINTS + Host.LOOT_SCORE, resources.get_amount(PlayerResourceType.LevelScore));
	}

	[Fact]
	public void gem_loot_falling_with_a_ball_in_play_onto_the_paddle_under_it_adds_the_gems()
	{
		SpecialBlockTests.start_level_with(brick_with_loot(Host.LOOT_VARIANT_GEMS));
		int gems = resources.get_amount(PlayerResourceType.CurrencyPremium);

		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		destroy_brick();
		Assert.Equal(1, loot.NumSpawned);
		PlayerLoop.RunUntil(() => loot.NumSpawned == 0, 600);

		Assert.Equal(BallState.InPlay, MonoBehaviourSingleton<BallManager>.Instance.BallState);
		Assert.Equal(gems + Host.LOOT_GEMS, resources.get_amount(PlayerResourceType.CurrencyPremium));
	}
}
