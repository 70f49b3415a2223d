using System.Collections.Generic;
using UnityEngine;

public class AnimEventVisualEffect : MonoBehaviour
{
	[System.Serializable]
	public class AnimEventDefinitionVisualEffect
	{
		[SerializeField] public Transform					m_visual_effect_spawn_transform;
		[SerializeField] public VisualEffectAnimEventType	m_visual_effect = VisualEffectAnimEventType.Invalid;
	}

	// List of visual effect definitions that are tied to the clip with animation controller attached to this game object
	[SerializeField] private List<AnimEventDefinitionVisualEffect>	m_visual_effect_definition = new List<AnimEventDefinitionVisualEffect>();

	//This is called by events set in the animation
	public void play_anim_event_visual_effect(int index)
	{
		if (m_visual_effect_definition.Count == 0)
		{
			return;
		}
		
		// Check if index is in bounds of anim event array.
		if (! MathHelper.within(index, 0, m_visual_effect_definition.Count))
		{
			return;
		}
		
		AnimEventDefinitionVisualEffect anim_event_visual_effect = m_visual_effect_definition[index];
		
		if (anim_event_visual_effect == null)
		{
			return;
		}
		
		if (anim_event_visual_effect.m_visual_effect == VisualEffectAnimEventType.Invalid || anim_event_visual_effect.m_visual_effect_spawn_transform == null)
		{
			return;
		}
		
		MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(anim_event_visual_effect.m_visual_effect, anim_event_visual_effect.m_visual_effect_spawn_transform.position);
	}
}
