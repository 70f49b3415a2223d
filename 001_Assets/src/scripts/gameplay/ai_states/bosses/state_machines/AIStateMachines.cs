/*
 * Drives an enemy's AI by running one state component at a time and picking the next one when it
 * finishes. States come from child components and are stored in a dictionary keyed by state type.
 * That dictionary is filled only through fetch_dynamic_dificulty_floats, so it must be called
 * before init or start can find any state. Each frame, Update ticks every state's cooldown and
 * updates the current state; when that state reports Finished, a weighted random branch is picked
 * among targets that are valid and not cooling down. A target whose branches include
 * UsePreviousState pushes the interrupted state onto a stack and pauses it, so a later
 * UsePreviousState branch pops that state and resumes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.Assertions;
using UnityEngine;

/// <summary>
/// State machine for enemy AI
/// </summary>
public class AIStateMachine : MonoBehaviour, IPoolResource
{
	public WorldObjectEnemy Enemy { get; private set; }
	public int ResourceID { get; set; }
	public AIStateType CurrentAIStateType
	{
		get
		{
			// Reports Idle when no state is running, such as before start or after stop.
			return m_ai_state_current != null ? m_ai_state_current.AIStateType : AIStateType.Idle;
		}
	}
	public WorldObjectType WorldObjectType
	{
	 	get
		{
			return m_world_object_type;
		}
	}

	public void init(WorldObjectEnemy enemy)
	{
		Enemy = enemy;

		m_previous_ai_state_stack.Clear();

		foreach(KeyValuePair<AIStateType, AIStateBase> ai_state_pair in m_ai_states)
		{
			ai_state_pair.Value.init(enemy);
		}

		// Stays inactive until start, so Update does nothing in between.
		m_is_active = false;
	}

	public void set_fallback_state(AIStateType fallback_state_type)
	{
		AIStateBase ai_state = null;
		// TryGetValue leaves ai_state null when the type is absent; the else branch then requires
		// an Idle entry, since the indexer throws otherwise.
		m_ai_states.TryGetValue(fallback_state_type, out ai_state);

		// set requested state if it exist
		if(ai_state != null)
		{
			m_ai_state_fallback = ai_state;
		}
		// fallback state essentially. Default to Idle
		else
		{
			m_ai_state_fallback = m_ai_states[AIStateType.Idle];
		}
	}

	public List<DynamicDifficultyFloat> fetch_dynamic_dificulty_floats()
	{
		// Rebuilds the state dictionary from child components on every call.
		load_states();
		List<DynamicDifficultyFloat> dynamic_difficulty_float_list = new List<DynamicDifficultyFloat>(20);

		foreach(KeyValuePair<AIStateType, AIStateBase> x in m_ai_states)
		{
			dynamic_difficulty_float_list.AddRange(x.Value.fetch_dynamic_difficulty_floats());
		}

		return dynamic_difficulty_float_list;
	}

	public void start()
	{
		// A missing or invalid starting state is resolved through the same fallback chain as any
		// other request.
		set_ai_state(m_ai_state_starting);
		m_is_active = true;
	}

	public void stop()
	{
		m_is_active = false;
		m_ai_state_current = null;
		m_previous_ai_state_stack.Clear();

		if(m_ai_states == null || m_ai_states.Count == 0)
		{
			return;
		}

		foreach(KeyValuePair<AIStateType, AIStateBase> ai_state_pair in m_ai_states)
		{
			ai_state_pair.Value.stop();
		}

		// Resets the machine fallback to Idle, discarding any custom fallback set earlier.
		set_fallback_state(AIStateType.Idle);
	}

	public void force_update(float dt)
	{
		if(m_ai_state_current == null)
		{
			return;
		}

		// Unlike Update, this skips the world-pause check and cooldown ticking.
		AIStateBase.Status update_status = m_ai_state_current.update(dt);

		if(update_status == AIStateBase.Status.Finished && m_is_active)
		{
			on_state_finished();
		}
	}

	public List<T> get_states<T>() where T : AIStateBase
	{
		List<T> ai_states = new List<T>(m_ai_states.Count);

		foreach(KeyValuePair<AIStateType, AIStateBase> pair in m_ai_states)
		{
			// Matches the exact runtime type only, so subclasses of T are left out.
			if(pair.Value.GetType() == typeof(T))
			{
				ai_states.Add(pair.Value as T);
			}
		}

		return ai_states;
	}

	/// <summary>
	/// Resume a paused state if it is valid. If the state is paused, the new state becomes the paused one so resuming it picks up where it left off
	/// </summary>
	/// <param name="ai_state_type"></param>
	/// <param name="resume"></param>
	public void set_ai_state(AIStateType ai_state_type, bool resume = false)
	{
		if(isActiveAndEnabled == false)
		{
			return;
		}

		// Re-requesting the running state is ignored unless that state has already finished, which
		// lets a finished state restart.
		if(m_ai_state_current != null && m_ai_state_current.AIStateType == ai_state_type
		   && m_ai_state_current.CurrentStatus != AIStateBase.Status.Finished)
		{
			return;
		}

		AIStateBase ai_state = null;

		// Resolution order is the requested state, then its own FallbackState, then the machine
		// fallback if valid, then Idle; resume is dropped whenever the requested state is not
		// usable.
		if(m_ai_states.TryGetValue(ai_state_type, out ai_state) == false || ai_state.IsValid == false)
		{
			resume = false;

			if(ai_state == null || m_ai_states.TryGetValue(ai_state.FallbackState, out ai_state) == false || ai_state.IsValid == false)
			{
				if(m_ai_state_fallback != null && m_ai_state_fallback.IsValid)
				{
					ai_state = m_ai_state_fallback;
				}
				else
				{
					ai_state = m_ai_states[AIStateType.Idle];
				}
			}
		}

		// in the case of the state not needing the resuming state, clear it
		bool needs_pause = ai_state.Branches.Find(x => x.AIStateType == AIStateType.UsePreviousState) != null;

		// Only a target with a UsePreviousState branch makes the outgoing state get pushed and
		// paused, so that branch can later return to it.
		if(m_ai_state_current != null && needs_pause)
		{
			m_previous_ai_state_stack.Add(m_ai_state_current.AIStateType);
			m_ai_state_current.pause();
		}

		m_ai_state_current = ai_state;

		// Resuming continues a paused state; otherwise the state begins afresh.
		if(resume)
		{
			m_ai_state_current.resume();
		}
		else
		{
			m_ai_state_current.begin();
		}
	}

	public bool has_state(AIStateType ai_state_type)
	{
		return m_ai_states.ContainsKey(ai_state_type);
	}

	private void load_states()
	{
		m_ai_states.Clear();
		AIStateBase[] ai_states = GetComponentsInChildren<AIStateBase>(true);

		foreach(AIStateBase ai_state in ai_states)
		{
			if(m_ai_states.ContainsKey(ai_state.AIStateType))
			{			
			}

			// A later component with the same type replaces the earlier one.
			m_ai_states[ai_state.AIStateType] = ai_state;
		}

		// Without an Idle state the fallback is left unchanged.
		if(m_ai_states.ContainsKey(AIStateType.Idle) == false)
		{
			return;
		}

		set_fallback_state(AIStateType.Idle);
	}

	private void on_state_finished()
	{
		AIStateBranch ai_state_branch = null;
		List<AIStateBranch> valid_weighted_branches = new List<AIStateBranch>(10);


		for(int i = 0; i < m_ai_state_current.Branches.Count; i++)
		{
			ai_state_branch = m_ai_state_current.Branches[i];
			AIStateBase ai_state = null;

			AIStateType state_type = AIStateType.Invalid;
			// A UsePreviousState branch is checked against the state on top of the stack; with an
			// empty stack it is looked up as itself and is kept only if such a state exists.
			if(ai_state_branch.AIStateType == AIStateType.UsePreviousState && m_previous_ai_state_stack.Count > 0)
			{
				state_type = m_previous_ai_state_stack[m_previous_ai_state_stack.Count - 1];
			}
			else
			{
				state_type = ai_state_branch.AIStateType;
			}

			if(m_ai_states.TryGetValue(state_type, out ai_state) == false)
			{
				continue;
			}

			if(ai_state.IsValid && ai_state.IsCoolingDown == false)
			{
				// The branch, not the resolved state, is stored, so the branch's own weight drives
				// the pick.
				valid_weighted_branches.Add(ai_state_branch);
			}
		}

		ai_state_branch = WeightedObjectHelper.get_random_weighted_entry(valid_weighted_branches);
		// When no branch is picked, the current state's FallbackState is used.
		AIStateType branch_type = ai_state_branch != null ? ai_state_branch.AIStateType : m_ai_state_current.FallbackState;

		// fallback for if in the case no state was found
		if(branch_type == AIStateType.Invalid)
		{
			branch_type = m_ai_state_fallback != null ? m_ai_state_fallback.AIStateType : AIStateType.Idle;
		}

		// Only a UsePreviousState choice resumes; every other choice begins its state afresh.
		bool needs_resume = branch_type == AIStateType.UsePreviousState;

		// make a choice about the previous state
		if(branch_type == AIStateType.UsePreviousState)
		{
			branch_type = GameHelper.pop(m_previous_ai_state_stack);
		}

		// While pre-level power-ups are pending, movement choices are redirected to Idle.
		if(MonoBehaviourSingleton<PowerUpManager>.Instance.HasPendingPreLevelPowerUps)
		{
			if(branch_type == AIStateType.MovePrep || branch_type == AIStateType.Moving)
			{
				branch_type = AIStateType.Idle;
			}
		}

		set_ai_state(branch_type, needs_resume);
	}

	[Conditional("DEBUG")]
	private void debug_check_valid_ai_states(AIStateType state)
	{
		if(has_state(state) == false)
		{
			Assert.IsTrue(false);
		}
	}

	private void Update()
	{
		// Nothing ticks, cooldowns included, while the world is paused or the machine is inactive.
		if(Main.IsWorldPaused)
		{
			return;
		}

		if(m_is_active == false)
		{
			return;
		}

		// Update all cooldowns
		foreach(KeyValuePair<AIStateType, AIStateBase> ai_state_pair in m_ai_states)
		{
			// Cooldowns advance for all states, not only the current one.
			ai_state_pair.Value.update_cooldown(Time.deltaTime);
		}

		if(m_ai_state_current == null)
		{
			return;
		}

		AIStateBase.Status update_status = m_ai_state_current.update(Time.deltaTime);

		if(update_status == AIStateBase.Status.Finished && m_is_active)
		{
			on_state_finished();
		}
	}

	[SerializeField]
	private AIStateType m_ai_state_starting = AIStateType.Invalid;

	[SerializeField]
	private WorldObjectType m_world_object_type = WorldObjectType.Invalid;

	private Dictionary<AIStateType, AIStateBase> m_ai_states = new Dictionary<AIStateType, AIStateBase>();
	private AIStateBase m_ai_state_current = null;
	private AIStateBase m_ai_state_fallback = null;

	/// <summary>
	/// Paused state types, newest last; set_ai_state pushes onto it and on_state_finished reads and
	/// pops from it.
	/// </summary>
	private List<AIStateType> m_previous_ai_state_stack = new List<AIStateType>(10);
	private bool m_is_active = false;
}
