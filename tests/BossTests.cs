using UnityEngine;
using Xunit;

// Job 13: a boss (the slime) acts through its AI: it spits slime at the paddle, which slows it; the level's objective is to
// destroy it, and killing it completes the level's objectives.
public class BossTests
{
	static Paddle paddle { get { return MonoBehaviourSingleton<Paddle>.Instance; } }

	// The first level, made a boss level holding only the slime boss (4x3 cells from column 5, row 8), whose objective is to destroy it.
	static WorldObjectBase start_boss_level()
	{
		Scene.reset();
		Scene.boot_tutorials_read();
		LevelDefinition definition = MonoBehaviourSingleton<LevelManager>.Instance.LevelDefinitions[0];
		JsonUtility.FromJsonOverwrite("{\"m_level_type\":" + (int)LevelType.DestroyBoss + "}", definition);
		definition.setup(definition.Index, definition.DisplayIndex);
		GameObject prefab = Resources.Load<GameObject>(Host.level_path(0));
		JsonUtility.FromJsonOverwrite("{\"m_world_object_data\":[" + SpecialBlockTests.world_object(WorldObjectType.BossSlime, Host.BOSS_SLIME_4X3_RESOURCE_ID, 5, 8,
			Host.BOSS_SLIME_VITALITY, "\"m_footprint\":" + (int)Footprint._4x3 + ",\"m_enemy_data\":{\"m_waypoints\":[],\"m_ai_variant\":-1},\"m_spawnable_data\":[]") + "]}",
			prefab.GetComponent<LevelBase>());
		Host.add<ObjectiveDestroyType>(Host.child(prefab.transform, "Objective"), "{\"m_total_target_count\":1,\"m_target_type\":" + (int)WorldObjectType.BossSlime + "}");
		Host.start_level(0);
		return LevelCells.get_cell(5, 8).WorldObject;
	}

	[Fact]
	public void the_slime_boss_spits_at_the_paddle_slowing_it_and_killing_it_completes_the_level_objective()
	{
		WorldObjectBase boss = start_boss_level();
		Assert.IsType<WorldObjectBossSlime>(boss);
		ObjectiveBase completed = null;
		LevelBase.on_all_objectives_complete_event += objective => completed = objective;
		bool spat_on_paddle = false;
		ProjectileBase.on_projectile_murder_event += p => spat_on_paddle |= p.Position.y < Host.PADDLE_Y + 1f;

		GameplayTests.launch_ball(new Vector2(-1f, 1f));
		PlayerLoop.RunUntil(() => spat_on_paddle, 600);
		Assert.True(spat_on_paddle);

		// Slowed: within 10 frames an unslowed paddle reaches a touch 3 units away; this one is well short of it.
		float x = paddle.transform.position.x;
		Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(x + 3f, -4f)), phase = TouchPhase.Began });
		PlayerLoop.Step();
		for (int i = 0; i < 10; i++)
		{
			Input.QueueTouch(new Touch { position = Camera.main.WorldToScreenPoint(new Vector2(x + 3f, -4f)), phase = TouchPhase.Moved });
			PlayerLoop.Step();
		}
		Assert.InRange(paddle.transform.position.x - x, 0.05f, 1.5f);

		// Damaged, the boss lives on; killed, the level's objective is complete.
		Assert.True(boss.CurrentHP > 1);
		boss.apply_damage(new DamageEventData { Amount = boss.CurrentHP - 1, DamageType = DamageType.Impact });
		PlayerLoop.Run(5);
		Assert.Equal(1, boss.CurrentHP);
		Assert.Null(completed);

		boss.apply_damage(new DamageEventData { Amount = 1, DamageType = DamageType.Impact });
		PlayerLoop.Run(5);
		Assert.IsType<ObjectiveDestroyType>(completed);
		Assert.Equal(0, MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(WorldObjectType.BossSlime));
	}
}
