/*
 * Runs a spider boss whose leap attack replaces its body with a projectile carrying its animated
 * mesh. Animation completion callbacks advance the leap: the prep phase launches the projectile at
 * the paddle, landing enables its collider, the return prep launches a second projectile back, and
 * the return landing reparents the mesh. Static projectile events move the state machine on
 * arrival, pass damage on the leap projectile to the boss, and clear references when projectiles
 * die. The listeners are added in on_spawned and removed in reset_data.
 */
using System;
using UnityEngine;

public class WorldObjectBossSpider : WorldObjectEnemy
{
    /// <summary>
    /// on_animation_active_complete casts AIStateType to this enum, so the numbers must match. The
    /// implicit members run Idle 0 to LaunchProjectile 3, Taunt 6, and LeapPrep 101 to
    /// LeapReturnLand 106.
    /// </summary>
    public enum AIStateTypeMapping
    {
        Invalid = -1,
        Idle,
        UsePreviousState,
        Moving,
        LaunchProjectile,
        Hit = 5,
        Taunt,
        RecoverLaunchProjectile = 7,
        Intro = 100,
        LeapPrep,
        LeapTravel,
        LeapLand,
        LeapReturnPrep,
        LeapReturnTravel,
        LeapReturnLand
    }

    [SerializeField]
    private DynamicDifficultyFloat m_leap_speed;

    [SerializeField]
    private DynamicDifficultyFloat m_leap_return_speed;

    [SerializeField]
    private DynamicDifficultyFloat m_leap_effect_duration;

    private ProjectileMeshAnimated m_leap_projectile;

    private ProjectileMeshAnimated m_leap_projectile_return;

    private Vector3 m_saved_leap_position = Vector3.zero;

    public override WorldObjectType WorldObjectType
    {
        get
        {
            return WorldObjectType.BossSpider;
        }
    }

    public override void on_animation_active_started(AIStateBase ai_state)
    {
        base.on_animation_active_started(ai_state);
        // leap_at_player turns the body collider off; entering AIStateType.G turns it back on.
        if (ai_state.AIStateType == AIStateType.G)
        {
            this.Collider.enabled = true;
        }
    }

    public override void on_animation_active_complete(AIStateBase ai_state)
    {
        base.on_animation_active_complete(ai_state);
        switch ((WorldObjectBossSpider.AIStateTypeMapping)ai_state.AIStateType)
        {
            case WorldObjectBossSpider.AIStateTypeMapping.LeapPrep:
                this.leap_at_player();
                break;
            // The leap projectile's collider stays off while it flies and is enabled only once the
            // landing animation has finished.
            case WorldObjectBossSpider.AIStateTypeMapping.LeapLand:
                if (this.m_leap_projectile != null)
                {
                    this.m_leap_projectile.toggle_collider_enable(true);
                    break;
                }
                break;
            case WorldObjectBossSpider.AIStateTypeMapping.LeapReturnPrep:
                this.turn_off_leap_collider();
                this.leap_return();
                break;
            case WorldObjectBossSpider.AIStateTypeMapping.LeapReturnLand:
                this.leap_return_land();
                break;
        }
    }

    protected override void on_spawned()
    {
        base.on_spawned();
        this.add_projectile_listeners();
    }

    protected override void fetch_dynamic_dificulty_floats()
    {
        base.fetch_dynamic_dificulty_floats();
        base.DynamicDifficultyFloats.Add(this.m_leap_speed);
        base.DynamicDifficultyFloats.Add(this.m_leap_return_speed);
        base.DynamicDifficultyFloats.Add(this.m_leap_effect_duration);
    }

    protected override void reset_data()
    {
        // Re-enabled here in case the spider is reset mid-leap while its collider was off.
        this.Collider.enabled = true;
        this.m_saved_leap_position = Vector3.zero;
        // Only drops references; it does not destroy live projectiles.
        this.clean_up_projectiles();
        this.remove_projectile_listeners();
        base.reset_data();
    }

    private void turn_off_leap_collider()
    {
        if (this.m_leap_projectile != null)
        {
            this.m_leap_projectile.toggle_collider_enable(false);
        }
    }

    private void add_projectile_listeners()
    {
        ProjectileBase.on_projectile_target_reached_event += new Action<ProjectileBase>(this.on_projectile_target_reached_listener);
        ProjectileBase.on_projectile_apply_damage_event += new Action<DamageEventData>(this.on_projectile_apply_damage_event_listener);
        ProjectileBase.on_projectile_murder_event += new Action<ProjectileBase>(this.on_projectile_murder_listener);
    }

    private void remove_projectile_listeners()
    {
        ProjectileBase.on_projectile_target_reached_event -= new Action<ProjectileBase>(this.on_projectile_target_reached_listener);
        ProjectileBase.on_projectile_apply_damage_event -= new Action<DamageEventData>(this.on_projectile_apply_damage_event_listener);
        ProjectileBase.on_projectile_murder_event -= new Action<ProjectileBase>(this.on_projectile_murder_listener);
    }

