/*
 * Runs a timed slow-down field that other code can query: contains tests whether a point lies
 * inside the field's box, and speed_percent turns normalized time in the field into a speed
 * multiplier. Activating it starts a coroutine that waits for play to resume, shows the effect
 * with a forward animation, then plays the animation in reverse so that it finishes as the
 * remaining time runs out. Ball state changes can end the field early.
 */
using UnityEngine;

public class PowerUpSlowField : PowerUpTimed
{
    [SerializeField] private float						m_duration;
	[SerializeField] private float						m_max_slowdown_percent;
	[SerializeField] private AnimationCurve				m_acceleration_curve;
	[SerializeField] private float                      m_acceleration_time;
	[SerializeField] private GameObject					m_visual_effect;

	private BoxCollider2D								m_collider;
    private Animation                                   m_animation;
	private AnimationState								m_animation_state;

	public	static PowerUpSlowField						Instance					{ get; private set; }

	public override PlayerResourceType					PlayerResourceType			{ get { return PlayerResourceType.PowerUpSlowField; } }
	public override int									RequiredProgressionIndex	{ get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_SLOW_FIELD.Value; } }
	public override float								ActivationDuration			{ get { return m_duration; } }
	public float                                        AccelerationTime            { get { return m_acceleration_time; } }

	public bool contains(Vector2 point)
	{
		// Tests against the collider's axis-aligned bounds.
		return m_collider.bounds.Contains(point);
	}

	public float speed_percent(float slow_field_time_normalized)
	{
		// For example, a max slowdown of 0.6 with a curve value of 0.5 gives 0.7, or 70% speed.
		return 1.0f - m_max_slowdown_percent * m_acceleration_curve.Evaluate(slow_field_time_normalized);
	}

	public override void deactivate()
	{
		base.deactivate();

		m_visual_effect.SetActive(false);

		if(m_animation != null)
		{
			m_animation.Stop();
		}
	}

	protected override bool on_activate()
	{
		base.on_activate();

		// Restarting cancels an earlier activation sequence still in progress, so its delayed
		// reverse animation cannot play.
		StopAllCoroutines();

		StartCoroutine(activation_coroutine());
		
		return true;
	}

	private void play_activation_animation(bool forward)
	{
		if (m_animation == null)
		{
			return;
		}

		// Reverse play starts from the clip's end. Forward play clamps a negative time left over
		// from reverse play.
		if(!forward)
        {
			m_animation_state.time = m_animation_state.length;
		}
		else if(m_animation_state.time < 0.0f)
        {
			m_animation_state.time = 0.0f;
		}

		m_animation_state.speed = forward ? 1.0f : -1.0f;
		m_animation.Play();
	}

	private System.Collections.IEnumerator activation_coroutine()
	{
		while (Main.IsWorldPaused || MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch)
		{
			yield return new WaitForFixedUpdate();
		}

		play_activation_animation(true);
		m_visual_effect.SetActive(true);

		// Waits for the remaining time minus the clip length, so the reverse animation finishes as
		// the field expires. This wait does not check for pause.
		yield return new WaitForSeconds(TimeRemaining - (m_animation_state != null ? m_animation_state.length : 0.0f));

		while (Main.IsWorldPaused)
		{
			yield return new WaitForFixedUpdate();
		}

		play_activation_animation(false);
	}

	private void on_ball_state_changed_event(BallState ball_state)
    {
		if(!IsActive)
        {
			return;
		}

		if(ball_state == BallState.PendingLaunch)
        {
			deactivate();
		}
		else if(ball_state == BallState.None && !LevelCelebration.IsPlaying)
        {
			deactivate();
		}
	}

	private void Awake()
	{
		// The most recently awakened field becomes the shared instance.
		Instance = this;

		m_collider = GetComponent<BoxCollider2D>();

		// Subscribes before the animation lookup so the early return below still leaves the
		// listener registered.
		BallManager.on_ball_state_changed_event += on_ball_state_changed_event;

		Animation[] animations = GetComponentsInChildren<Animation>(true);
		if(animations.Length == 0)
        {
			return;
        }

		// Only the first Animation found, inactive children included, is used. Without one, the
		// animation fields stay null and animation steps are skipped.
		m_animation = animations[0];
		m_animation_state = m_animation[m_animation.clip.name];
	}

	private void OnDestroy()
	{
		BallManager.on_ball_state_changed_event -= on_ball_state_changed_event;
	}
}
