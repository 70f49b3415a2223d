/*
 * Builds a name-keyed table of the AnimClipGroup components on this object, and adds a new group
 * for each clip state in a child Animation component that has no group yet. The table is rebuilt
 * from scratch on Awake and on every reset_groups call.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimClipGroupManager : MonoBehaviour
{
	public Dictionary<string, AnimClipGroup>	AnimClipGroups	{ get; private set; }
		
	private Animation[]							m_animations;
	public Animation[]							Animations 		{ get { return m_animations; } private set { m_animations = value; } }
	
	public AnimClipGroup get_group(string name)
	{
		AnimClipGroup result = null;
		
		if (AnimClipGroups.TryGetValue(name, out result))
		{
			return result;
		}
		
		return null;
	}

	public void reset_groups()
	{
		AnimClipGroups = new Dictionary<string, AnimClipGroup>();
		var anim_clip_groups = GetComponents<AnimClipGroup>();
		
		foreach (var group in anim_clip_groups)
		{
			// A later component with the same Name overwrites an earlier entry.
			AnimClipGroups[group.Name] = group;
		}
		
		Animations = GetComponentsInChildren<Animation>(true);
		
		foreach (var anim in Animations)
		{
			foreach (AnimationState state in anim)
			{
				if (!AnimClipGroups.ContainsKey(state.name))
				{
					AnimClipGroups[state.name] = gameObject.AddComponent<AnimClipGroup>();
					
					AnimClipGroups[state.name].Name = state.name;
					AnimClipGroups[state.name].AnimationClip = state.clip;
					
					// New groups are asked to scan only in play mode; in edit mode they just
					// record their name and clip.
					if (Application.isPlaying)
						AnimClipGroups[state.name].scan_for_new_animations();
				}
			}
		}
	}
	
	private void Awake()
	{
		reset_groups();
	}
}
