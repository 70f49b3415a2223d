using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class that defines an AI state
/// </summary>
public class AIStateBase : MonoBehaviour
{
	public enum Status
	{
		Loop,
		Finished,
		Updating,
	}

	/// <summary>
	/// Minimum HP the enemy should have for this state to be valid
	/// </summary>
	[SerializeField]
	protected int m_min_hp = 0;

	/// <summary>
	/// Maximum HP the enemy should have for this state to be valid
	/// </summary>
	[SerializeField]
	protected int m_max_hp = int.MaxValue;

	/// <summary>
	/// State types that can be branched to
	/// </summary>
	[SerializeField]
	protected List<AIStateBranch> m_state_branches = null;

	[SerializeField]
	protected AIStateType m_state_type = AIStateType.Invalid;
	[SerializeField]
	protected AIStateType m_fallback_state = AIStateType.Invalid;

	[SerializeField]
	protected List<SoundEffectController> m_sound_effect_controllers = null;

	[SerializeField]
	protected AnimationControllerSimple m_animation_controller_pre = null;
	[SerializeField]
	protected AnimationControllerSimple m_animation_controller_active = null;
	[SerializeField]
	protected AnimationControllerSimple m_animation_controller_post = null;
	[SerializeField]
	protected DynamicDifficultyFloat m_duration = null;

	[SerializeField]
	protected DynamicDifficultyFloat m_cooldown_time_min = null;
	[SerializeField]
	protected DynamicDifficultyFloat m_cooldown_time_max = null;

	[SerializeField]
	protected int m_num_loops = 1;

	// state starts when ball is in play
	[SerializeField]
	protected bool m_ball_must_be_in_play = false;

	// in case state moves this enemy must not take damage
	[SerializeField]
	protected bool m_disable_collider = false;

	public WorldObjectEnemy Enemy { get; private set; }
	public bool IsFixedPosition { get; private set; }

	// Active refers to the "meat" of the animation. Example: a big swing down
	public bool IsPlayingActive { get; private set; }

	public AIStateType AIStateType
	{
		get
		{
			return m_state_type;
		}
	}

	public AIStateType FallbackState
	{
		get
		{
			return m_fallback_state;
		}
	}

	public AIStateBase.Status CurrentStatus
	{
		get
		{
			if(m_state_current_time == -1.0f)
			{
				return AIStateBase.Status.Finished;
			}
			else if(m_loop_current > 0 && m_loop_current < m_num_loops)
			{
				return AIStateBase.Status.Loop;
			}

			return AIStateBase.Status.Updating;
		}
	}

	// if true, this state cannot be current
	public bool IsCoolingDown
	{
		get
		{
			return m_cooldown_timer > 0.0f;
		}
	}

	public List<AIStateBranch> Branches
	{
		get
		{
			return m_state_branches;
		}
	}

	// num times state should loop; state will not update with this. -1 for no ending loop
	public int NumLoops
	{
		get
		{
			return m_num_loops;
		}
		set
		{
			m_num_loops = value;
		}
	}

