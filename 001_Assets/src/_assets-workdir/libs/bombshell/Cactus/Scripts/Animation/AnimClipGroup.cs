/*
 * Drives every child Animation component that holds one clip as a single group, so they play,
 * blend to a progress fraction, play backwards or stop together. Awake keeps only the child
 * AnimClipSettings that have a setting for the serialized clip, sets Name, and collects the
 * matching Animation components into Animations. blend_partial sets a target fraction and a
 * direction, then Update checks the states each frame and sets speed to zero once the target time
 * is passed. Starting and stopping also switches AnimClipSettings objects on or off through
 * apply_settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimClipGroup : MonoBehaviour
{
	[SerializeField]
	private AnimationClip					m_animation_clip;
	private string							m_name;
	private WrapMode						m_wrap_mode;
	private bool							m_check_target_value;
	/// <summary>
	/// Filled in Awake from child AnimClipSettings, including inactive ones; when a clip is
	/// assigned, only entries with a setting for it remain.
	/// </summary>
	private List<AnimClipSettings>			m_anim_clip_settings;
	
	[SerializeField]
	private float							m_speed = 1.0f;
	
	public List<Animation>	Animations				{ get; private set; }
	public float			TargetProgress			{ get; private set; }
	public float			CurrentProgress			{ get; private set; }
	public float			AnimationStartProgress	{ get; private set; }
	
	/// <summary>
	/// If no name is set or it is empty, this falls back to the clip's name and stores it.
	/// </summary>
	public string Name
	{
		get
		{
			if (string.IsNullOrEmpty(m_name) && m_animation_clip != null)
			{
				m_name = m_animation_clip.name;
			}
			
			return m_name;
		}
		
		set { m_name = value; }
	}
	
	public float Speed
	{
		get	{ return m_speed; }
		
		// An unchanged value returns early; otherwise every state gets the new speed and also has
		// its time reset from CurrentProgress.
		set
		{
			if (m_speed == value)
			{
				return;
			}
			
			m_speed = value;
			
			update_animation_states();
		}
	}
	
	public AnimationClip AnimationClip
	{
		get { return m_animation_clip; }
		set { m_animation_clip = value; }
	}
	
	public WrapMode WrapMode
	{
		get { return m_wrap_mode; }
		
		set
		{
			m_wrap_mode = value;
			
			foreach (var anim in Animations)
			{
				anim[Name].wrapMode = value;
			}
		}
	}
	
	public bool IsPlaying
	{
		get
		{
			foreach (var anim in Animations)
			{
				if (anim.isPlaying)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public float MaxAnimationTime
	{
		get
		{
			var result = 0.0f;
			
			foreach (var anim in Animations)
			{
				var state = anim[Name];

				if (state.length > result)
				{
					result = state.length * Mathf.Abs(state.speed);
				}
			}
			
			return result;
		}
	}
	
	/// <summary>
	/// Searches inactive children too; an Animation is added only if its state under Name exists
	/// and that state's name equals the compared name.
	/// </summary>
	public void scan_for_new_animations(AnimationClip clip = null)
	{
		var name = clip == null ? Name : clip.name;
		var animations = GetComponentsInChildren<Animation>(true);
		
		foreach (var anim in animations)
		{
			var state = anim[Name];
			
			if (state != null && anim[Name].name == name)
				add(anim);
		}
	}

	public void add(Animation target)
	{
		if (!Animations.Contains(target))
		{
			Animations.Add(target);
		}
	}
	
	public void blend()
	{
		foreach (var anim in Animations)
		{
			apply_settings(anim, true);
			anim.Blend(Name);
		}
		
		// A full blend needs no target check, so Update stops polling.
		m_check_target_value = false;
	}
	
	public void blend_partial(float percentage)
	{
		// Already at the requested fraction, so nothing is replayed.
		if (CurrentProgress == percentage)
		{
			return;
		}
		
		update_target_values(percentage);
		
		foreach (var anim in Animations)
		{
			apply_settings(anim, true);
			// Target weight 1 with a zero fade time, so the clip takes full weight at once.
			anim.Blend(Name, 1.0f, 0.0f);
		}
		
		m_check_target_value = true;
	}
	
	public void blend_backwards()
	{
		stop(true);
		
		// Negative speed makes playback run from the end of the clip toward its start.
		Speed = -Mathf.Abs(Speed);
		
		foreach (var anim in Animations)
		{
			apply_settings(anim, true);
			anim[Name].time = anim[Name].length;
			anim.Blend(Name);
		}
		
		m_check_target_value = false;
	}
	
	public void stop(bool reset_time_to_max = false)
	{
		foreach (var anim in Animations)
		{
			anim.Stop(Name);
			apply_settings(anim, false);
			
			if (reset_time_to_max)
			{
				var state	= anim[Name];
				state.time	= state.length;
			}
		}
		
		// Progress matches where the state times were left: 1 at the end, 0 otherwise.
		CurrentProgress = reset_time_to_max ? 1.0f : 0.0f;
	}
	
	private void apply_settings(Animation anim, bool activate_game_object)
	{
		foreach (var clip_settings in m_anim_clip_settings)
		{
			var setting = clip_settings.get_setting(AnimationClip);
			
			if (setting == null)
				continue;
			
			if (activate_game_object)
			{
				if (setting.ActivateOnStart)
					clip_settings.gameObject.SetActive(true);
			}
			else
			{
				if(setting.DeactivateOnStop)
					clip_settings.gameObject.SetActive(false);
			}
		}
	}
	
	private void Update()
	{
		if (m_check_target_value)
		{
			// Becomes true if any state is still playing at nonzero speed; if none are, polling
			// ends after this frame.
			var all_animations_stopped = false;
			
			foreach (var anim in Animations)
			{
				var state = anim[Name];
				
				if (anim.isPlaying && state.speed != 0.0f)
				{
					all_animations_stopped = true;
				}
				
				if (!anim.isPlaying || state.speed == 0.0f)
				{
					CurrentProgress = TargetProgress;
				}
				else
				{
					var target = TargetProgress * state.length;
					
					if (state.length != 0.0f)
					{
						CurrentProgress = state.time / state.length;
					}
					
					// The target has been reached in the current direction, so the state is frozen
					// there.
					if ((Speed > 0.0f && state.time >= target) || (Speed < 0.0f && state.time <= target))
					{
						state.speed = 0.0f;
						CurrentProgress = TargetProgress;
					}
				}
			}
			
			if (!all_animations_stopped)
			{
				m_check_target_value = false;
			}
		}
	}
	
	private void update_target_values(float percentage)
	{
		// A fraction outside 0 to 1 leaves target, start and speed unchanged.
		if (!MathHelper.within_inclusive(percentage, 0f, 1f))
		{
			return;
		}
		
		AnimationStartProgress	= CurrentProgress;
		TargetProgress			= percentage;
		
		// Example: progress 0.2 and target 0.6 give positive speed; with a 2 s clip, time starts
		// at 0.4 and Update freezes it once time reaches 1.2.
		Speed = AnimationStartProgress > TargetProgress ? -Mathf.Abs(Speed) : Mathf.Abs(Speed);
		
		update_animation_states();
	}
	
	private void update_animation_states(bool update_speed = true, bool update_time = true)
	{
		foreach (var anim in Animations)
		{
			var state = anim[Name];
			
			if (update_speed)
			{
				state.speed = Speed;
			}
			
			if (update_time)
			{
				// Progress is a 0 to 1 fraction of the clip length.
				state.time = CurrentProgress * state.length;
			}
		}
	}
	
	private void Awake()
	{
		// By default the target is the end of the clip.
		TargetProgress = 1.0f;
		
		Animations = new List<Animation>(10);
		
		m_anim_clip_settings = new List<AnimClipSettings>(GetComponentsInChildren<AnimClipSettings>(true));
		
		if (m_animation_clip != null)
		{
			m_anim_clip_settings.RemoveAll(x => x.get_setting(AnimationClip) == null);
			Name = m_animation_clip.name;
			scan_for_new_animations(m_animation_clip);
		}
		
		// Speed is pushed to the collected states, but their times are left as they are.
		update_animation_states(true, false);
	}
}
