/*
 * Splits a slime boss in two once its HP drops to a threshold. apply_damage moves it into AI state
 * E. When that state finishes, on_ai_state_finished kills the slime with damage equal to its
 * remaining HP. on_murder then spawns one doppelganger to the left and one to the right and links
 * them as siblings. Each doppelganger receives the HP the slime had just before splitting. Spawn
 * positions come from a walk along the row that can clear blocking objects when no free spot
 * exists.
 */
using System;
using UnityEngine;

public class WorldObjectBossSlime : WorldObjectBossSlimeBase
{
    /// <summary>
    /// Upper bound on cells visited in one direction by find_doppelganger_spot.
    /// </summary>
    private const int MAX_FIND_SPOT_ITERATIONS = 238;

    [SerializeField]
    private int m_hp_split_up_threshold;

    private WorldObjectSaveDataSpawnable m_doppelganger_spawnable_data;

    /// <summary>
    /// HP captured when state E finishes, before the killing blow, and handed to each doppelganger.
    /// </summary>
    private int m_hp_before_spliting;

    public override WorldObjectType WorldObjectType
    {
        get
        {
            return WorldObjectType.BossSlime;
        }
    }

    public override void apply_damage(DamageEventData damage_event_data)
    {
        base.apply_damage(damage_event_data);
        if (base.CurrentHP <= 0)
        {
            return;
        }
        // Already splitting, so further hits must not restart state E.
        if (this.m_ai_state_machine.CurrentAIStateType == AIStateType.E)
        {
            return;
        }
        if (base.CurrentHP > this.m_hp_split_up_threshold || !this.m_can_split)
        {
            return;
        }
        if (this.m_ai_state_machine != null)
        {
            this.m_ai_state_machine.set_ai_state(AIStateType.E, false);
        }
    }

    private void attemp_to_make_space(Cell cell)
    {
        this.attempt_to_murder_world_object(cell.WorldObject);
        this.attempt_to_murder_world_object(cell.PendingWorldObject);
    }

    /// <summary>
    /// Kills the object by dealing damage equal to its current HP. Doppelgangers and invulnerable
    /// objects are left untouched.
    /// </summary>
    private void attempt_to_murder_world_object(WorldObjectBase world_object)
    {
        if (world_object == null)
        {
            return;
        }
        if (world_object.WorldObjectType == WorldObjectType.BossSlimeDoppelganger)
        {
            return;
        }
        if (world_object.Vitality == Vitality.Invulnerable)
        {
            return;
        }
        DamageEventData damageEvent = new DamageEventData()
        {
            Culprit = this,
            Amount = world_object.CurrentHP
        };
        world_object.apply_damage(damageEvent);
    }

    /// <summary>
    /// Steps from search_start by direction, remembering the latest cell where the footprint fits.
    /// It returns that cell at the first Occupied cell met after one was found, at the grid edge,
    /// or after the iteration limit. Unavailable cells that are not Occupied are stepped over.
    /// </summary>
    private Cell find_doppelganger_spot(IntVector2 search_start, Footprint footprint, IntVector2 direction, bool should_make_space)
    {
        IntVector2 searchPoint = new IntVector2(search_start.X, search_start.Y);
        Cell foundCell = null;
        int iterations = 0;
        while (iterations < MAX_FIND_SPOT_ITERATIONS)
        {
            iterations++;
            Cell cell = LevelCells.get_cell(searchPoint);
            if (cell == null)
            {
                break;
            }
            CellAvailability cellAvailability = LevelCells.is_space_available(cell, footprint);
            // Keeps walking past a free cell, so the result is the farthest free cell in a run,
            // not the nearest.
            if (cellAvailability == CellAvailability.Available)
            {
                foundCell = cell;
            }
            else if (cellAvailability != CellAvailability.Occupied || foundCell == null)
            {
                // Clearing happens at the first blocked cell before any free cell is known, or at
                // any non-Occupied blocked cell. The cell is returned at once if clearing freed
                // it.
                if (should_make_space)
                {
                    // Bounds cover the footprint's width and height from this cell, so every
                    // object overlapping the spot is a candidate.
                    CellBounds cellBounds = new CellBounds()
                    {
                        MinColumn = cell.Column,
                        MinRow = cell.Row,
                        MaxColumn = cell.Column + WorldObjectVisualDefinition.NUM_COLUMNS[footprint],
                        MaxRow = cell.Row + WorldObjectVisualDefinition.NUM_ROWS[footprint]
                    };
                    LevelCells.operate_on_cells(cellBounds, new Action<Cell>(this.attemp_to_make_space));
                    cellAvailability = LevelCells.is_space_available(cell, footprint);
                    if (cellAvailability == CellAvailability.Available)
                    {
                        return cell;
                    }
                }
            }
            else
            {
                break;
            }
            searchPoint.X += direction.X;
            searchPoint.Y += direction.Y;
        }
        return foundCell;
    }

