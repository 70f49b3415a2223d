/*
 * Drives a pooled projectile from spawn to death: on_spawned loads flight data from a payload,
 * FixedUpdate moves it either in a straight line or by homing on Target, and Update resolves the
 * contacts queued by Unity's collision callbacks. Hits on the paddle, world objects or other
 * projectiles pass this projectile's effect description to them, and damage taken by the
 * projectile is reported through a static event. Whenever a hit, reaching the target, or a level
 * or ball event calls for it, the projectile is "murdered": it stops and raises
 * on_projectile_murder_event. reset() clears per-flight state before reuse, and the static events
 * let outside code react without holding references to individual projectiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileBase : MovingObjectBase, IPoolResource
{
    public static event System.Action<ProjectileBase> on_projectile_murder_event;
    public static event System.Action<ProjectileBase> on_projectile_out_of_bounds_event;
    public static event System.Action<ProjectileBase> on_projectile_proximity_event;
    public static event System.Action<ProjectileBase> on_projectile_target_reached_event;

	/// <summary>
	/// Raised every time apply_damage accepts a hit, whether or not the hit also kills the
	/// projectile.
	/// </summary>
	public static event System.Action<DamageEventData> on_projectile_apply_damage_event; 

	[SerializeField] private ProjectileEffectTypeDescription	m_effect_description;
	[SerializeField] private SoundType							m_sound_spawn = SoundType.Invalid;
	[SerializeField] private SoundType							m_sound_impact = SoundType.Invalid;

	[SerializeField] private TrailRenderer						m_trail_renderer;
	[SerializeField] private VisualEffectMurderType				m_effect_type_murder = VisualEffectMurderType.Invalid;
	[SerializeField] private bool								m_destroy_on_impact = true;
	[SerializeField] private bool								m_destroy_on_apply_damage = true;
	[SerializeField] private bool								m_should_ball_reflect = false;
	[SerializeField] private bool								m_destroy_on_no_balls_in_play = false;

	/// <summary>
	/// Seconds between course corrections in Approximately homing.
	/// </summary>
	[SerializeField] private float								m_homing_approximately_interval;
	/// <summary>
	/// In Approximately homing, course corrections stop once the scaled vertical distance to the
	/// target is this small or less, and the last heading is kept.
	/// </summary>
	[SerializeField] private float								m_vertical_distance_stop_homing = 0.0f;

	[SerializeField] private bool								m_rotate_toward_target = false;

	[SerializeField] private float								m_invincibility_duration = 0.0f;

	protected CircleCollider2D									m_collider_circle;
	/// <summary>
	/// Contacts gathered by OnCollisionEnter2D and OnTriggerEnter2D, processed and cleared once per
	/// frame in Update.
	/// </summary>
	protected List<GameObject>									m_collision_game_objects_pending = new List<GameObject>(5);
    private     float                                           m_radius;
	/// <summary>
	/// Movement bounds for the projectile's centre, computed once in Awake by
	/// compute_out_of_bound_limits.
	/// </summary>
	private     float                                           m_max_x;
	private     float                                           m_min_x;
	private     float                                           m_max_y;
	private     float                                           m_min_y;
	private		float                                           m_proximity_distance_in_cells;
	private		bool                                            m_proximity_distance_reached;
	private		float                                           m_current_homing_interval;
	private		bool                                            m_homing_tartget_reached;
	private		bool                                            m_should_die;
	private		float                                           m_invincibility_time;

	public ProjectileHomingType								HomingType				    { get; protected set; }
	public SpawnSource										SpawnSource				    { get; private set; }
	public ProjectileType									ProjectileType				{ get; private set; }
	public Transform										Target				        { get; set; }

	public	int												ResourceID				    {get; set;}
	public	VisualEffectMurderType							VisualEffectMurderType		{get { return m_effect_type_murder; } }
	/// <summary>
	/// Falls back to Position when no circle collider was found.
	/// </summary>
	public	Vector3											Center						{get{ return m_collider_circle != null ? m_collider_circle.bounds.center : Position;}}
    public  float                                           Radius                      { get { return m_radius; } }
    public  Vector2                                         ScreenPosition              { get { return GameHelper.screen_position(m_transform, Vector3.zero); } }
	public  float			                                ProximityDistanceInCells	{ get { return m_proximity_distance_in_cells; } set { m_proximity_distance_in_cells = value; } }
	public  bool                                            DestroyOnImpact             { get { return m_destroy_on_impact; } }
	public  bool                                            ShouldBallReflect           { get { return m_should_ball_reflect; } }
	public  bool                                            DestroyOnApplyDamage        { get { return m_destroy_on_apply_damage; } }
	public  ProjectileEffectTypeDescription					EffectDescription			{get { return m_effect_description; }}
	public  float                                           VerticalDistanceStopHoming  { get { return m_vertical_distance_stop_homing; } }
	protected CircleCollider2D							                        Collider 							{ get { return m_collider_circle; } private set { m_collider_circle = value; } }

	public virtual void reset()
	{
		m_proximity_distance_in_cells	= 0.0f;
		m_proximity_distance_reached	= false;
		m_current_homing_interval	    = 0.0f;
		m_homing_tartget_reached	    = false;
		m_should_die					= false;

		HomingType = ProjectileHomingType.Invalid;
		SpawnSource = SpawnSource.Normal;
		Target = null;

		m_base_velocity = Vector3.zero;

		m_collision_game_objects_pending.Clear();
	}

    public virtual void on_spawned(ProjectileSpawnPayload payload)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_spawn);

        ProjectileType = payload.ProjectileType;
        SpawnSource = payload.Source;

		Position = payload.Origin;
		// With rotation toward the target, the sprite's local down axis is aimed along the launch
		// direction. Otherwise the payload's rotation is used as given.
		m_transform.rotation = m_rotate_toward_target ? Quaternion.FromToRotation(Vector3.down, payload.Direction.normalized) : payload.Rotation;

		Target = payload.Target;
		HomingType = payload.HomingType;
		
		// The direction is normalized, so Speed alone sets how fast the projectile flies.
		m_base_velocity = payload.Direction.normalized * payload.Speed;
    	m_proximity_distance_reached	= false;
    	m_current_homing_interval	    = 0.0f;
		m_homing_tartget_reached	    = false;

		if (m_effect_description != null)
		{
			// Writes the duration into the shared description that is later handed to whatever
			// this projectile hits.
			m_effect_description.Duration = payload.StatusEffectDuration;
		}
	}

	public void on_hit_world_object(WorldObjectBase world_object)
	{
		if(world_object == null)
		{
			return;
		}

		// Only effects sourced as Damage are turned into damage. Any other effect does nothing to
		// world objects.
		if(m_effect_description == null || m_effect_description.StatusEffectSource != StatusEffectSource.Damage)
		{
			return;
		}

	    DamageEventData damage_event_data = new DamageEventData
	    {
		    Culprit = this,
		    DamageType = DamageType.Projectile,
			Amount = (int)m_effect_description.EffectValue,
		    Normal = (Center - world_object.Center).normalized
	    };

		world_object.apply_damage(damage_event_data);
	}

	public void apply_damage(DamageEventData damage_event_data)
    {
		// A hit accepted within the last m_invincibility_duration seconds blocks this one. A
		// duration of 0 gives no protection window at all.
		if(m_invincibility_time > 0.0f)
        {
			return;
        }

		m_invincibility_time = m_invincibility_duration;

	    damage_event_data.Victim = this;

	    if(DestroyOnApplyDamage)
	    {
		    m_should_die = true;
		}

		if(on_projectile_apply_damage_event != null)
        {
			on_projectile_apply_damage_event(damage_event_data);
		}
    }

	public void apply_projectile_effect(ProjectileEffectTypeDescription projectile_effect)
    {
		// Mirrors on_hit_world_object for projectile-versus-projectile contact. No Normal is set
		// here.
		if(projectile_effect == null || projectile_effect.StatusEffectSource != StatusEffectSource.Damage)
        {
			return;
        }

		DamageEventData damage_event_data = new DamageEventData
		{
			Culprit = this,
			DamageType = DamageType.Projectile,
			Amount = (int)projectile_effect.EffectValue
		};

		apply_damage(damage_event_data);
	}

	protected virtual void on_target_reached()
    {
    }

	protected virtual void on_murder()
	{
	}

	protected virtual void on_proximity_distance_reached()
	{
	}

	protected virtual bool on_handle_vertical_distance_homing_approximately(float vertical_distance_to_target)
	{
		return false;
	}

	protected void handle_pending_collision()
    {
		// The impact sound plays whenever anything was queued, even if every queued object has
		// since gone inactive.
		if(m_collision_game_objects_pending.Count <= 0)
        {
			return;
        }

		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_impact);

		bool should_impact = false;

		foreach (GameObject game_object in m_collision_game_objects_pending)
		{
			if (!game_object.activeInHierarchy)
			{
				continue;
			}

			// On the paddle layer, only the solid collider counts. Trigger colliders there are
			// ignored.
			if (game_object.layer == LayerDefinitions.Paddle && !game_object.collider2D.isTrigger)
			{
				MonoBehaviourSingleton<Paddle>.Instance.apply_projectile_effect(m_effect_description);
				should_impact = true;
			}
			else if (game_object.layer == LayerDefinitions.WorldObject)
			{
				WorldObjectBase world_object = game_object.GetComponentInParent<WorldObjectBase>();
				on_hit_world_object(world_object);
				should_impact = true;
			}
			else if (game_object.layer == LayerDefinitions.Projectile)
			{
				ProjectileBase projectile = game_object.GetComponentInParent<ProjectileBase>();
				projectile.apply_projectile_effect(m_effect_description);
				should_impact = true;
			}
		}

	    // A projectile that does not destroy on impact keeps flying after applying its effects.
	    if(should_impact && DestroyOnImpact)
        {
		    m_should_die = true;
        }

		m_collision_game_objects_pending.Clear();
    }

    protected virtual void compute_out_of_bound_limits(float offset)
    {
        // Each edge is pulled inward by offset, so the projectile counts as out as soon as its
        // circle touches an edge. For example, a right edge at x 5 with a radius of 0.2 gives
        // m_max_x 4.8. The bottom limit uses FailZone, not an edge.
        m_max_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeRight.transform.position.x - offset;
        m_min_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeLeft.transform.position.x + offset;
        m_max_y = MonoBehaviourSingleton<LevelManager>.Instance.EdgeTop.transform.position.y - offset;
        m_min_y = MonoBehaviourSingleton<LevelManager>.Instance.FailZone.transform.position.y + offset;
    }

	private void handle_target_reached()
	{
		on_target_reached();

		if(on_projectile_target_reached_event != null)
        {
			on_projectile_target_reached_event(this);
		}

		if (DestroyOnImpact)
		{
			m_should_die = true;
		}
	}

	private void murder()
	{
		on_murder();

		// Only the velocity is zeroed. Deactivating or returning the object is left to listeners
		// of the murder event.
		m_base_velocity = Vector2.zero;

		if (m_trail_renderer != null)
		{
			m_trail_renderer.time = 0;
		}
		
		if(on_projectile_murder_event != null)
        {
			on_projectile_murder_event(this);
		}
	}

	private void homing_target_update(Vector3 to_target_vector_in_cell_units, float delta_time)
	{
		switch (HomingType)
		{
			// Moves straight toward the target each step at three quarters of its speed.
			// MoveTowards lands exactly on the target once the target is within one step, so the
			// epsilon test fires once, and the reached flag then freezes the projectile in place.
			case ProjectileHomingType.PinPoint:
				{
					if (m_homing_tartget_reached)
					{
						return;
					}

					float speed = Velocity.magnitude * delta_time;

					m_transform.position = Vector3.MoveTowards(m_transform.position, Target.position, speed * 0.75f);

					Vector3 distance = Target.position - m_transform.position;
					if (distance.sqrMagnitude <= float.Epsilon)
					{
						m_homing_tartget_reached = true;
						
						handle_target_reached();
					}
					break;
				}
			case ProjectileHomingType.Approximately:
				{
					// A target level with or above the projectile brings no correction, and the
					// projectile keeps its current heading.
					if (to_target_vector_in_cell_units.y >= 0.0f)
					{
						m_transform.position += new Vector3(Velocity.x, Velocity.y, 0) * 0.75f * delta_time;
					}
					else
					{
						float vertical_distance_to_target = Mathf.Abs(to_target_vector_in_cell_units.y) ;
						// A subclass may take over this step by returning true, in which case the
						// projectile is not moved at all this step.
						if (on_handle_vertical_distance_homing_approximately(vertical_distance_to_target))
						{
							break;
						}

						if (vertical_distance_to_target > m_vertical_distance_stop_homing)
						{
							m_current_homing_interval -= delta_time;
							// The interval starts at 0, so the first eligible step turns toward
							// the target at once. After that, with an interval of 0.5 and a 0.02
							// step, a correction happens every 25 steps. The speed magnitude is
							// kept.
							if (m_current_homing_interval <= 0.0f)
							{
								m_current_homing_interval = m_homing_approximately_interval;
								m_base_velocity = (to_target_vector_in_cell_units.normalized * (m_base_velocity).magnitude);
							}
						}

						m_transform.position += new Vector3(Velocity.x, Velocity.y, 0) * 0.75f * delta_time;
					}

					break;
				}
		}
	}
	
	private void on_all_objectives_complete_listener(ObjectiveBase objective)
	{
		if (gameObject.activeSelf)
		{
			murder();
		}
	}

	private void on_ball_state_changed_listener(BallState state)
	{
		if (!m_destroy_on_no_balls_in_play || !gameObject.activeSelf)
		{
			return;
		}

		// With the option set, the projectile dies when no ball is in flight, either waiting for
		// launch or none at all.
		if (state == BallState.PendingLaunch || state == BallState.None)
		{
			murder();
		}
	}

	protected virtual void OnCollisionEnter2D(Collision2D collision)
	{
		m_collision_game_objects_pending.Add(collision.gameObject);
	}

	protected virtual void OnTriggerEnter2D(Collider2D other_collider)
	{
		// Trigger volumes on world objects are ignored. Solid world-object colliders are still
		// queued.
		if (other_collider.isTrigger && other_collider.gameObject.layer == LayerDefinitions.WorldObject)
		{
			return;
		}

		m_collision_game_objects_pending.Add(other_collider.gameObject);
	}

	protected override void Update()
	{
		base.Update();
		
		handle_pending_collision();

		// On death, the rest of the frame is skipped, including the invincibility countdown,
		// rotation and bounds check.
		if (m_should_die)
		{
			murder();
			return;
		}
		
		if(m_invincibility_time > 0.0f)
        {
			m_invincibility_time -= Time.deltaTime;
        }

		if (m_rotate_toward_target && Target != null)
		{
			Vector3 direction = Target.position - m_transform.position;
			m_transform.rotation = Quaternion.FromToRotation(Vector3.down, direction.normalized);
		}

		if (m_transform.position.x < m_min_x || 
			m_transform.position.x > m_max_x ||
			m_transform.position.y < m_min_y ||
			m_transform.position.y > m_max_y)
		{
			// Only reported, and repeated every frame while outside. Removal is up to the
			// listeners.
			if(on_projectile_out_of_bounds_event != null)
            {
				on_projectile_out_of_bounds_event(this);
			}
		}
	}

	protected virtual void FixedUpdate()
	{
		if (Main.IsWorldPaused)
		{
			return;
		}

		if (Target != null)
		{
			// The offset is scaled by a constant before homing and the proximity test, and
			// ProximityDistanceInCells is compared in these same scaled units.
			Vector3 to_target = (Target.position - m_transform.position) * 1.3333334f;

			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
			homing_target_update(to_target, Time.deltaTime);

			// The proximity hook and event fire at most once per flight, until on_spawned or reset
			// clears the flag.
			if (m_proximity_distance_reached)
			{
				return;
			}

			if (to_target.sqrMagnitude <= ProximityDistanceInCells * ProximityDistanceInCells)
			{
				m_proximity_distance_reached = true;

				on_proximity_distance_reached();

				if(on_projectile_proximity_event != null)
                {
					on_projectile_proximity_event(this);
				}
			}
		}
		else
		{
			m_transform.position += new Vector3(Velocity.x, Velocity.y, 0) * 0.75f * Time.deltaTime;
		}
	}

    private void OnDestroy()
	{
		// The events are static, so without unsubscribing they would keep calling into a destroyed
		// projectile.
		LevelBase.on_all_objectives_complete_event -= on_all_objectives_complete_listener;
		BallManager.on_ball_state_changed_event -= on_ball_state_changed_listener;
	}

	protected override void Awake()
	{
		base.Awake();

		m_collider_circle = GetComponentInChildren<CircleCollider2D>();
		// Requires a CircleCollider2D on this object or a child. Its radius also insets the
		// bounds.
		m_radius = m_collider_circle.radius;

		compute_out_of_bound_limits(m_radius);
		
		LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
		BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
    }
}