	public virtual bool IsValid
	{
		get
		{
			// just in case this state is being run while not in play
			if(m_ball_must_be_in_play && MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
			{
				return false;
			}
			else if(Enemy == null)
			{
				return false;
			}
			else if(Enemy.Cells == null || Enemy.Cells[0, 0] == null)
			{
				return false;
			}

			// Both HP bounds are inclusive.
			return m_min_hp <= Enemy.CurrentHP && m_max_hp >= Enemy.CurrentHP;
		}
	}

	/// <summary>
	/// Override to do things on a per-level basis such as force a direction
	/// </summary>
	/// <param name="enemy"></param>
	public virtual void init(WorldObjectEnemy enemy)
	{
		if(enemy == null)
		{
		}

		Enemy = enemy;
		IsPlayingActive = false;

		if(m_animation_controller_pre != null)
		{
			m_animation_controller_pre.init();
		}

		if(m_animation_controller_active != null)
		{
			m_animation_controller_active.init();
		}

		if(m_animation_controller_post != null)
		{
			m_animation_controller_post.init();
		}

		if(m_state_type == AIStateType.Invalid)
		{
		}

		// The cooldown starts at init, so the state cannot become current until the first cooldown
		// elapses.
		m_cooldown_timer = this.compute_cooldown_time();
	}

	/// <summary>
	/// Return all difficulty configurations so they can be latched onto
	/// </summary>
	/// <returns></returns>
	public virtual List<DynamicDifficultyFloat> fetch_dynamic_difficulty_floats()
	{
		List<DynamicDifficultyFloat> dynamic_difficulty_float_list = new List<DynamicDifficultyFloat>()
		{
			m_duration,
			m_cooldown_time_min,
			m_cooldown_time_max,
		};

		// Branch difficulty values are included so they are latched along with this state's own
		// values.
		m_state_branches.ForEach(x => dynamic_difficulty_float_list.AddRange(x.fetch_dynamic_dificulty_floats()));

		return dynamic_difficulty_float_list;
	}

	/// <summary>
	/// Base class call to this will not update time. Update will need to return a finished state although you don't need to call
	/// your update
	/// </summary>
	public virtual void begin()
	{
		m_state_current_time = 0.0f;

		float active_duration = m_duration.Value;

		// A non-positive configured duration falls back to the active animation's own length.
		if(active_duration <= 0.0f)
		{
			active_duration = m_animation_controller_active.Duration;
		}

		m_sound_effect_controllers.ForEach(x => x.play());

		play_animations(active_duration);
	}

	public virtual void stop()
	{
		m_sound_effect_controllers.ForEach(x => x.stop());

		// The collider is restored in case the state stops during its active part.
		if(m_disable_collider)
		{
			Enemy.Collider.enabled = true;
		}
	}

	public void pause()
	{
		// Stops coroutines on this component. resume() later rebuilds the animation sequence from
		// m_state_current_time.
		StopAllCoroutines();
	}

	public void resume()
	{
		if(m_animation_controller_active == null)
		{
			return;
		}

		if(Enemy == null)
		{
			return;
		}

		if(Enemy.Animation == null)
		{
			return;
		}

		if(m_state_duration <= 0.0f)
		{
		}

		if(m_state_duration < 0.0f)
		{
		}

		// Rebuilds the pre/active/post sequence from the elapsed time. Example: pre 0.5, post 0.5,
		// state duration 3 gives an active span of 2. At time 0.2 the pre animation replays from
		// 0.2 and active starts 0.3 later. At 1.2 the active wait is 2 - 0.7 = 1.3. At 2.8 the
		// offset 2.3 passes the active span, so post plays from 0.3.
		float start_time = m_state_current_time;
		float active_duration = m_state_duration;

		if(m_animation_controller_post != null)
		{
			active_duration -= m_animation_controller_post.Duration;
		}

		// check pre-animation
		if(m_animation_controller_pre != null)
		{
			if(m_state_current_time < m_animation_controller_pre.Duration)
			{
				active_duration -= m_animation_controller_pre.Duration;

				IsFixedPosition = m_animation_controller_pre.play_animation(Enemy.Animation,
																			-1.0f,
																			m_state_current_time);

				GameHelper.wait_while_paused(this, () => play_animation_active(active_duration), m_animation_controller_pre.Duration - m_state_current_time);
				return;
			}
			else
			{
				active_duration -= m_animation_controller_pre.Duration;
				start_time -= m_animation_controller_pre.Duration;
			}
		}

		play_animation_active(active_duration, start_time);
	}

	public void update_cooldown(float delta_time)
	{
		// The cooldown stays frozen while the ball is out of play for states that require it.
		if(m_ball_must_be_in_play && MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
		{
			return;
		}

		// The enemy is notified only once, on the update where the timer crosses zero.
		if(m_cooldown_timer <= 0.0f)
		{
			return;
		}

		m_cooldown_timer -= delta_time;

		if(m_cooldown_timer > 0.0f)
		{
			return;
		}

		Enemy.on_ai_state_cooldown(this);
	}

	/// <summary>
	/// This needs to be called in the scope of the derived class's update
	/// </summary>
	/// <param name="delta_time"></param>
	/// <returns> Finshed means it is done, Loop means it restarted, and the last means it has more update to do</returns>
	public virtual AIStateBase.Status update(float delta_time)
	{
		m_state_current_time += delta_time;

		// check if we didn't finish early somehow
		if(!is_finished())
		{
			return AIStateBase.Status.Updating;
		}

		m_loop_current ++;
		// -1 is the "not running" sentinel that CurrentStatus reports as Finished. begin() sets it
		// back to 0.
		m_state_current_time = -1.0f;

		// infinite loop
		if(m_num_loops == -1 && IsValid)
		{
			Enemy.on_ai_state_loop(this);
			
			return Status.Loop;
		}
		else if(m_loop_current < m_num_loops && IsValid)
		{
			Enemy.on_ai_state_loop(this);

			// on_loop() runs before begin(), so overrides see the state before time and animations
			// reset.
			on_loop();
			this.begin();

			return Status.Loop;
		}

		// Reset before the next run so the loop count starts from zero again.
		m_loop_current = 0;

		m_cooldown_timer = this.compute_cooldown_time();

		on_finished();

		Enemy.on_ai_state_finished(this);

		return Status.Finished;
	}

	protected virtual bool is_finished()
	{
		return m_state_current_time >= m_state_duration;
	}

	protected virtual void on_finished()
	{
	}

	protected virtual void on_loop()
	{
	}

	protected void play_animations(float active_duration)
	{
		if(m_animation_controller_active == null)
		{
			return;
		}

		if(Enemy == null)
		{
			return;
		}

		if(Enemy.Animation == null)
		{
			return;
		}

		compute_state_duration(active_duration);

		if(m_state_duration == 0.0f)
		{
			return;
		}

		// A restart while the active part is still pending cancels its wait and runs completion
		// now. This re-enables the collider and notifies the enemy before the new sequence begins.
		if(IsPlayingActive)
		{
			StopAllCoroutines();
			on_animation_active_complete();
		}

		if(m_animation_controller_pre != null)
		{
			IsFixedPosition = m_animation_controller_pre.play_animation(Enemy.Animation,
																		-1.0f,
																		0.0f);

			GameHelper.wait_while_paused(this, () => play_animation_active(active_duration), m_animation_controller_pre.Duration);

			return;
		}

		play_animation_active(active_duration);
	}

	private void play_animation_active(float active_duration, float active_start_time = 0.0f)
	{
		if(active_start_time >= active_duration)
		{
			if(m_animation_controller_post != null)
			{
				IsFixedPosition = m_animation_controller_post.play_animation(Enemy.Animation,
																			-1.0f,
																			active_start_time - active_duration);
			}

			return;
		}

		if(m_disable_collider)
		{
			Enemy.Collider.enabled = false;
		}

		IsFixedPosition = m_animation_controller_active.play_animation(Enemy.Animation,
																	active_duration,
																	0.0f);

		IsPlayingActive = true;

		Enemy.on_animation_active_started(this);

		GameHelper.wait_while_paused(this, on_animation_active_complete, active_duration - active_start_time);
	}

	private void on_animation_active_complete()
	{
		IsPlayingActive = false;

		Enemy.on_animation_active_complete(this);

		if(m_disable_collider)
		{
			Enemy.Collider.enabled = true;
		}

		if(m_animation_controller_post == null)
		{
			return;
		}

		IsFixedPosition = m_animation_controller_post.play_animation(Enemy.Animation,
																	-1.0f,
																	0.0f);
	}

	private float compute_cooldown_time()
	{
		return UnityEngine.Random.Range(m_cooldown_time_min.Value, m_cooldown_time_max.Value);
	}

	private void compute_state_duration(float active_duration)
	{
		m_state_duration = active_duration;

		if(m_animation_controller_active == null)
		{
			return;
		}

		if(m_animation_controller_pre != null)
		{
			// Total duration is active + pre + post. Example: active 2, pre 0.5, post 0.5 gives 3.
			m_state_duration += m_animation_controller_pre.Duration;
		}

		if(m_animation_controller_post != null)
		{
			m_state_duration += m_animation_controller_post.Duration;
		}

		// A non-positive total is forced to 1 so is_finished() cannot pass on the first update.
		if(m_state_duration <= 0.0f)
		{
			m_state_duration = 1.0f;
		}
	}

	protected virtual void Awake()
	{
	}

	private float m_cooldown_timer = 0.0f;
	private float m_state_duration = 0.0f;
	protected float m_state_current_time = -1.0f;
	private int m_loop_current = 0;
}