    private WorldObjectBossSlimeDoppelganger find_spot_and_spawn_doppelganger(IntVector2 spawn_direction)
    {
        Cell cell = LevelCells.get_cell(base.Position);
        IntVector2 searchStart = new IntVector2(cell.Column, cell.Row);
        // A clearing pass runs only if a non-destructive search finds nothing in that direction.
        Cell spawnCell = this.find_doppelganger_spot(searchStart, this.m_doppelganger_spawnable_data.Footprint, spawn_direction, false) ?? this.find_doppelganger_spot(searchStart, this.m_doppelganger_spawnable_data.Footprint, spawn_direction, true);
        if (spawnCell == null)
        {
            return null;
        }
        // The shared spawn data is overwritten on each call, so the second doppelganger's position
        // replaces the first's.
        this.m_doppelganger_spawnable_data.SpawnColumn = spawnCell.Column;
        this.m_doppelganger_spawnable_data.SpawnRow = spawnCell.Row;
        WorldObjectBossSlimeDoppelganger worldObject = MonoBehaviourSingleton<WorldObjectManager>.Instance.spawn_world_object(this.m_doppelganger_spawnable_data) as WorldObjectBossSlimeDoppelganger;
        if (worldObject != null)
        {
            worldObject.setup(base.VisualTransform.position, this.m_minion_spawnable_data, this.m_hp_before_spliting);
            return worldObject;
        }
        return null;
    }

    public override void on_ai_state_finished(AIStateBase ai_state)
    {
        base.on_ai_state_finished(ai_state);
        if (ai_state.AIStateType == AIStateType.E)
        {
            this.m_hp_before_spliting = base.CurrentHP;
            // Tagged FriendlyFire; the slime deals it to itself so that the death path runs
            // on_murder and the split.
            DamageEventData damageEvent = new DamageEventData()
            {
                Culprit = this,
                Amount = base.CurrentHP,
                DamageType = DamageType.FriendlyFire
            };
            this.apply_damage(damageEvent);
        }
    }

    protected override void reset_data()
    {
        // Undoes the collider disable from on_murder so a reused slime can be hit again.
        this.Collider.enabled = true;
        this.m_doppelganger_spawnable_data = null;
        this.m_hp_before_spliting = 0;
        base.reset_data();
    }

    protected override bool apply_sub_class_data(WorldObjectSaveData data)
    {
        base.apply_sub_class_data(data);
        if (this.m_spawnable_data == null)
        {
            return true;
        }
        // Keeps the doppelganger entry among the spawnable data, or null if there is none.
        this.m_doppelganger_spawnable_data = this.m_spawnable_data.Find((WorldObjectSaveDataSpawnable x) => x.WorldObjectType == WorldObjectType.BossSlimeDoppelganger);
        return true;
    }

    protected override void on_murder(DamageEventData damage_event_data)
    {
        base.on_murder(damage_event_data);
        if (!this.m_can_split)
        {
            return;
        }
        // The corpse no longer takes hits, and its AI is stopped while the doppelgangers spawn.
        this.Collider.enabled = false;
        if (this.m_ai_state_machine != null)
        {
            this.m_ai_state_machine.stop();
        }
        Cell cell = LevelCells.get_cell(base.Position);
        int columnsToLeft = cell.Column;
        // Free columns to the right of the footprint. For example, in a 20-column grid a 4-wide
        // slime at column 3 has 3 to the left and 20-4-3=13 to the right.
        int columnsToRight = LevelCells.NUM_COLUMNS - base.NumColumns - cell.Column;
        WorldObjectBossSlimeDoppelganger rightDoppelganger = null;
        WorldObjectBossSlimeDoppelganger leftDoppelganger = null;
        // The side with fewer free columns spawns first; on a tie the left side goes first.
        if (columnsToLeft <= columnsToRight)
        {
            leftDoppelganger = this.find_spot_and_spawn_doppelganger(new IntVector2(-1, 0));
            rightDoppelganger = this.find_spot_and_spawn_doppelganger(new IntVector2(1, 0));
        }
        else
        {
            rightDoppelganger = this.find_spot_and_spawn_doppelganger(new IntVector2(1, 0));
            leftDoppelganger = this.find_spot_and_spawn_doppelganger(new IntVector2(-1, 0));
        }
        // Siblings are linked only when both spawns succeed.
        if (leftDoppelganger != null && rightDoppelganger != null)
        {
            leftDoppelganger.Sibling = rightDoppelganger;
            rightDoppelganger.Sibling = leftDoppelganger;
        }
    }

    protected override bool should_spawn_minions()
    {
        if (!this.m_can_split)
        {
            return true;
        }
        // Once at or below the split threshold, a slime that can split stops spawning minions.
        return base.CurrentHP > this.m_hp_split_up_threshold;
    }

    private void Update()
    {
        // While pre-level power-ups are pending and the slime is in state E, the state machine is
        // advanced manually by this frame's delta time.
        if (MonoBehaviourSingleton<PowerUpManager>.Instance.HasPendingPreLevelPowerUps && this.m_ai_state_machine.CurrentAIStateType == AIStateType.E)
        {
            this.m_ai_state_machine.force_update(Time.deltaTime);
        }
    }
}
