/*
 * Loot that shows one of several visuals, and sets its acquisition sound, according to how much
 * level score its loot entry grants.
 */
using System;

public class LootLevelScore : LootBase
{
	[Serializable]
	private class VisualMapping
	{
		[UnityEngine.SerializeField] private UnityEngine.GameObject m_visual;
		[UnityEngine.SerializeField] private int m_score_threshold;
		[UnityEngine.SerializeField] private SoundType m_sound_type = SoundType.Invalid;
		
		public SoundType SoundType { get { return m_sound_type; } }
		public UnityEngine.GameObject Visual { get { return m_visual; } }
		public int ScoreThreshold { get { return m_score_threshold; } }
	}
	
	[UnityEngine.SerializeField] private VisualMapping[] m_mappings;
	
	public override void on_spawned(LootTable.Entry loot_entry, PathBaseSimple path, SpawnSource spawn_source)
	{
		base.on_spawned(loot_entry, path, spawn_source);
		
		// Every visual is hidden first so at most one is shown after the choice below.
		Array.ForEach(m_mappings, x => x.Visual.SetActive(false));

		int score_amount = 0;
		loot_entry.PlayerResources.ForEach(x => score_amount += x.PlayerResourceType == PlayerResourceType.LevelScore ? x.ChangeAmount : 0);
		
		// Keeps mappings whose threshold the score reaches and sorts them highest first; with
		// thresholds 0, 100 and 500 and a score of 250, the 100 mapping wins.
		VisualMapping[] candidates = Array.FindAll(m_mappings, x => score_amount >= x.ScoreThreshold);
		Array.Sort(candidates, (x, y) => y.ScoreThreshold.CompareTo(x.ScoreThreshold));
		
		// With no threshold reached, every visual stays hidden and m_sound_acquisition keeps its
		// previous value.
		if (candidates.Length == 0)
		{
			UnityEngine.Debug.LogError("LootLevelScore has no candidates for: " + loot_entry.ToString());
			return;
		}

		candidates[0].Visual.SetActive(true);
		m_sound_acquisition = candidates[0].SoundType;
	}
}
