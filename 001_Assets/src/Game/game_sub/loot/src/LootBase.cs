/*
 * A pooled pickup that is spawned with a loot-table entry, a spawn source and an optional path,
 * then moved every physics step until it is collected or removed. on_spawned sets the per-spawn
 * state (speed, path, trail length, tweens) that FixedUpdate reads. acquire grants the entry's
 * resources and raises on_loot_acquired_event. murder raises on_loot_murder_event when the ball
 * returns to PendingLaunch or the loot drops below the fail zone. Ad-video loot homes toward the
 * paddle's launch point only while the ball is in play. Other loot follows its path, then moves
 * back along its velocity, then homes.
 */
using UnityEngine;
using System;

public class LootBase : MovingObjectBase, IPoolResource
{
	[SerializeField] protected SoundType m_sound_acquisition = SoundType.Invalid;
	[SerializeField] protected SoundType m_sound_murder = SoundType.Invalid;
	[SerializeField] protected SoundType m_sound_spawn = SoundType.Invalid;
	[SerializeField] protected VisualEffectMiscellaneousType m_visual_effect_acquire = VisualEffectMiscellaneousType.Invalid;
	[SerializeField] protected VisualEffectMurderType m_visual_effect_murder = VisualEffectMurderType.Invalid;
	[SerializeField, Range(0.1f, 10.0f)] private float m_speed_min;
	[SerializeField, Range(0.1f, 10.0f)] private float m_speed_max;
	[SerializeField] private UITweener[] m_tweens;
	
	private PathBaseSimple m_path;
	
	private TrailRenderer m_trail_renderer;
	/// <summary>
	/// Trail length read in Awake, so on_spawned can restore it after acquire has set it to zero.
	/// </summary>
	private float m_trail_time;

	public SpawnSource SpawnSource { get; private set; }
	public LootTable.Entry LootEntry { get; private set; }
	public int ResourceID { get; set; }
	
	public Vector2 ScreenPosition
	{
		get { return GameHelper.screen_position(m_transform, Vector3.zero); }
	}

	public static event Action<LootEventData> on_loot_acquired_event;
	public static event Action<LootBase> on_loot_murder_event;
	
	public void acquire()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_acquisition);
		MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(m_visual_effect_acquire, Position);
		
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(LootEntry.PlayerResources, PlayerResourceSource.Loot);
		
		LootEventData event_data = new LootEventData();
		event_data.Loot = this;
		event_data.PlayerResources = LootEntry.PlayerResources;
		event_data.ScreenPosition = (Vector3)ScreenPosition;
		event_data.WorldPosition = Position;
		
		if (m_trail_renderer != null)
		{
			// A trail time of zero stops the trail from drawing, and on_spawned restores
			// m_trail_time on the next spawn.
			m_trail_renderer.time = 0;
		}

		if (on_loot_acquired_event != null)
		{
			on_loot_acquired_event(event_data);
		}
	}
	
	public virtual void on_spawned(LootTable.Entry loot_entry, PathBaseSimple path, SpawnSource spawn_source)
	{
		LootEntry = loot_entry;
		SpawnSource = spawn_source;

		// Only the y component is random; with a range of 1 to 3, one spawn might get (0, 2, 0).
		m_base_velocity = new Vector3(0.0f, UnityEngine.Random.Range(m_speed_min, m_speed_max), 0.0f);
		
		m_path = path;
		
		if (m_trail_renderer != null)
		{
			m_trail_renderer.time = m_trail_time;
		}
		
		foreach (UITweener tween in m_tweens)
		{
			if (tween == null)
				continue;

            // Ad-video loot keeps its tweens looping, while all other loot plays them once from
            // the start.
            tween.style = (spawn_source == global::SpawnSource.AdVideo) ? UITweener.Style.Loop : UITweener.Style.Once;
			tween.ResetToBeginning();
			tween.PlayForward();
		}
		
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_spawn);
	}

	private void murder(bool play_fx)
	{
		if (play_fx)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_murder);
			MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(m_visual_effect_murder, Position);
		}
		
		if (on_loot_murder_event != null)
		{
			on_loot_murder_event(this);
		}
	}

	private void on_ball_state_changed_listener(BallState state)
	{
		// The subscription lasts from Awake to OnDestroy, so inactive pooled instances still hear
		// this event; the activeSelf check keeps them from raising murder.
		if (gameObject.activeSelf && state == BallState.PendingLaunch)
		{
			murder(true);
		}
	}
	
	private void FixedUpdate()
	{
		if (Main.IsWorldPaused)
			return;

		bool is_homing = false;
	
		if (this.SpawnSource == global::SpawnSource.AdVideo)
		{
			if (MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.InPlay)
			{
				is_homing = true;
			}
		}
		else
		{
			if (m_path != null && !m_path.IsComplete)
			{
				m_transform.position = m_path.update(Time.deltaTime);
			}
			else if (MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.InPlay || LevelCelebration.IsPlaying)
			{
				m_transform.position -= (Vector3)Velocity * Time.deltaTime;
			}
			else
			{
				is_homing = true;
			}
		}

		if (is_homing)
		{
			// The step scales with speed, frame time and the manager's factor, so a speed of 2, a
			// frame time of 0.02 and a factor of 5 give 0.2 units per step. MoveTowards stops at
			// the target instead of overshooting it.
			float move_speed = Velocity.magnitude * Time.deltaTime * MonoBehaviourSingleton<LootManager>.Instance.HomingFactor;
			m_transform.position = Vector3.MoveTowards(m_transform.position, MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position, move_speed);
		}
		
		if (m_transform.position.y < MonoBehaviourSingleton<LevelManager>.Instance.FailZone.transform.position.y)
		{
			// Loot that falls past the fail zone is removed with no sound or effect, through
			// GameHelper.wait_while_paused with zero delay.
			GameHelper.wait_while_paused(this, () => { murder(false); }, 0.0f, true);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_trail_renderer = GetComponentInChildren<TrailRenderer>();
		if (m_trail_renderer != null)
		{
			m_trail_time = m_trail_renderer.time;
		}

		// This static event would keep a reference to the instance, which is why OnDestroy removes
		// the handler.
		BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
	}

	private void OnDestroy()
	{
		BallManager.on_ball_state_changed_event -= on_ball_state_changed_listener;
	}
}
