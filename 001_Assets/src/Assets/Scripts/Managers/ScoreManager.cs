/*
 * Estimates a level's achievable score and its three score tiers, and awards score during play by
 * listening to static game events. calculate_score adds ball and perfect bonuses, the base points
 * of each world object plus the average value of its loot table, and the expected celebration
 * loot. It then writes the total and the tier thresholds into the level's ScoreDefinition. At
 * runtime, Awake registers the singleton and subscribes three listeners, which add LevelScore
 * through PlayerResourceManager; OnDestroy removes them. Both paths read the same editor-set
 * points tables, searched linearly so the first matching entry wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public class ScoreManager : MonoBehaviourSingleton<ScoreManager>
{
	// Serialized in editor:
	[SerializeField] private int m_default_points = 0;
	[SerializeField] private int m_points_incremental_units = 0;
	[SerializeField] private int m_bonus_per_ball = 0;
	[SerializeField] private int m_bonus_perfect = 0;
	[SerializeField] PointsPerVitality[] m_points_per_vitality = null;
	[SerializeField] PointsPerPlayerResource[] m_points_per_player_resource = null;
	[Range(0f, 1f)][SerializeField] private float m_tier_two_percent = 0;
	[Range(0f, 1f)][SerializeField] private float m_tier_three_percent = 0;

	public int BonusPerBall { get { return m_bonus_per_ball; } }
	public int BonusPerfect { get { return m_bonus_perfect; } }

	public void calculate_score(LevelBase level, LevelType level_type, List<WorldObjectBase> world_objects)
	{
		if (level == null)
			return;
		
		float total_score = 0f;
		
		// start with bonus points
		total_score += (level.StartingBalls - 1) * m_bonus_per_ball;
		total_score += m_bonus_perfect;

		// add score for worldobjects
		foreach (WorldObjectBase world_object in world_objects)
		{
			total_score += get_average_points(world_object);
		}

		// points for the celebration balls
		LootTableVariant current_variant = LootTableVariant.Celebration_Ball_A;
		for (int i = 0; i < level.StartingBalls - 1; ++i)
		{
			float score = get_average_points(LootManager.Instance.LootTables.Find(x => x.LootTableVariant == current_variant));
			// The per-roll average is scaled by the expected number of rolls for that variant.
			score *= LevelManager.Instance.LevelCelebration.get_average_num_loot_rolls(current_variant);
			total_score += score;
			
			current_variant++;
		}
		
		// points for the celebration explosions
		current_variant = LootTableVariant.Celebration_Explosion_A;
		// The explosion count depends on the level type, so each type can reward a different
		// number of explosion tables.
		int num_explosions = LevelManager.Instance.LevelCelebration.get_num_explosions(level_type);
		for (int i = 0; i < num_explosions; ++i)
		{
			float score = get_average_points(LootManager.Instance.LootTables.Find(x => x.LootTableVariant == current_variant));
			score *= LevelManager.Instance.LevelCelebration.get_average_num_loot_rolls(current_variant);
			total_score += score;
			
			current_variant++;
		}
		
		// finally set the score levels
		level.ScoreDefinition.ScoreTotal = Mathf.FloorToInt(total_score);
		// Tier one counts only the base points of the level's objects, with no loot or bonuses.
		level.ScoreDefinition.ScoreTierOne = calculate_min_score(level, world_objects);
		// Tier two is the larger of tier one and a share of the total, e.g. total 10000 at 0.6
		// gives 6000, but tier one 7000 wins; the result is then rounded to the incremental unit.
		level.ScoreDefinition.ScoreTierTwo = MathHelper.round_to_multiple(Mathf.Max(level.ScoreDefinition.ScoreTierOne, total_score * m_tier_two_percent), m_points_incremental_units);
		// Clamping to tier two before rounding keeps tier three from falling below tier two's
		// value.
		level.ScoreDefinition.ScoreTierThree = MathHelper.round_to_multiple(Mathf.Max(level.ScoreDefinition.ScoreTierTwo, total_score * m_tier_three_percent), m_points_incremental_units);
	}

	/// <summary>
	/// Calls to this method are dropped from builds without the UNITY_EDITOR symbol.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public void editor_sort_points()
	{
		// Lookups return the first match, so this order also decides which of two duplicate
		// entries is used.
		Array.Sort(m_points_per_vitality, compare_points_per_vitality);
		Array.Sort(m_points_per_player_resource, compare_points_per_player_resource);
	}

	public int get_points(PlayerResourceChangeData player_resource_change_data)
	{
		PointsPerPlayerResource data = Array.Find(m_points_per_player_resource, x => x.PlayerResourceType == player_resource_change_data.PlayerResourceType);
		if (data == null) return 0;
		// Scales linearly with the change, so a negative amount gives negative points.
		return player_resource_change_data.ChangeAmount * data.Points;
	}

	private int get_base_points(WorldObjectBase world_object)
	{
		if (world_object == null) return 0;

		// find points to give
		PointsPerVitality data = Array.Find(m_points_per_vitality, x => x.WorldObjectType == world_object.WorldObjectType && x.Vitality == world_object.Vitality);
		// An unlisted type and vitality pair falls back to the default points, whereas an unlisted
		// resource type is worth 0.
		if (data == null) return m_default_points;

		return data.Points;
	}
	private int get_average_points(WorldObjectBase world_object)
	{
		// get base points for world object
		int points = get_base_points(world_object);
		
		// get loot table and add points for it as well
		if (world_object.LootTableEntryData != null)
		{
			LootTable loot_table = LootManager.Instance.LootTables.Find(x => x.LootTableVariant == world_object.LootTableEntryData.LootTableVariant);
			points += get_average_points(loot_table);
		}

		return points;
	}
	private int get_average_points(LootTable loot_table)
	{
		int points = 0;
		
		if (loot_table == null)
			return points;

		// loot tables can have empty entries, divvy up points to the average of each award
		int total_weight = WeightedObjectHelper.get_total_weight(loot_table.Entries);
		// Returning early avoids dividing by a zero total weight.
		if (total_weight == 0) return points;

		// for each award, grab the matching points
		foreach (var entry in loot_table.Entries)
		{
			foreach (var player_resource in entry.PlayerResources)
			{
				PointsPerPlayerResource points_per_player_resource = Array.Find(m_points_per_player_resource, x => x.PlayerResourceType == player_resource.PlayerResourceType);
				if (points_per_player_resource == null) continue;
				
				// Each resource's share is rounded up separately, so a table with many small
				// shares can score above its exact average.
				points += Mathf.CeilToInt((points_per_player_resource.Points * player_resource.ChangeAmount * entry.Weight) / (float)total_weight);
			}
		}

		return points;
	}
	private int calculate_min_score(LevelBase level, List<WorldObjectBase> world_objects)
	{
		int min_score = 0;

		// make sure to add all blocks in level
		foreach (WorldObjectBase world_object in world_objects)
		{
			// Null entries in the list add 0 through get_base_points.
			min_score += get_base_points(world_object);
		}

		return min_score;
	}

	#region Editor
	/// <summary>
	/// Orders by object type, then vitality, then points, all ascending; the Equals check returns 0
	/// at once when both arguments are the same instance.
	/// </summary>
	private static int compare_points_per_vitality(PointsPerVitality a, PointsPerVitality b)
	{
		if (a.Equals(b)) return 0;
		
		int result = a.WorldObjectType.CompareTo(b.WorldObjectType);
		if (result != 0) return result;
		
		result = a.Vitality.CompareTo(b.Vitality);
		if (result != 0) return result;
		
		return a.Points.CompareTo(b.Points);
	}
	private static int compare_points_per_player_resource(PointsPerPlayerResource a, PointsPerPlayerResource b)
	{
		if (a.Equals(b)) return 0;
		
		int result = a.PlayerResourceType.CompareTo(b.PlayerResourceType);
		if (result != 0) return result;
		
		return a.Points.CompareTo(b.Points);
	}

	[Serializable]
	private class PointsPerVitality
	{
		// Serialized in editor:
		[SerializeField] private int m_points = 0;
		[SerializeField] private WorldObjectType m_world_object_type = WorldObjectType.Invalid;
		[SerializeField] private Vitality m_vitality = Vitality.One;
		
		public WorldObjectType WorldObjectType { get { return m_world_object_type; } }
		public Vitality Vitality { get { return m_vitality; } }
		public int Points { get { return m_points; } }
	}
	[Serializable]
	private class PointsPerPlayerResource
	{
		// Serialized in editor:
		[SerializeField] private int m_points = 0;
		[SerializeField] private PlayerResourceType m_player_resource_type = PlayerResourceType.Invalid;

		public PlayerResourceType PlayerResourceType { get { return m_player_resource_type; } }
		public int Points { get { return m_points; } }
	}
	#endregion

	#region RuntimeEvents
	private void on_all_objectives_complete_listener(ObjectiveBase final_objective)
	{
		// The ball count is read at the moment the final objective completes.
		int ball_count = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.LevelBalls);
		
		// blast off egg has one ball to start, so if we end with one ball, it counts
		if (ball_count >= LevelManager.Instance.CurrentLevel.StartingBalls - 1)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.LevelScore, BonusPerfect, PlayerResourceSource.Objective);
		}
		
		// The per-ball bonus is paid for every remaining ball, whether or not the perfect bonus
		// was earned.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.LevelScore, BonusPerBall * ball_count, PlayerResourceSource.Objective);
	}
	private void on_loot_acquired_listener(LootEventData loot_event_data)
	{
		int total_points = 0;
		
		// for each player resource, add to total points
		foreach (PlayerResourceChangeData player_resource in loot_event_data.PlayerResources)
		{
			// if it's score itself, we don't care about it. (We'd get infinite score)
			if (player_resource.PlayerResourceType == PlayerResourceType.LevelScore)
				continue;

			PointsPerPlayerResource points_per_player_resource = Array.Find(m_points_per_player_resource, x => x.PlayerResourceType == player_resource.PlayerResourceType);
			if (points_per_player_resource == null) continue;

			// Resources with no points entry are skipped, and positive and negative changes can
			// cancel out.
			total_points += points_per_player_resource.Points * player_resource.ChangeAmount;
		}
		
		// Skipping a zero total avoids firing a score change that adds nothing.
		if (total_points == 0)
			return;
		
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.LevelScore, total_points, PlayerResourceSource.Loot);
	}
	private void on_world_object_murder_complete_listener(DamageEventData damage_event_data)
	{
		// Friendly fire kills give no points.
		if (damage_event_data.DamageType == DamageType.FriendlyFire)
			return;
		
		// The cast gives null for a victim that is not a WorldObjectBase, which yields 0 points.
		int points = get_base_points(damage_event_data.Victim as WorldObjectBase);
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.LevelScore, points, PlayerResourceSource.WorldObject);
	}
	#endregion

	#region EventHandlers/ColliderEvents/CollisionEvents
	private void Awake()
	{
		// The listeners are on static events, so OnDestroy must remove them; otherwise the events
		// keep calling a destroyed instance.
		MonoBehaviourSingleton<ScoreManager>.Instance = this;
		LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
		LootBase.on_loot_acquired_event += on_loot_acquired_listener;
		WorldObjectBase.on_world_object_murder_complete_event += on_world_object_murder_complete_listener;
	}
	private void OnDestroy()
	{
		LevelBase.on_all_objectives_complete_event -= on_all_objectives_complete_listener;
		LootBase.on_loot_acquired_event -= on_loot_acquired_listener;
		WorldObjectBase.on_world_object_murder_complete_event -= on_world_object_murder_complete_listener;
	}
	#endregion
}