    private void leap_at_player()
    {
        // The target is saved so the return leap starts from the same spot, even if the paddle
        // moves afterwards.
        this.m_saved_leap_position = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;
        this.m_leap_projectile = this.launch_boss_projectile(base.VisualTransform.position, this.m_saved_leap_position, ProjectileType.SpiderLeap, this.m_mesh_animated, this.m_leap_speed.Value, this.m_leap_effect_duration.Value);
        // The body collider is turned off while the mesh travels with the projectile, so hits land
        // on the projectile instead.
        this.Collider.enabled = false;
        if (this.m_leap_projectile != null)
        {
            this.m_leap_projectile.toggle_collider_enable(false);
        }
    }

    private void leap_return()
    {
        if (this.m_leap_projectile != null)
        {
            MonoBehaviourSingleton<ProjectileManager>.Instance.destroy(this.m_leap_projectile);
            this.m_leap_projectile = null;
        }
        // The return flies from the saved landing point to the body's current VisualTransform
        // position with no status effect.
        this.m_leap_projectile_return = this.launch_boss_projectile(this.m_saved_leap_position, base.VisualTransform.position, ProjectileType.SpiderReturn, this.m_mesh_animated, this.m_leap_return_speed.Value, 0f);
    }

    private void leap_return_land()
    {
        // worldPositionStays is false, so the mesh keeps its local position, rotation and scale
        // under VisualTransform.
        this.m_mesh_animated.Transform.SetParent(base.VisualTransform, false);
        if (this.m_leap_projectile_return != null)
        {
            MonoBehaviourSingleton<ProjectileManager>.Instance.destroy(this.m_leap_projectile_return);
            this.m_leap_projectile_return = null;
        }
    }

    /// <summary>
    /// Returns null if the mesh is missing, no target object is available, or the spawned
    /// projectile is not a ProjectileMeshAnimated. Direction is cast to Vector2, so the z
    /// difference is dropped.
    /// </summary>
    private ProjectileMeshAnimated launch_boss_projectile(Vector3 launch_position, Vector3 target_position, ProjectileType projectile_type, MeshAnimated mesh, float speed, float effect_duration = 0f)
    {
        if (mesh == null)
        {
            return null;
        }
        Transform projectileTargetObject = MonoBehaviourSingleton<ProjectileManager>.Instance.get_projectile_target_object(target_position);
        if (projectileTargetObject == null)
        {
            return null;
        }
        ProjectileSpawnPayload projectileSpawnPayload = new ProjectileSpawnPayload()
        {
            Origin = launch_position,
            Rotation = Quaternion.identity,
            Direction = (Vector2)(projectileTargetObject.position - launch_position),
            Target = projectileTargetObject,
            Speed = speed,
            StatusEffectDuration = effect_duration
        };
        ProjectileMeshAnimated projectileMeshAnimated = MonoBehaviourSingleton<ProjectileManager>.Instance.spawn(projectile_type, projectileSpawnPayload) as ProjectileMeshAnimated;
        if (projectileMeshAnimated == null)
        {
            return null;
        }
        projectileMeshAnimated.attach_mesh(mesh);
        return projectileMeshAnimated;
    }

    private void clean_up_projectiles()
    {
        this.m_leap_projectile = null;
        this.m_leap_projectile_return = null;
    }

    /// <summary>
    /// Arrival of the leap projectile sets AIStateType.D, and arrival of the return projectile sets
    /// AIStateType.G, which re-enables the body collider.
    /// </summary>
    private void on_projectile_target_reached_listener(ProjectileBase projectile)
    {
        if (this.m_leap_projectile == projectile)
        {
            this.m_ai_state_machine.set_ai_state(AIStateType.D, false);
            return;
        }
        if (projectile == this.m_leap_projectile_return)
        {
            this.m_ai_state_machine.set_ai_state(AIStateType.G, false);
        }
    }

    private void on_projectile_apply_damage_event_listener(DamageEventData damage_event_data)
    {
        // Damage dealt to the leap projectile is passed to the boss, so the player can hurt the
        // spider mid-leap.
        if (damage_event_data.Victim == this.m_leap_projectile)
        {
            this.apply_damage(damage_event_data);
        }
    }

    private void on_projectile_murder_listener(ProjectileBase projectile)
    {
        // References are cleared when the projectile is murdered elsewhere, so later comparisons
        // and destroy calls do not act on a dead projectile.
        if (this.m_leap_projectile == projectile)
        {
            this.m_leap_projectile = null;
        }
        if (projectile == this.m_leap_projectile_return)
        {
            this.m_leap_projectile_return = null;
        }
    }
}
