/*
 * Holds per-clip flags set in the inspector and looks them up by clip with a linear search that
 * returns the first matching entry, or null.
 */
using UnityEngine;

[System.Serializable]
public class AnimClipGroupSetting
{
	[SerializeField]
	private AnimationClip						m_animation_clip;
	public AnimationClip						AnimationClip		{ get { return m_animation_clip; } }
	
	[SerializeField]
	private bool								m_activate_on_start;
	public bool									ActivateOnStart		{ get { return m_activate_on_start; } }
	
	[SerializeField]
	private bool								m_deactivate_on_stop;
	public bool									DeactivateOnStop	{ get { return m_deactivate_on_stop; } }
}

public class AnimClipSettings : MonoBehaviour
{
	[SerializeField]
	private AnimClipGroupSetting[]				m_settings;
	
	public AnimClipGroupSetting get_setting(AnimationClip clip)
	{
		foreach (var setting in m_settings)
		{
			// Matching is by clip reference, so a second entry for the same clip is never
			// returned.
			if (setting.AnimationClip == clip)
			{
				return setting;
			}
		}
		
		return null;
	}
}
