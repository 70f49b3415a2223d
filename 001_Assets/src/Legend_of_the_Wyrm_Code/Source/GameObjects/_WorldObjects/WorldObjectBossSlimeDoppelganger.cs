/*
 * Spawns a slime boss copy that travels in along a linear path and then plays a spawn animation.
 * Every doppelganger reads and writes one static HP value, so damage to any copy lowers the pool
 * for all of them. A lethal hit on one copy first murders its linked sibling.
 */
using UnityEngine;

public class WorldObjectBossSlimeDoppelganger : WorldObjectBossSlimeBase
{
    [SerializeField]
    private AnimationControllerSimple m_animation_travel;

    [SerializeField]
    private AnimationControllerSimple m_animation_spawn;

    [SerializeField]
    private float m_travel_time = 1f;

    [SerializeField]
    private float m_spawn_time = 1f;

    /// <summary>
    /// Static, so it is shared by all instances and is not reset by reset_data.
    /// </summary>
    private static int s_current_doppleganger_hp;

    private WorldObjectTraveler m_traveling_helper;

    private WorldObjectBossSlimeDoppelganger m_sibling;

    public override WorldObjectType WorldObjectType
    {
        get
        {
            return WorldObjectType.BossSlimeDoppelganger;
        }
    }

    public override int CurrentHP
    {
        get
        {
            return WorldObjectBossSlimeDoppelganger.s_current_doppleganger_hp;
        }
        protected set
        {
            // Values above Vitality are ignored rather than clamped. With Vitality 100, setting
            // 120 leaves the shared HP unchanged.
            if (value > (int)this.Vitality)
            {
                return;
            }
            WorldObjectBossSlimeDoppelganger.s_current_doppleganger_hp = value;
        }
    }

    public WorldObjectBossSlimeDoppelganger Sibling
    {
        get
        {
            return this.m_sibling;
        }
        set
        {
            this.m_sibling = value;
        }
    }

    protected override void on_spawned()
    {
        base.on_spawned();
        if (this.Animation != null && this.m_animation_travel != null)
        {
            this.m_animation_travel.play_animation(this.Animation, this.m_travel_time, 0f);
        }
    }

    public override void apply_damage(DamageEventData damage_event_data)
    {
        // Uses the shared HP: if this hit would bring the pool to zero or below, the sibling is
        // killed with FriendlyFire before base damage runs on this copy.
        if (this.CurrentHP - damage_event_data.Amount <= 0 && this.Sibling != null)
        {
            this.Sibling.murder_doppelganger(this);
        }
        base.apply_damage(damage_event_data);
    }

    /// <summary>
    /// Starts travel before storing data. The copy gets a newly constructed spawnable built from
    /// the given one rather than holding the caller's reference. A starting_hp above Vitality
    /// leaves the shared HP as it was.
    /// </summary>
    public void setup(Vector3 start_point, WorldObjectSaveDataSpawnable minion_spawnable_data, int starting_hp)
    {
        this.travel_to_spawn(start_point);
        this.m_minion_spawnable_data = new WorldObjectSaveDataSpawnable(minion_spawnable_data);
        this.CurrentHP = starting_hp;
    }

    protected override void fetch_dynamic_dificulty_floats()
    {
        base.fetch_dynamic_dificulty_floats();
    }

    protected override void reset_data()
    {
        // Cleared before base.reset_data so a reused copy does not keep a link to an old sibling
        // or helper.
        this.Sibling = null;
        this.m_traveling_helper = null;
        base.reset_data();
    }

    private void murder_doppelganger(WorldObjectBossSlimeDoppelganger culprit)
    {
        DamageEventData damageEvent = new DamageEventData()
        {
            Culprit = culprit,
            Victim = this,
            DamageType = DamageType.FriendlyFire
        };
        this.murder(damageEvent);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (Main.IsWorldPaused)
        {
            return;
        }
        if (!this.m_has_spawned)
        {
            return;
        }
        if (this.m_traveling_helper == null)
        {
            return;
        }
        // When travel completes, the spawn animation plays if both animation references exist. At
        // SpawnComplete, traveling stops and the helper is dropped, which ends these per-frame
        // updates.
        WorldObjectTraveler.TravelStatus travelStatus = this.m_traveling_helper.update_traveling(Time.deltaTime);
        if (travelStatus == WorldObjectTraveler.TravelStatus.TravelComplete && this.Animation != null && this.m_animation_spawn != null)
        {
            this.m_animation_spawn.play_animation(this.Animation, this.m_spawn_time, 0f);
            return;
        }
        if (travelStatus == WorldObjectTraveler.TravelStatus.SpawnComplete)
        {
            this.m_traveling_helper.TravelingWorldObject.stop_traveling();
            this.m_traveling_helper = null;
        }
    }

    private void setup_and_start_traveling_helper(Vector3 start_point)
    {
        // The travel and spawn times match the durations given to the two animations, so each
        // animation runs over the helper's phases.
        WorldObjectTraveler.Options options = new WorldObjectTraveler.Options()
        {
            StartPoint = start_point,
            TravelTime = this.m_travel_time,
            PathType = PathType.Linear,
            SpawnTime = this.m_spawn_time,
            TravelingObject = this
        };
        this.m_traveling_helper = new WorldObjectTraveler(options);
        if (this.m_traveling_helper != null)
        {
            this.m_traveling_helper.start_traveling();
        }
    }

    private void travel_to_spawn(Vector3 start_point)
    {
        this.setup_and_start_traveling_helper(start_point);
        this.start_traveling();
    }
}
