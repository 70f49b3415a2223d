/*
 * Plays one configured clip on a supplied Animation component, setting its playback speed so the
 * clip fits a requested duration. While the component is enabled, it zeroes that speed on world
 * pause and restores it on unpause. The pause listeners act only after play_animation has stored a
 * state and speed.
 */
using UnityEngine;

public class AnimationControllerSimple : MonoBehaviour
{ 
	[SerializeField]
	private AnimationClip	m_clip_animation;
   	[SerializeField]		
	private bool			m_is_clip_fixed_position;
	[SerializeField]
	private bool			m_is_clip_movement;

	private	AnimationState	m_animation_state;
	
	[SerializeField] 
	private float 			m_cross_fade_length 	= 0.3f;

	private float 			m_speed					= 1.0f;

	//
	// Properties
	//
	public	float			Duration				{ get; protected set; }
	/// <summary>
	/// Both properties fall back to empty or zero when no clip is assigned, but init and
	/// play_animation read the clip directly and need one.
	/// </summary>
	public string	AnimationClipName       		{ get { return m_clip_animation != null ? m_clip_animation.name    : string.Empty;   } }
	public virtual float	AnimationClipLength     		{ get { return m_clip_animation != null ? m_clip_animation.length : 0.0f; } }

	public virtual void	init()
	{
		Duration = m_clip_animation.length;
	}
	
	public bool	play_animation(Animation animation_component, float duration_override = -1.0f, float start_time = 0.0f)
	{
		if (animation_component[m_clip_animation.name] == null)
		{
			return false;
		}
		
		// If no time given use animation length. 
		Duration = duration_override > 0 ? duration_override : AnimationClipLength;
		
		/// Calculating the playback speed of the animation so that: 
		// case of looping animation: an animation pattern will be play back every update
		// other cases: the animation will be played during the duration time span
		m_speed = 1.0f;
		
		// Looping clips keep speed 1 unless flagged as movement; every other clip is scaled. For
		// example, a 2 s clip with Duration 4 plays at speed 0.5.
		if (m_is_clip_movement && m_clip_animation.wrapMode == WrapMode.Loop || m_clip_animation.wrapMode != WrapMode.Loop)
		{
			m_speed	= m_clip_animation.length / Duration;
		}
		
		// The crossfade time is scaled by the same speed factor.
		m_animation_state			= animation_component.CrossFadeQueued(m_clip_animation.name, m_cross_fade_length * m_speed, 
			                                                              QueueMode.PlayNow);
		
		// Setting animation speed and start time											
		m_animation_state.speed	  	= m_speed;
		m_animation_state.time		= start_time;
		
		// Returns the fixed-position flag, not whether playback started; false is also returned
		// when the clip's state is missing.
		return m_is_clip_fixed_position;
	}
	
	private void on_world_pause_listener()
	{
		if (!gameObject.activeInHierarchy || m_animation_state == null)
			return;
		
		m_animation_state.speed = 0;
	}
	
	private void on_world_unpause_listener()
	{
		if (!gameObject.activeInHierarchy || m_animation_state == null)
			return;

		m_animation_state.speed = m_speed;
	}

	private void add_listeners()
	{
		// Removing the listeners first keeps repeated enables from subscribing twice.
		remove_listeners();
		
		if (Application.isPlaying)
		{
			Main.on_world_pause_event		+= on_world_pause_listener;
			Main.on_world_unpause_event		+= on_world_unpause_listener;
		}
	}
	
	private void remove_listeners()
	{
		Main.on_world_pause_event			-= on_world_pause_listener;
		Main.on_world_unpause_event			-= on_world_unpause_listener;
	}

	private void OnEnable()
	{
		add_listeners();
	}
	
	private void OnDisable()
	{
		remove_listeners();
	}
}
