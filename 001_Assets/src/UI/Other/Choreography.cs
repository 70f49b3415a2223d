/*
 * Plays a UI animation in stages: an optional show delay, show tweens, a Bezier path with path
 * tweens, land tweens, then finish handling. play stores the Options through reset_to_begining,
 * which positions the object, fills the label and icon, and resets the tweens and path.
 * wait_to_show_coroutine then shows the target and starts each child choreography with its
 * SubOptions entry. Each stage waits for the previous stage's final tween delay plus duration. A
 * parent counts as playing while any child plays. A static finish event shared by all instances
 * lets a parent finish once its own stage and every listed child are done.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class Choreography : MonoBehaviour
{
	#region Statics
	/// <summary>
	/// Static, so every live instance hears every other instance's finish and destroy; the
	/// listeners filter by membership in m_sub_choreography.
	/// </summary>
	protected static event Action<Choreography>		on_finished_event;
	protected static event Action<Choreography>		on_destroy_event;
	#endregion
	#region Serialized Data Structures
	/// <summary>
	/// Per-play settings whose default values defer to the serialized fields. A ShowDelay of 0
	/// falls back to m_show_delay, and HideTargetAfterLand and ScreenSpace are combined by OR with
	/// their serialized counterparts.
	/// </summary>
	public struct Options
	{
		public BezierPath.Options	BezierOptions;
		/// <summary>
		/// Entry i goes to the i-th child choreography; children past the end of the array get
		/// default Options.
		/// </summary>
		public Options[]			SubOptions;
		
		public Transform			ChoreographyOrigin; // use if your origin needs to be different than the target
		public UIAtlas				Atlas;
		public ResourceID			WidgetID;
		public string				SpriteName;
		public string				Text;
		public float				ShowDelay;
		public bool					HideTargetAfterLand;
		public bool					ScreenSpace;
		public bool					DestroyOnFinish;
	}
	#endregion
	
	#region Block internals
	[SerializeField] protected List<Choreography>	m_sub_choreography;
	[SerializeField] protected UITweener[]			m_tweens_show;
	[SerializeField] protected UITweener[]			m_tweens_path;
	[SerializeField] protected UITweener[]			m_tweens_land;
	[SerializeField] protected BezierPath			m_bezier;
	[SerializeField] protected UILabel				m_label;
	[SerializeField] protected WidgetIcon2D			m_icon;
	[SerializeField] protected Transform			m_widget_attach;
	[SerializeField] protected float				m_show_delay;
	[SerializeField] protected bool					m_hide_target_after_land;
	[SerializeField] protected bool					m_screen_space;
	/// <summary>
	/// Upper bound in degrees for a random tilt, with the sign giving its direction; 0 turns it
	/// off.
	/// </summary>
	[SerializeField][Range(-179,179)] protected float 			m_random_rotation;
	#endregion
	#region Serialized Audio
	[SerializeField] SoundType	m_on_bezier_play_sound = SoundType.Invalid;
	[SerializeField] SoundType	m_on_bezier_finish_sound = SoundType.Invalid;
	#endregion
	#region Serialized Scale
	/// <summary>
	/// The target is scaled randomly only when both bounds differ from 1.
	/// </summary>
	[SerializeField][Range(0.01f,10.0f)] protected float 			m_min_scale = 1.0f;
	[SerializeField][Range(0.01f,10.0f)] protected float 			m_max_scale = 1.0f;
	#endregion

	protected Transform	m_transform = null;
	protected Options	m_options = new Options();
	protected bool		m_playing = false;

	#region Propertiess
	/// <summary>
	/// Recursive: true while this instance or any descendant is still playing.
	/// </summary>
	public bool Playing
	{
		get
		{
			if(m_sub_choreography != null)
			{
				foreach(Choreography subchoreo in m_sub_choreography)
				{
					if(subchoreo.Playing)
						return true;
				}
			}
				
			return m_playing;
		}
	}

	public BezierPath BezierPath
	{
		get { return m_bezier; }
		set { m_bezier = value; }
	}
	#endregion
	
	#region API
	public void play()
	{
		play(new Options());
	}
	
	/// <summary>
	/// Wraps the listener in fresh Bezier options so it runs when the path ends.
	/// </summary>
	public virtual void play(Action on_bezier_finished_listener)
	{
		BezierPath.Options bezier_options = new BezierPath.Options();
		bezier_options.OnFinishedEvent += on_bezier_finished_listener;
		play(bezier_options);
	}
	
	public virtual void play(BezierPath.Options bezier_options)
	{
		play(new Options() { BezierOptions = bezier_options });
	}

	/// <summary>
	/// Sets m_playing before anything else, so Playing is true from the moment play is called, then
	/// resets the state and starts the delay coroutine.
	/// </summary>
	public virtual void play(Options options)
	{
		m_playing = true;
		gameObject.SetActive(true);
		reset_to_begining(options);

		StartCoroutine(wait_to_show_coroutine());
	}

	public void reset_to_begining()
	{
		reset_to_begining(new Options());
	}

	public void reset_to_begining(Options options)
	{
		m_options = options;

		// Repositions only for a world-space origin when neither the options nor the serialized
		// flag request screen space. Origins on a UI layer are projected with the UI camera and
		// others with Main.Camera, then unprojected into UI space; the Vector2 cast sets z to 0.
		if(m_options.ChoreographyOrigin != null && !m_options.ScreenSpace && !m_screen_space)
		{
			Vector3 pos = Vector3.zero;
			
			if(m_options.ChoreographyOrigin.gameObject.layer == LayerDefinitions.UILower || m_options.ChoreographyOrigin.gameObject.layer == LayerDefinitions.UIUpper)
				pos = UICamera.mainCamera.WorldToScreenPoint(m_options.ChoreographyOrigin.position);
			else
				pos = Main.Camera.WorldToScreenPoint(m_options.ChoreographyOrigin.position);
			
			gameObject.transform.position = (Vector2)UICamera.mainCamera.ScreenToWorldPoint(pos);
		}

		if(m_label != null)
		{
			// Empty text hides the label through alpha 0 rather than deactivating it.
			if(!string.IsNullOrEmpty(m_options.Text))
			{
				m_label.text = m_options.Text;
				m_label.alpha = 1.0f;
			}
			else
				m_label.alpha = 0.0f;
		}
		
		if(m_icon != null)
		{
			m_icon.change_sprite(m_options.SpriteName, m_options.Atlas);
			m_icon.Sprite.alpha = 1.0f;
		}
		
		if(m_widget_attach != null)
			UIHelper.attach_widget(m_options.WidgetID, m_widget_attach);

		if(m_tweens_land != null)
		{
			foreach(UITweener tween in m_tweens_land)
				tween.ResetToBeginning();
		}
		
		if(m_tweens_path != null)
		{
			foreach(UITweener tween in m_tweens_path)
				tween.ResetToBeginning();
		}
		
		if(m_tweens_show != null)
		{
			foreach(UITweener tween in m_tweens_show)
				tween.ResetToBeginning();
		}
		
		m_bezier.reset_to_beginning(m_options.BezierOptions);

		// During a delay the target stays hidden until on_show reactivates it.
		if(m_options.ShowDelay > 0f || m_show_delay > 0f)
			m_bezier.Target.gameObject.SetActive(false);

		// The tilt is added to the current rotation. A negative bound picks from [bound, 0] and a
		// positive one from [0, bound], so 45 gives 0 to 45 degrees about z.
		if(m_random_rotation != 0)
			m_bezier.Target.transform.Rotate(0.0f, 0.0f, m_random_rotation < 0.0f ? UnityEngine.Random.Range(m_random_rotation, 0.0f) : UnityEngine.Random.Range(0.0f, m_random_rotation));
		
		// Both bounds must differ from 1: min 0.5 with max 1 leaves the scale unchanged, while 0.5
		// and 1.5 gives a uniform scale between them.
		if(m_min_scale != 1.0f && m_max_scale != 1.0f)
			m_bezier.Target.transform.localScale = Vector3.one * UnityEngine.Random.Range(m_min_scale, m_max_scale);
	}

	/// <summary>
	/// Adds the delay, the show tweens, the land tweens and the Bezier duration; path tweens are
	/// not counted. For example, 0.2 + 0.3 + 0.25 + 1.0 = 1.75 s.
	/// </summary>
	public float calculate_duration(Options options)
	{
		float duration = m_options.ShowDelay > 0f ? m_options.ShowDelay : m_show_delay;
		duration += UIHelper.get_tween_duration(m_tweens_show);
		duration += UIHelper.get_tween_duration(m_tweens_land);
		duration += m_bezier.Duration;
		return duration;
	}
	#endregion
	
	#region Main
	protected virtual void set_listeners()
	{
		on_finished_event	+= on_finished_listener;
		on_destroy_event	+= on_destroy_listener;
	}
	
	protected virtual void remove_listeners()
	{
		on_finished_event	-= on_finished_listener;
		on_destroy_event	-= on_destroy_listener;
	}
	
	protected virtual void on_show()
	{
		if(!m_bezier.Target.gameObject.activeSelf)
			m_bezier.Target.gameObject.SetActive(true);
	}

	/// <summary>
	/// Clears its own flag first. If any child still plays, it returns false, and
	/// on_finished_listener calls it again when a child finishes. Otherwise it raises the finish
	/// event, destroys itself if asked, and clears the stored Options.
	/// </summary>
	protected virtual bool on_finished()
	{
		m_playing = false;
		
		if(Playing)
			return false;
		
		if(on_finished_event != null)
			on_finished_event(this);
		
		if(m_options.DestroyOnFinish)
			Destroy(gameObject);
		
		m_options = new Options();
		return true;
	}
	#endregion
	#region Coroutines
	IEnumerator wait_to_show_coroutine()
	{
		// The delay from the options wins when positive; otherwise the serialized delay applies.
		yield return new WaitForSeconds(m_options.ShowDelay > 0f ? m_options.ShowDelay : m_show_delay);
		on_show();

		if(m_sub_choreography != null)
		{
			for(int i = 0; i < m_sub_choreography.Count; i++)
			{
				Options sub_params = (m_options.SubOptions != null && i < m_options.SubOptions.Length) ? m_options.SubOptions[i] : new Options();
				m_sub_choreography[i].play(sub_params);
			}
		}
		
		// play_tweens returns the final show tween, or null when there is none, in which case the
		// path starts at once.
		UITweener final_tween = UIHelper.play_tweens(m_tweens_show, true, true);
		
		if(final_tween != null)
			GameHelper.wait_to_call(this, play_path, final_tween.delay + final_tween.duration);
		else
			play_path();
	}

	void play_path()
	{
		// Adds on_bezier_finished to the stored options' event, next to any listener added by
		// play(Action).
		m_options.BezierOptions.OnFinishedEvent += on_bezier_finished;
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_on_bezier_play_sound);
		m_bezier.play(m_options.BezierOptions);
		UIHelper.play_tweens(m_tweens_path, true, true);
		
		if(m_random_rotation != 0)
			UIHelper.begin_rotation(m_bezier.Target, m_bezier.Duration, m_bezier.Target.transform.localRotation.eulerAngles, Vector3.zero);
	}
	
	void on_bezier_finished()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_on_bezier_finish_sound);
		UITweener final_tween = UIHelper.play_tweens(m_tweens_land, true, true);

		// With no land tweens it finishes at once, so on_land_finished and its hide-after-land
		// step do not run.
		if(final_tween != null)
			GameHelper.wait_to_call(this, on_land_finished, final_tween.delay + final_tween.duration);
		else
			on_finished();
	}
	
	void on_land_finished()
	{
		if(m_hide_target_after_land || m_options.HideTargetAfterLand)
			m_bezier.Target.gameObject.SetActive(false);
		
		on_finished();
	}
	#endregion
	#region Callbacks
	void on_finished_listener(Choreography choreography)
	{
		// Ignored while this instance's own stage is still playing or its object is inactive. Only
		// a finish from one of its children triggers on_finished, which then checks whether the
		// other children are still playing.
		if(m_playing || !gameObject.activeSelf)
			return;
		
		if(m_sub_choreography != null && m_sub_choreography.Contains(choreography))
			on_finished();
	}
	
	/// <summary>
	/// A destroyed child is dropped from the list so Playing and later finish checks no longer see
	/// it.
	/// </summary>
	void on_destroy_listener(Choreography choreography)
	{
		if(m_sub_choreography != null && m_sub_choreography.Contains(choreography))
			m_sub_choreography.Remove(choreography);
	}
	#endregion

	#region MonoBehaviour
	void OnDestroy()
	{
		// Unsubscribes from the static events before announcing its own destruction to the others.
		remove_listeners();

		if(on_destroy_event != null)
			on_destroy_event(this);
	}
	
	protected virtual void Awake()
	{
		m_transform = transform;
		set_listeners();
	}
	#endregion
}
