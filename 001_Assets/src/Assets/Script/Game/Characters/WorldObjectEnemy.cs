/*
 * Enemy world object that runs an AI state machine on top of the grid-object base. It builds the
 * machine from an AI definition and starts or stops it around spawning, traveling, death and
 * disabling. When damaged while idle or moving, it pushes the machine into its Hit state. Save
 * data supplies the waypoints and the AI variant, and the variant selects which state machine
 * resource is created. When the Die animation finishes, the enemy damages itself for its remaining
 * HP, so death still goes through the base murder path and its events.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldObjectEnemy : WorldObjectBase
{
	/// <summary>
	/// Each member takes the value of the AIStateType member of the same name, so casting between
	/// the two keeps the value.
	/// </summary>
	public enum AIStateTypeMapping
	{
		// AIStateMachineType based mapping.
		Invalid					= AIStateType.Invalid,
		Idle					= AIStateType.Idle,
		UsePreviousState		= AIStateType.UsePreviousState,
		Moving					= AIStateType.Moving,
		LaunchProjectile		= AIStateType.LaunchProjectile,
		Die						= AIStateType.Die,
		Hit						= AIStateType.Hit,
		Taunt					= AIStateType.Taunt,
		RecoverLaunchProjectile	= AIStateType.RecoverLaunchProjectile,
		MovePrep				= AIStateType.MovePrep,
        Transform               = AIStateType.Transform,
        AltIdle                 = AIStateType.AltIdle,
	}

	public override WorldObjectType WorldObjectType { get { return WorldObjectType.Enemy; } }

	/// <summary>
	/// Refreshed after every hit and hidden when the enemy spawns.
	/// </summary>
	[SerializeField]
	private WidgetEnemyHealth m_widget_health;

	/// <summary>
	/// Grid coordinates. debug_verify_waypoints expects at least two on the grid for patrol
	/// movement.
	/// </summary>
	[SerializeField]
	private List<IntVector2> m_waypoints;
	public List<IntVector2> Waypoints { get { return this.m_waypoints; } }

	protected AIStateMachine m_ai_state_machine;

	/// <summary>
	/// Editor-only setter, like VisualVariant. At runtime the value comes from save data in
	/// apply_sub_class_data.
	/// </summary>
	private AIVariant m_ai_variant = AIVariant.Invalid;
	public AIVariant AIVariant
	{
		get { return this.m_ai_variant; }
		set
		{
			if(!Application.isEditor || Application.isPlaying)
				return;
			this.m_ai_variant = value;
		}
	}

	/// <summary>
	/// The widget refreshes even when the hit was lethal. The Hit state is entered only if the
	/// enemy is alive, the machine has a Hit state, and the current state is Idle, Moving or
	/// MovePrep; other states such as LaunchProjectile are not interrupted.
	/// </summary>
	public override void apply_damage(DamageEventData damage_event_data)
	{
		base.apply_damage(damage_event_data);
		if(this.m_widget_health != null)
		{
			this.m_widget_health.refresh(this.Vitality, this.CurrentHP);
		}
		if(this.CurrentHP != 0 && this.m_ai_state_machine != null && this.m_ai_state_machine.has_state(AIStateType.Hit))
		{
			if(this.m_ai_state_machine.CurrentAIStateType == AIStateType.Idle
				|| this.m_ai_state_machine.CurrentAIStateType == AIStateType.Moving
				|| this.m_ai_state_machine.CurrentAIStateType == AIStateType.MovePrep)
			{
				this.m_ai_state_machine.set_ai_state(AIStateType.Hit, false);
			}
		}
	}
	/// <summary>
	/// The first AIStateHitReflection in the machine decides the deflection. A dead enemy, a
	/// missing machine or no Hit state returns 0.
	/// </summary>
	public override float reflect_and_boost(ref Vector2 direction, Ball ball)
	{
		// Some enemies can deflect the ball if they are struck.
		if(this.CurrentHP == 0 || this.m_ai_state_machine == null || !this.m_ai_state_machine.has_state(AIStateType.Hit))
			return 0.0f;
		List<AIStateHitReflection> ai_hit_states = this.m_ai_state_machine.get_states<AIStateHitReflection>();
		if(ai_hit_states.Count == 0)
			return 0.0f;
		return ai_hit_states[0].reflect_and_boost(ref direction, ball);
	}

	public virtual void on_ai_state_cooldown(AIStateBase ai_state)
	{
	}
	public virtual void on_ai_state_loop(AIStateBase ai_state)
	{
	}
	public virtual void on_animation_active_started(AIStateBase ai_state)
	{
	}
	/// <summary>
	/// When the Die animation ends, the enemy deals its remaining HP to itself. That drives HP to 0
	/// and runs the base murder path and events.
	/// </summary>
	public virtual void on_animation_active_complete(AIStateBase ai_state)
	{
		switch(ai_state.AIStateType)
		{
		case AIStateType.Die:
			{
				this.apply_damage(new DamageEventData()
					{
						Culprit = this,
						Amount = this.CurrentHP,
						DamageType = DamageType.FriendlyFire,
					});
			}
			break;
		}
	}
	public virtual void on_ai_state_finished(AIStateBase ai_state)
	{
	}
	public virtual void on_direction_change(IntVector2 direction)
	{
	}
	public bool has_movement(MovementType movement_type)
	{
		if(this.m_ai_state_machine == null)
			return false;
		List<AIStateMovement> ai_movement = this.m_ai_state_machine.get_states<AIStateMovement>();
		if(ai_movement.Count == 0)
			return false;
		return ai_movement.Find((AIStateMovement x) => { return x.MovementType == movement_type; }) != null;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void editor_remove_ai()
	{
		if(Application.isPlaying)
			return;
		GameHelper.destroy_object(this.m_ai_state_machine);
	}

	/// <summary>
	/// Definitions for a different type, footprint or vitality are ignored. Any previous machine is
	/// moved to the recycling bin and returned to the pool before the new one is created under this
	/// transform. If creation fails, the field is null and the AI-dependent methods do nothing.
	/// </summary>
	public void assign_ai_definition(WorldObjectAIDefinition ai_definition)
	{
		if(ai_definition == null)
			return;
		if(ai_definition.WorldObjectType != this.WorldObjectType ||
			ai_definition.Footprint != this.Footprint ||
			ai_definition.Vitality != this.Vitality)
			return;
		if(this.m_ai_state_machine != null)
		{
			this.m_ai_state_machine.transform.parent = MonoBehaviourSingleton<Main>.Instance.RecyclingBin;
			MonoBehaviourSingleton<ResourceManager>.Instance.return_to_pool(this.m_ai_state_machine);
		}
		ResourceID resource_id = ai_definition.get_ai_state_machine_resource_id(this.AIVariant);
		this.m_ai_state_machine = MonoBehaviourSingleton<ResourceManager>.Instance.create<AIStateMachine>(resource_id, this.m_transform, true);
		if(this.m_ai_state_machine == null)
			return;
	}
	/// <summary>
	/// Does nothing when there is no machine or the machine lacks the requested state.
	/// </summary>
	public void set_ai_state(AIStateType state_type)
	{
		if(this.m_ai_state_machine == null)
			return;
		if(!this.m_ai_state_machine.has_state(state_type))
			return;
		this.m_ai_state_machine.set_ai_state(state_type, false);
	}
    /// <summary>
    /// Launch position, in order of priority: the visual transform when asked, then the mesh's
    /// launch transform, then the object's own position.
    /// </summary>
    public virtual void launch_projectile(ProjectileLauncherData launcher_data, bool use_visual_position = false)
    {
        if(launcher_data == null)
            return;
        Vector3 launch_position = this.Position;
        if(use_visual_position)
        {
            launch_position = this.VisualTransform.position;
        }
        else if(this.m_mesh_animated != null && this.m_mesh_animated.ProjectileLaunchTransform != null)
        {
            launch_position = this.m_mesh_animated.ProjectileLaunchTransform.position;
        }
        MonoBehaviourSingleton<ProjectileManager>.Instance.spawn(launcher_data, launch_position, SpawnSource.Normal);
    }



	/// <summary>
	/// The machine is initialised here but only started when the enemy is not traveling. Otherwise
	/// on_stop_traveling starts it later.
	/// </summary>
	protected override void on_spawned()
	{
		base.on_spawned();
        if(this.m_widget_health != null)
            this.m_widget_health.gameObject.SetActive(false);
		if(this.m_ai_state_machine == null)
			return;
		this.m_ai_state_machine.init(this);
		if(!this.IsTraveling)
			this.m_ai_state_machine.start();
	}
	/// <summary>
	/// Spawn data is wrapped as full save data so both overloads share one path.
	/// </summary>
	protected override bool apply_sub_class_data(WorldObjectSaveDataSpawnable spawnable_data)
	{
		return this.apply_sub_class_data(new WorldObjectSaveData(spawnable_data));
	}
	protected override bool apply_sub_class_data(WorldObjectSaveData data)
	{
		var enemy_data = data.EnemyData;
		this.m_waypoints = enemy_data.Waypoints;
		this.m_ai_variant = enemy_data.AIVariant;
		return true;
	}
	protected override void on_stop_traveling()
	{
		base.on_stop_traveling();
		if(this.m_ai_state_machine != null)
			this.m_ai_state_machine.start();
	}
	protected override void on_start_traveling()
	{
		base.on_start_traveling();
		if(this.m_ai_state_machine != null)
			this.m_ai_state_machine.stop();
	}

	/// <summary>
	/// The machine's floats are gathered at spawn, so assign_ai_definition must run before spawn()
	/// for them to be registered.
	/// </summary>
	protected override void fetch_dynamic_dificulty_floats()
	{
		base.fetch_dynamic_dificulty_floats();
		if(this.m_ai_state_machine != null)
		{
			this.DynamicDifficultyFloats.AddRange(this.m_ai_state_machine.fetch_dynamic_dificulty_floats());
		}
	}

	protected override void on_murder(DamageEventData damage_event_data)
	{
		base.on_murder(damage_event_data);
		if(this.m_ai_state_machine != null)
			this.m_ai_state_machine.stop();
	}
	protected virtual void reset_data()
	{
		if(this.m_ai_state_machine != null)
			this.m_ai_state_machine.stop();
	}

	/// <summary>
	/// Only compiled under DEBUG. It warns when patrol has fewer than two waypoints and warns once
	/// at the first off-grid waypoint.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	private void debug_verify_waypoints()
	{
		if(!this.has_movement(MovementType.Patrol))
			return;
		if(this.Waypoints.Count < 2)
			Debug.LogWarning("Enemy has a patrol override but does not specify enough waypoints.");
		foreach(var waypoint in this.Waypoints)
		{
			if(LevelCells.is_in_bounds(waypoint.X, waypoint.Y))
				continue;
			Debug.LogWarning("Enemy has a patrol override but a waypoint is not on the grid.");
			break;
		}
	}
	/// <summary>
	/// The AI is stopped before the base stops the animation and releases the cells.
	/// </summary>
	protected override void OnDisable()
	{
		this.reset_data();
		base.OnDisable();
	}
}
