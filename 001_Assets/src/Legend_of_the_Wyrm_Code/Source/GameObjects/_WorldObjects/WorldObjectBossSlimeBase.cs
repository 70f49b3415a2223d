/*
 * Runs a slime boss that spawns minions when it takes a non-lethal hit and, on a cooldown, pulls
 * nearby minions into itself. apply_damage starts spawn_minions_coroutine, which picks a
 * configured search point on the side opposite the hit direction, gathers free cells around it and
 * passes a randomly chosen cell to m_minion_spawner for each minion. FixedUpdate ticks the absorb
 * cooldown and the spawner's traveling list. on_spawned runs init_data before setting
 * m_has_spawned, and reset_data undoes what init_data set up, including the static projectile
 * event subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldObjectBossSlimeBase : WorldObjectEnemy, IWorldObjectSpawner
{
    public enum AIStateTypeMapping
    {
        Invalid = -1,
        Idle = 0,
        UsePreviousState = 1,
        Moving = 2,
        LaunchProjectile = 3,
        Hit = 5,
        Taunt = 6,
        RecoverLaunchProjectile = 7,
        Intro = 100,
        AbsorbProc = 103,
        Split = 104
    }

    /// <summary>
    /// Replaced by the save data in apply_sub_class_data; its first Enemy-type entry becomes the
    /// minion template.
    /// </summary>
    [SerializeField]
    protected List<WorldObjectSaveDataSpawnable> m_spawnable_data;

    /// <summary>
    /// Grid coordinates looked up with LevelCells.get_cell; one of them is picked per damage event
    /// as the centre of the free-cell search.
    /// </summary>
    [SerializeField]
    private List<IntVector2> m_points_spawn_search;

    /// <summary>
    /// Upper bound on minions collected per absorb; with 0, none are collected and the boss state
    /// is left unchanged.
    /// </summary>
    [SerializeField]
    private int m_max_minions_to_absorb;

    [SerializeField]
    private int m_radius_spawn_search = 1;

    [SerializeField]
    private int m_minion_spawn_num = 1;

    /// <summary>
    /// Seconds waited between minions of one damage event; an attempt that finds no usable cell
    /// moves on without waiting.
    /// </summary>
    [SerializeField]
    private float m_minion_spawn_delay = 1f;

    [SerializeField]
    private DynamicDifficultyFloat m_absorb_radius;

    [SerializeField]
    private DynamicDifficultyFloat m_absorb_chance;

    [SerializeField]
    private DynamicDifficultyFloat m_absorb_cooldown;

    [SerializeField]
    private VisualEffectMiscellaneousType m_visual_effect_heal = VisualEffectMiscellaneousType.Invalid;

    [SerializeField]
    private WorldObjectTravelerSpawner m_minion_spawner;

    /// <summary>
    /// Set only after init_data has run, so absorb updates stay off until the boss has finished
    /// spawning.
    /// </summary>
    protected bool m_has_spawned;

    protected bool m_can_split;

    protected bool m_can_absorb;

    /// <summary>
    /// Shared template whose SpawnColumn and SpawnRow are overwritten before every spawn, so each
    /// spawn reads the cell chosen just before it.
    /// </summary>
    protected WorldObjectSaveDataSpawnable m_minion_spawnable_data;

    private Vector3 m_latest_contact_point;

    /// <summary>
    /// Scratch list, cleared and refilled for every minion attempt; the initial capacity of 10 is
    /// only a starting size.
    /// </summary>
    private List<Cell> m_available_cells = new List<Cell>(10);

    private float m_absorb_cooldown_current;

    public List<WorldObjectSaveDataSpawnable> SpawnableData
    {
        get
        {
            return this.m_spawnable_data;
        }
    }

    public float AbsorbRadius
    {
        get
        {
            return this.m_absorb_radius.Value;
        }
    }

    /// <summary>
    /// Takes the first entry with WorldObjectType.Enemy, or null if there is none. A null template
    /// makes add_available_cell reject every cell and the coroutine skip every spawn. When the list
    /// itself is null, the previous template is kept.
    /// </summary>
    public void setup_minion_spawnable_data()
    {
        if (this.m_spawnable_data == null)
        {
            return;
        }
        this.m_minion_spawnable_data = this.m_spawnable_data.Find((WorldObjectSaveDataSpawnable x) => x.WorldObjectType == WorldObjectType.Enemy);
    }

    public override void apply_damage(DamageEventData damage_event_data)
    {
        base.apply_damage(damage_event_data);
        if (base.IsTraveling)
        {
            return;
        }
        // A negative amount is treated as healing: only the heal effect plays, and no minions
        // spawn.
        if (damage_event_data.Amount < 0)
        {
            MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(this.m_visual_effect_heal, base.Center, 0f);
            return;
        }
        if (base.CurrentHP <= 0)
        {
            return;
        }
        // Every qualifying hit starts its own coroutine, so several spawn sequences can run at the
        // same time.
        if (this.should_spawn_minions())
        {
            base.StartCoroutine(this.spawn_minions_coroutine(damage_event_data));
        }
    }

    protected override void fetch_dynamic_dificulty_floats()
    {
        base.fetch_dynamic_dificulty_floats();
        base.DynamicDifficultyFloats.Add(this.m_absorb_radius);
        base.DynamicDifficultyFloats.Add(this.m_absorb_chance);
        base.DynamicDifficultyFloats.Add(this.m_absorb_cooldown);
    }

    protected override bool apply_sub_class_data(WorldObjectSaveData data)
    {
        base.apply_sub_class_data(data);
        this.m_spawnable_data = data.SpawnableData;
        this.setup_minion_spawnable_data();
        return true;
    }

    protected override void on_spawned()
    {
        base.on_spawned();
        this.init_data();
        this.m_has_spawned = true;
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        base.on_murder(damage_event_data);
        this.m_minion_spawner.murder_all_traveling_minions(this);
    }

    protected virtual void init_data()
    {
        this.m_minion_spawner.init();
        // The cooldown starts full, so the first absorb roll comes one full cooldown after
        // spawning.
        this.m_absorb_cooldown_current = this.m_absorb_cooldown.Value;
        if (this.m_ai_state_machine != null)
        {
            if (this.m_ai_state_machine.has_state(AIStateType.D))
            {
                this.m_can_absorb = true;
            }
            if (this.m_ai_state_machine.has_state(AIStateType.E))
            {
                this.m_can_split = true;
            }
        }
        // The event is static, so every projectile in the game reaches this listener. reset_data
        // removes it; without that, each reuse would add another handler.
        ProjectileBase.on_projectile_target_reached_event += new Action<ProjectileBase>(this.on_projectile_target_reached_listener);
    }

    protected override void reset_data()
    {
        this.m_has_spawned = false;
        this.m_can_split = false;
        this.m_can_absorb = false;
        this.m_minion_spawnable_data = null;
        this.m_latest_contact_point = Vector3.zero;
        this.m_minion_spawner.reset();
        if (this.m_available_cells != null)
        {
            this.m_available_cells.Clear();
        }
        this.m_absorb_cooldown_current = 0f;
        ProjectileBase.on_projectile_target_reached_event -= new Action<ProjectileBase>(this.on_projectile_target_reached_listener);
        base.reset_data();
    }

    protected virtual bool should_spawn_minions()
    {
        return true;
    }

    /// <summary>
    /// Collects enemies that are not traveling and lie inside the scaled absorb radius, up to
    /// m_max_minions_to_absorb. It switches them to LaunchProjectile and, if any were found, moves
    /// the boss to AIStateType.D.
    /// </summary>
    private void absorb_minions()
    {
        List<WorldObjectBase> worldObjects = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_world_objects(WorldObjectType.Enemy);
        List<WorldObjectEnemy> minionsToAbsorb = new List<WorldObjectEnemy>(10);
        int absorbCount = 0;
        foreach (WorldObjectBase worldObject in worldObjects)
        {
            WorldObjectEnemy worldObjectEnemy = worldObject as WorldObjectEnemy;
            if (worldObjectEnemy == null)
            {
                continue;
            }
            if (worldObjectEnemy.IsTraveling)
            {
                continue;
            }
            // The offset is scaled before the radius check. With a radius of 4, an enemy 3 units
            // away gives 3 × 1.3333 = 4, so the 16 ≥ 16 test excludes it.
            Vector3 offset = (worldObjectEnemy.Center - base.Center) * 1.33333337f;
            if (offset.sqrMagnitude >= this.AbsorbRadius * this.AbsorbRadius)
            {
                continue;
            }
            absorbCount++;
            // With a maximum of 2, the third enemy in range raises the count to 3 and stops the
            // loop before it is added.
            if (absorbCount > this.m_max_minions_to_absorb)
            {
                break;
            }
            minionsToAbsorb.Add(worldObjectEnemy);
        }
        foreach (WorldObjectEnemy minion in minionsToAbsorb)
        {
            minion.set_ai_state(AIStateType.LaunchProjectile);
        }
        if (this.m_ai_state_machine != null && minionsToAbsorb.Count > 0)
        {
            this.m_ai_state_machine.set_ai_state(AIStateType.D, false);
        }
    }

    private void add_available_cell(Cell cell)
    {
        if (cell == null)
        {
            return;
        }
        if (this.m_minion_spawnable_data == null)
        {
            return;
        }
        if (LevelCells.is_space_available(cell, this.m_minion_spawnable_data.Footprint) == CellAvailability.Available)
        {
            this.m_available_cells.Add(cell);
        }
    }

    /// <summary>
    /// Returns false without a result if there are no search points or no root cell. Otherwise it
    /// picks the point whose direction from the root best matches eject_direction, and falls back
    /// to the nearest point if none lies in the forward half.
    /// </summary>
    private bool find_minion_search_spawn_point(Vector3 eject_direction, out IntVector2 found_search_point)
    {
        found_search_point = new IntVector2(0, 0);
        if (this.m_points_spawn_search == null)
        {
            return false;
        }
        if (this.m_points_spawn_search.Count == 0)
        {
            return false;
        }
        if (base.CellCount == 0)
        {
            return false;
        }
        Cell rootCell = base.Cells[0, 0];
        if (!rootCell.IsRoot)
        {
            return false;
        }
        eject_direction.Normalize();
        Vector2 rootPosition = (Vector2)rootCell.Position;
        // Starting at 0 admits perpendicular points (dot 0). Because the test below uses <, a
        // later point with an equal dot replaces an earlier one.
        float bestDot = 0f;
        float closestSqrDistance = float.MaxValue;
        IntVector2 closestPoint = new IntVector2(0, 0);
        bool foundInDirection = false;
        foreach (IntVector2 searchPoint in this.m_points_spawn_search)
        {
            Cell cell = LevelCells.get_cell(searchPoint);
            if (cell == null)
            {
                continue;
            }
            Vector2 cellPosition = (Vector2)cell.Position;
            Vector2 toCell = cellPosition - rootPosition;
            float sqrDistance = toCell.sqrMagnitude;
            toCell.Normalize();
            // Distance is tracked before the direction filter, so the fallback can be a point
            // behind the eject direction.
            if (sqrDistance < closestSqrDistance)
            {
                closestPoint = searchPoint;
                closestSqrDistance = sqrDistance;
            }
            // Example: with eject (1,0), a point at (+2,0) gives dot 1 and a point at (0,+3) gives
            // dot 0, so (+2,0) is chosen.
            float dot = Vector2.Dot((Vector2)eject_direction, toCell);
            if (dot < 0f)
            {
                continue;
            }
            if (dot < bestDot)
            {
                continue;
            }
            bestDot = dot;
            found_search_point = searchPoint;
            foundInDirection = true;
        }
        if (!foundInDirection)
        {
            found_search_point = closestPoint;
        }
        return true;
    }

    protected virtual void FixedUpdate()
    {
        if (Main.IsWorldPaused)
        {
            return;
        }
        // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
        this.update_absorb_minions(Time.deltaTime);
        this.m_minion_spawner.update_traveling_list(Time.deltaTime);
    }

    private void on_projectile_target_reached_listener(ProjectileBase projectile)
    {
        if (projectile == null)
        {
            return;
        }
        if (projectile.Target == null)
        {
            return;
        }
        // Only projectiles aimed at this boss's VisualTransform count as hitting it when they
        // arrive.
        if (projectile.Target != base.VisualTransform)
        {
            return;
        }
        projectile.on_hit_world_object(this);
    }

    private void update_absorb_minions(float delta_time)
    {
        if (!this.m_has_spawned)
        {
            return;
        }
        if (!this.m_can_absorb)
        {
            return;
        }
        // The cooldown is frozen while the ball is not InPlay.
        if (MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
        {
            return;
        }
        this.m_absorb_cooldown_current = this.m_absorb_cooldown_current - delta_time;
        if (this.m_absorb_cooldown_current < 0f)
        {
            // Absorbing needs a successful chance roll and missing HP. For example, with chance
            // 0.3 and cooldown 5, a damaged boss gets a 30% try about every 5 seconds of in-play
            // time.
            if (UnityEngine.Random.value <= this.m_absorb_chance.Value && base.CurrentHP < (int)base.Vitality)
            {
                this.absorb_minions();
            }
            // The cooldown is refilled whether or not the roll succeeded.
            this.m_absorb_cooldown_current = this.m_absorb_cooldown.Value;
        }
    }

    private IEnumerator spawn_minions_coroutine(DamageEventData damage_event_data)
    {
        // Waits out a world pause before reading the damage data.
        while (Main.IsWorldPaused)
        {
            yield return new WaitForFixedUpdate();
        }
        if (!damage_event_data.Direction.HasValue || !damage_event_data.ContactPoint.HasValue)
        {
            yield break;
        }
        IntVector2 spawnPointSearchStart;
        // The search runs against the negated hit direction, so minions come out on the side
        // opposite the hit.
        if (!this.find_minion_search_spawn_point(-damage_event_data.Direction.Value, out spawnPointSearchStart))
        {
            yield break;
        }
        for (int i = 0; i < this.m_minion_spawn_num; i++)
        {
            Cell startSearchCell = LevelCells.get_cell(spawnPointSearchStart);
            if (startSearchCell == null)
            {
                break;
            }
            this.m_available_cells.Clear();
            LevelCells.operate_on_cells(startSearchCell, this.m_radius_spawn_search, new Action<Cell>(this.add_available_cell));
            // An empty result skips this minion without waiting and retries on the next loop pass.
            if (this.m_available_cells.Count == 0)
            {
                continue;
            }
            Cell availableCell = this.m_available_cells[UnityEngine.Random.Range(0, this.m_available_cells.Count)];
            if (availableCell == null)
            {
                continue;
            }
            if (this.m_minion_spawnable_data == null)
            {
                continue;
            }
            this.m_latest_contact_point = damage_event_data.ContactPoint.Value;
            this.m_minion_spawnable_data.SpawnColumn = availableCell.Column;
            this.m_minion_spawnable_data.SpawnRow = availableCell.Row;
            this.m_minion_spawner.spawn_minion(this.m_minion_spawnable_data, this.m_latest_contact_point);
            // The delay uses scaled time.
            yield return new WaitForSeconds(this.m_minion_spawn_delay);
        }
    }
}
