/*
 * Shows the objective for the level being played: on each show it writes the objective text for
 * the current level and kingdom, then switches on only the visuals mapped to the current level
 * type and plays each matching mapping's clip. The animation is stopped first so a clip from an
 * earlier showing does not keep running. If no mapping matches, every visual is hidden and nothing
 * plays.
 */
using UnityEngine;
using System;

public class PopupLevelObjective : PopupTimed
{
	/// <summary>
	/// Inspector entry pairing a level type with the object to show and the clip to play for it.
	/// </summary>
	[Serializable]
	private class VisualMapping
	{
		[SerializeField]
		private GameObject m_visual;

		[SerializeField]
		private AnimationClip m_animation_clip;

		[SerializeField]
		private LevelType m_level_type = LevelType.Invalid;

		public GameObject Visual
		{
			get
			{
				return m_visual;
			}
		}

		public LevelType LevelType
		{
			get
			{
				return m_level_type;
			}
		}

		public AnimationClip AnimationClip
		{
			get
			{
				return m_animation_clip;
			}
		}
	}

	[SerializeField]
	private VisualMapping[] m_mappings;

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private UILabel m_label_objective;

	protected override void on_show_start()
	{
		base.on_show_start();
		m_animation.Stop();
		LevelType levelType = MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.LevelType;
		m_label_objective.text = StringDefinitions.build_description(levelType, MonoBehaviourSingleton<KingdomManager>.Instance.get_kingdom_type(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.Index));
		VisualMapping[] mappings = m_mappings;
		foreach (VisualMapping visualMapping in mappings)
		{
			if (visualMapping.LevelType == levelType)
			{
				visualMapping.Visual.SetActive(true);
				m_animation.Play(visualMapping.AnimationClip.name);
			}
			else
			{
				visualMapping.Visual.SetActive(false);
			}
		}
	}
}
