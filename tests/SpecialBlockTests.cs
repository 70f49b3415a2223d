/*
 * Builds levels from JSON world-object data and checks what each special block does when it is
 * destroyed or hit. world_object formats one entry, and start_level_with writes those entries plus
 * a corner brick into level 0's prefab and starts that level. hit applies one impact damage and
 * runs two frames so the reactions can happen. Cells are addressed by column and row through
 * LevelCells, and counts come from WorldObjectManager's spawned objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Job 12: the special blocks, each destroyed (or hit) through the game's own entry points in a level that holds them.
public class SpecialBlockTests
{
	static WorldObjectManager world_objects { get { return MonoBehaviourSingleton<WorldObjectManager>.Instance; } }

	/// <summary>A world object of a level's data at a cell, with more of its saved values when given.</summary>
	public static string world_object(WorldObjectType type, int resource_id, int column, int row, Vitality vitality = Vitality.One, string values = null)
	{
		// Doubled braces are literal braces in string.Format. Extra values are appended after a
		// comma, so they must be JSON members without their own braces. Example: a brick with id 9
		// at column 7, row 5 and the default vitality ends in
		// "m_resource_id":9,"m_column":7,"m_row":5}.
		return string.Format("{{\"m_world_object_type\":{0},\"m_vitality\":{1},\"m_visaul_variant\":0,\"m_resource_id\":{2},\"m_column\":{3},\"m_row\":{4}{5}}}",
			(int)type, (int)vitality, resource_id, column, row, values == null ? "" : "," + values);
	}

	/// <summary>
	/// Boots and starts the first level holding these world objects (and a one-hit brick in a top corner, so the level
	/// does not end when they are gone) instead of its own; returns when the first ball waits on the paddle.
	/// </summary>
	public static LevelBase start_level_with(params string[] objects)
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		LevelBase prefab = Resources.Load<GameObject>(Host.level_path(0)).GetComponent<LevelBase>();
		string corner_brick = world_object(WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, 0, 16);
		// FromJsonOverwrite replaces only m_world_object_data and leaves the prefab's other fields
		// as they were. It writes into the loaded prefab itself, which start_level then builds
		// from; the chain test's second Host.start_level(0) relies on that same data.
		JsonUtility.FromJsonOverwrite("{\"m_world_object_data\":[" + string.Join(",", objects.Append(corner_brick)) + "]}", prefab);
		return Host.start_level(0);
	}

	static WorldObjectBase at(int column, int row)
	{
		// Null when the cell holds nothing, which the switch test checks after the lock is gone.
		return LevelCells.get_cell(column, row).WorldObject;
	}

	static void hit(WorldObjectBase world_object, Vector2? normal = null)
	{
		// Normal is null for a hit with no direction, or a vector for blocks whose damage depends
		// on the side that is hit.
		world_object.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact, Normal = normal });
		PlayerLoop.Run(2);
	}

	[Fact]
	public void an_explosive_destroyed_deals_two_to_its_row_and_column_neighbours_and_one_to_its_diagonals()
	{
		start_level_with(
			world_object(WorldObjectType.Explosive, Host.EXPLOSIVE_1X1_RESOURCE_ID, 7, 5),
			world_object(WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, 8, 5, Vitality.Three),
			world_object(WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, 8, 6, Vitality.Three),
			world_object(WorldObjectType.Brick, Host.BRICK_1X1_RESOURCE_ID, 7, 7, Vitality.Three));

		hit(at(7, 5));

		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Explosive));
		// The explosion at (7,5): (8,5) shares its row and drops from 3 to 1, (8,6) is diagonal
		// and drops to 2, and (7,7) is two rows away and keeps all 3.
		Assert.Equal(1, at(8, 5).CurrentHP);
		Assert.Equal(2, at(8, 6).CurrentHP);
		Assert.Equal(3, at(7, 7).CurrentHP);
	}

	[Fact]
	public void an_explosive_chain_cut_short_by_leaving_the_level_sets_off_nothing_in_the_next_attempt()
	{
		start_level_with(
			world_object(WorldObjectType.Explosive, Host.EXPLOSIVE_1X1_RESOURCE_ID, 12, 5),
			world_object(WorldObjectType.Explosive, Host.EXPLOSIVE_1X1_RESOURCE_ID, 13, 5),
			world_object(WorldObjectType.Explosive, Host.EXPLOSIVE_1X1_RESOURCE_ID, 3, 5),
			world_object(WorldObjectType.Explosive, Host.EXPLOSIVE_1X1_RESOURCE_ID, 4, 5));
		hit(at(3, 5));
		// Leaving the level right after the hit cuts the chain short; the new attempt that follows
		// must not resume any of it.
		MonoBehaviourSingleton<LevelManager>.Instance.quit_level(LevelQuitSource.LevelAbandoned);

		Host.start_level(0);
		hit(at(3, 5));
		PlayerLoop.Run(60);

		// Two of the four remain: the second hit clears the pair at columns 3 and 4, while the
		// pair at columns 12 and 13 is untouched.
		Assert.Equal(2, world_objects.get_spawned_object_count(WorldObjectType.Explosive));
	}

	[Fact]
	public void a_switch_destroyed_unlocks_its_lock()
	{
		// The target is given by type and cell, with no resource id, and its cell must match the
		// lock's cell at column 10, row 5.
		string lock_target = "{\"m_world_object_type\":" + (int)WorldObjectType.Lock + ",\"m_vitality\":0,\"m_visaul_variant\":0,\"m_column\":10,\"m_row\":5}";
		start_level_with(
			world_object(WorldObjectType.Switch, Host.SWITCH_1X1_RESOURCE_ID, 3, 5, Vitality.One, "\"m_targets\":[" + lock_target + "]"),
			world_object(WorldObjectType.Lock, Host.LOCK_1X1_RESOURCE_ID, 10, 5, Vitality.Invulnerable));
		WorldObjectBase lock_block = at(10, 5);

		// A lock cannot be broken by a hit.
		hit(lock_block);
		Assert.Equal(1, world_objects.get_spawned_object_count(WorldObjectType.Lock));

		// Destroying the switch removes the lock it targets as well, leaving the lock's cell
		// empty.
		hit(at(3, 5));

		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Switch));
		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Lock));
		Assert.Null(at(10, 5));
	}

	[Fact]
	public void a_spawner_destroyed_spawns_its_world_object_in_its_cell()
	{
		// The spawnable entry carries vitality 2 and no cell; the check at (7,5) shows the brick
		// appears in the spawner's own cell.
		string brick = "{\"m_world_object_type\":" + (int)WorldObjectType.Brick + ",\"m_vitality\":2,\"m_visaul_variant\":0,\"m_resource_id\":" +
			Host.BRICK_1X1_RESOURCE_ID + ",\"m_footprint\":0}";
		start_level_with(world_object(WorldObjectType.Spawner, Host.SPAWNER_1X1_RESOURCE_ID, 7, 5, Vitality.One,
			"\"m_spawner_mode\":0,\"m_spawnable_data\":[" + brick + "]"));

		hit(at(7, 5));

		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Spawner));
		WorldObjectBase spawned = at(7, 5);
		Assert.IsType<WorldObjectBrick>(spawned);
		Assert.Equal(Vitality.Two, spawned.Vitality);
		Assert.Equal(2, spawned.CurrentHP);
	}

	[Fact]
	public void a_treasure_chest_destroyed_drops_its_loot()
	{
		// Doubled braces are literal in string.Format, so m_loot_data is written as a nested JSON
		// object.
		string loot = string.Format("\"m_loot_data\":{{\"m_loot_table_variant\":{0},\"m_player_resource_type\":-1,\"m_is_valid\":true}}", (int)Host.LOOT_VARIANT_SCORE);
		start_level_with(world_object(WorldObjectType.TreasureChest, Host.TREASURE_CHEST_1X1_RESOURCE_ID, 7, 5, Vitality.One, loot));

		hit(at(7, 5));

		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.TreasureChest));
		Assert.Equal(1, MonoBehaviourSingleton<LootManager>.Instance.NumSpawned);
	}

	[Fact]
	public void a_rescue_destroyed_frees_a_villager_who_walks_away()
	{
		start_level_with(world_object(WorldObjectType.Rescue, Host.RESCUE_2X2_RESOURCE_ID, 6, 5));
		// The cell's position is read before the hit and used as the point where the villager
		// starts.
		Vector3 cell = LevelCells.get_cell(6, 5).Position;

		hit(at(6, 5));
		// Ten more frames let the villager move: it stays level with the cell to three decimals
		// but no longer shares its x.
		PlayerLoop.Run(10);

		// Single fails unless exactly one active villager exists; inactive ones are filtered out
		// first.
		Villager villager = Object.FindObjectsOfType<Villager>().Single(v => v.gameObject.activeInHierarchy);
		Assert.Equal(cell.y, villager.Position.y, 3);
		Assert.NotEqual(cell.x, villager.Position.x);
		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Rescue));
	}

	[Fact]
	public void an_anisotropic_brick_takes_no_damage_from_its_armoured_side()
	{
		start_level_with(world_object(WorldObjectType.Anisotropic, Host.ANISOTROPIC_1X1_RESOURCE_ID, 7, 5, Vitality.One,
			"\"m_anisotropic_direction\":" + (int)WorldObjectDirection.Up));
		WorldObjectBase brick = at(7, 5);

		// A hit whose normal points along the brick's Up direction deals nothing; the opposite
		// normal destroys it.
		hit(brick, Vector2.up);
		Assert.Equal(1, brick.CurrentHP);
		Assert.Equal(1, world_objects.get_spawned_object_count(WorldObjectType.Anisotropic));

		hit(brick, -Vector2.up);
		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Anisotropic));
	}

	[Fact]
	public void a_ball_through_an_elemental_takes_its_power_up_and_the_elemental_is_gone()
	{
		start_level_with(world_object(WorldObjectType.Elemental, Host.ELEMENTAL_1X1_RESOURCE_ID, 7, 5, Vitality.One,
			"\"m_power_up_type\":" + (int)PlayerResourceType.PowerUpFireball));
		PowerUpBall fireball = (PowerUpBall)MonoBehaviourSingleton<PowerUpManager>.Instance.get_power_up(PlayerResourceType.PowerUpFireball);

		Ball ball = GameplayTests.launch_ball(new Vector2(0.2f, 5.6f));
		// Stops as soon as the elemental is gone, or after 300 frames; the first assert below then
		// catches the case where it never went.
		PlayerLoop.RunUntil(() => world_objects.get_spawned_object_count(WorldObjectType.Elemental) == 0, 300);

		Assert.Equal(0, world_objects.get_spawned_object_count(WorldObjectType.Elemental));
		Assert.True(ball.is_power_up_active(fireball));
		// The y velocity is still positive, so passing through the elemental did not turn the ball
		// back.
		Assert.True(ball.Velocity.y > 0f);
	}
}
