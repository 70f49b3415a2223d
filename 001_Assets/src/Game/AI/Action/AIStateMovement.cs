/*
 * Moves an enemy one cell at a time, either patrolling back and forth along its waypoint list or
 * wandering at random within a Manhattan radius of its spawn cell. begin picks the first step.
 * Each step reserves a rectangle of cells by marking them pending, sets facing and animation, and
 * times the move from distance and speed. update interpolates the position every frame, switches
 * the root cell past halfway, then releases the reservation and either chains the next patrol step
 * or clears the target, which ends the state; stop also releases any reservation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AIStateMovement : AIStateBase
{
	//-------------------------------------------------------------------------
	[SerializeField] int m_wander_radius;
	[SerializeField] AnimationControllerSimple m_animation_controller_left;
	[SerializeField] AnimationControllerSimple m_animation_controller_right;
	[SerializeField] AnimationControllerSimple m_animation_controller_vertical;
	/// <summary>
	/// begin turns Patrol into four-direction wander when the enemy has no waypoints, and that
	/// change persists for later calls to begin.
	/// </summary>
	[SerializeField] MovementType m_move_type = MovementType.Invalid;
	[SerializeField] DynamicDifficultyFloat m_move_speed;

	Cell m_spawn_cell;
	Cell m_starting_cell;
	Cell m_patrol_target;
	Cell m_target_cell;
	Cell m_previous_cell;
	/// <summary>
	/// Scratch buffer sized for the eight directions; only the first valid_cell_count entries
	/// written by the latest find_wander_cell are meaningful.
	/// </summary>
	Cell[] m_valid_cells = new Cell[8];
	/// <summary>
	/// Cells currently marked pending for this step; reset to Invalid once released.
	/// </summary>
	CellBounds m_movement_bounds = CellBounds.Invalid;

	/// <summary>
	/// Seconds per step, cell distance divided by speed; for example, a diagonal step at speed 2
	/// takes about 0.707 s.
	/// </summary>
	float m_move_duration;
	float m_move_time;

	int m_waypoint_cell_index;
	/// <summary>
	/// Holds +1 or -1 and flips at either end of the waypoint list, so patrol visits 0,1,2,1,0 and
	/// so on.
	/// </summary>
	int m_waypoint_index_step = 1;

	//-------------------------------------------------------------------------
	static readonly IntVector2[] DIRECTIONS = new IntVector2[]
	{
		new IntVector2(+0, +1),
		new IntVector2(+1, +0),
		new IntVector2(+0, -1),
		new IntVector2(-1, +0),
		new IntVector2(+1, +1),
		new IntVector2(+1, -1),
		new IntVector2(-1, -1),
		new IntVector2(-1, +1)
	};

	//-------------------------------------------------------------------------
	public MovementType MovementType
	{
		get { return m_move_type; }
    }

	//-------------------------------------------------------------------------
	public float MoveSpeed
	{
		get { return m_move_speed.Value; }
	}

	//-------------------------------------------------------------------------
	public int WanderRadius
	{
		get { return m_wander_radius; }
	}

	//-------------------------------------------------------------------------
	public override void init( WorldObjectEnemy enemy )
	{
		base.init( enemy );

		// The wander radius is measured from this cell, held since init, not from the current
		// cell.
		m_spawn_cell = Enemy.RootCell;
    }

	//-------------------------------------------------------------------------
	public override void begin()
	{
		m_state_current_time = 0.0f;
		m_patrol_target = null;
		m_target_cell = null;

		// With no speed no target is set, so is_finished reports done at once and
		// update_target_cell never divides by zero.
		if ( m_move_speed.Value <= float.Epsilon )
		{
			return;
		}

		if ( m_move_type == MovementType.Patrol && Enemy.Waypoints.Count == 0 )
		{
			m_move_type = MovementType.FourDirectionWander;
		}

		if ( m_move_type == MovementType.Patrol )
		{
			find_patrol_cell();
		}
		else if ( m_move_type == MovementType.EightDirectionWander || m_move_type == MovementType.FourDirectionWander )
		{
			find_wander_cell();
		}
	}

	//-------------------------------------------------------------------------
	public override void stop()
	{
		base.stop();

		m_patrol_target = null;
		m_target_cell = null;

		clear_pending_cells();
	}

	//-------------------------------------------------------------------------
	public override AIStateBase.Status update( float delta_time )
	{
		if ( !IsFixedPosition )
		{
			update_move_to_cell( delta_time );
		}

		return base.update( delta_time );
	}

	//-------------------------------------------------------------------------
	public override List<DynamicDifficultyFloat> fetch_dynamic_difficulty_floats()
	{
		List<DynamicDifficultyFloat> floats = base.fetch_dynamic_difficulty_floats();
		floats.Add( m_move_speed );

		return floats;
	}

	//-------------------------------------------------------------------------
	protected override bool is_finished()
	{
		// The state ends once no step is pending; both finders clear the target when the enemy is
		// already in place or blocked.
		return m_target_cell == null;
	}

	//-------------------------------------------------------------------------
	void find_patrol_cell()
	{
		// A new waypoint is chosen when there is none, which begin ensures by clearing it each
		// time.
		if ( m_patrol_target == null || m_target_cell == m_patrol_target )
		{
			// With 3 waypoints, index 2 and step +1 give 3, out of range, so the step becomes -1
			// and the index goes to 1; the clamp keeps a single waypoint at index 0.
			if ( m_waypoint_cell_index + m_waypoint_index_step < 0 || m_waypoint_cell_index + m_waypoint_index_step >= Enemy.Waypoints.Count )
			{
				m_waypoint_index_step *= -1;
			}

			m_waypoint_cell_index = Mathf.Clamp( m_waypoint_cell_index + m_waypoint_index_step, 0, Enemy.Waypoints.Count - 1 );
			m_patrol_target = LevelCells.get_cell( Enemy.Waypoints[m_waypoint_cell_index] );
		}

		m_starting_cell = Enemy.Cells[0, 0];

		// Already standing on the waypoint, so there is no step to take.
		if ( m_patrol_target == m_starting_cell )
		{
			m_patrol_target = null;
			m_target_cell = null;

			return;
		}

		int start_x = m_starting_cell.Column;
		int start_y = m_starting_cell.Row;
		int delta_x = m_patrol_target.Column - start_x;
		int delta_y = m_patrol_target.Row - start_y;
		int abs_delta_x = Mathf.Abs( delta_x );
		int abs_delta_y = Mathf.Abs( delta_y );

		// Steps one cell along the longer axis, or diagonally on a tie; from (2,2) toward (5,3),
		// dx 3 beats dy 1, so the next cell is (3,2).
		if ( abs_delta_x > abs_delta_y )
		{
			m_target_cell = LevelCells.get_cell( start_x + ( delta_x / abs_delta_x ), start_y );
		}
		else if ( abs_delta_x < abs_delta_y )
		{
			m_target_cell = LevelCells.get_cell( start_x, start_y + ( delta_y / abs_delta_y ) );
		}
		else
		{
			m_target_cell = LevelCells.get_cell( start_x + ( delta_x / abs_delta_x ), start_y + ( delta_y / abs_delta_y ) );
		}

		// A blocked step ends the state instead of routing around the obstacle.
		if ( !can_enter_cell( m_target_cell ) )
		{
			m_target_cell = null;

			return;
		}

		update_target_cell();
	}

	//-------------------------------------------------------------------------
	void find_wander_cell()
	{
		m_starting_cell = Enemy.Cells[0, 0];
		m_previous_cell = m_starting_cell;

		int col = Enemy.Column;
		int row = Enemy.Row;
		int valid_cell_count = 0;
		int direction_count = m_move_type == MovementType.FourDirectionWander ? 4 : 8;

		for ( int i = 0; i < direction_count; ++i )
		{
			IntVector2 direction = DIRECTIONS[i];
			Cell cell = LevelCells.get_cell( col + direction.X, row + direction.Y );

			if ( cell == null || cell == m_previous_cell )
			{
				continue;
			}

			// Cells on row 0 are never chosen as wander targets.
			if ( cell.Row == 0 )
			{
				continue;
			}

			// With radius 2, a cell one column and one row from spawn is allowed, but one two
			// columns and one row away is not.
			int manhattan_distance = Mathf.Abs( cell.Column - m_spawn_cell.Column ) + Mathf.Abs( cell.Row - m_spawn_cell.Row );

			if ( manhattan_distance <= m_wander_radius && can_enter_cell( cell ) )
			{
				m_valid_cells[valid_cell_count] = cell;
				valid_cell_count++;
			}
		}

		if ( valid_cell_count > 0 )
		{
			// The integer overload excludes the upper bound, so the index stays within the filled
			// entries.
			int random_cell_index = UnityEngine.Random.Range( 0, valid_cell_count );
			m_target_cell = m_valid_cells[random_cell_index];
		}
		else if ( can_enter_cell( m_previous_cell ) )
		{
			m_target_cell = m_previous_cell;
		}

		if ( m_target_cell == null )
		{
			return;
		}

		m_previous_cell = Enemy.Cells[0, 0];

		// If the pick is the cell already held, the state finishes without moving.
		if ( m_target_cell == m_starting_cell )
		{
			m_target_cell = null;

			return;
		}

		update_target_cell();
	}

	//-------------------------------------------------------------------------
	void update_target_cell()
	{
		// The bounds cover both cells plus the enemy's footprint; a two-column enemy stepping from
		// column 4 to 5 reserves columns 4 to 6.
		m_movement_bounds.MinColumn = Mathf.Min( m_starting_cell.Column, m_target_cell.Column );
		m_movement_bounds.MaxColumn = Mathf.Max( m_starting_cell.Column, m_target_cell.Column ) + ( Enemy.NumColumns - 1 );
		m_movement_bounds.MinRow = Mathf.Min( m_starting_cell.Row, m_target_cell.Row );
		m_movement_bounds.MaxRow = Mathf.Max( m_starting_cell.Row, m_target_cell.Row ) + ( Enemy.NumRows - 1 );

		// clear_pending_cells undoes this marking with the same bounds, so the bounds must not
		// change while a step is underway.
		LevelCells.operate_on_cells( m_movement_bounds, delegate( Cell cell )
		{
			cell.PendingWorldObject = Enemy;
		} );

		IntVector2 cell_direction = m_starting_cell.get_vector_to( m_target_cell );
		Enemy.on_direction_change( cell_direction );

		Vector2 world_direction = new Vector2( m_target_cell.Column - m_starting_cell.Column, m_target_cell.Row - m_starting_cell.Row );

		m_move_duration = world_direction.magnitude / m_move_speed.Value;
		m_move_time = 0.0f;

		// Mostly horizontal steps use the left or right controller, while vertical and even
		// diagonal steps use the vertical one; a missing controller leaves the previous one
		// active.
		if ( Mathf.Abs( world_direction.x ) > Mathf.Abs( world_direction.y ) )
		{
			if ( world_direction.x > 0.0f )
			{
				if ( m_animation_controller_right != null )
				{
					m_animation_controller_active = m_animation_controller_right;
				}
			}
			else
			{
				if ( m_animation_controller_left != null )
				{
					m_animation_controller_active = m_animation_controller_left;
				}
			}
		}
		else
		{
			if ( m_animation_controller_vertical != null )
			{
				m_animation_controller_active = m_animation_controller_vertical;
			}
		}

		play_animations( m_move_duration );
	}

	//-------------------------------------------------------------------------
	void update_move_to_cell( float delta_time )
	{
		if ( m_target_cell == null )
		{
			return;
		}

		// Before the step has started, the move waits until the active animation is playing.
		if ( !IsPlayingActive && m_move_time <= 0.0f )
		{
			return;
		}

		if ( m_move_time < m_move_duration )
		{
			m_move_time += delta_time;

			// The clamp keeps an overshooting final frame exactly at the target.
			float percent = Mathf.Clamp01( m_move_time / m_move_duration );
			Enemy.Position = Vector3.Lerp( m_starting_cell.Position, m_target_cell.Position, percent );

			// The root cell switches at the halfway point, so occupancy moves before arrival.
			if ( percent > 0.5f && Enemy.Cells[0, 0] != m_target_cell )
			{
				Enemy.update_root_cell( m_target_cell );
			}
		}
		else
		{
			Enemy.Position = m_target_cell.Position;
			Enemy.update_root_cell( m_target_cell );

			// Patrol chains straight into the next step until the waypoint is reached; reaching
			// it, or finishing a wander step, ends the state.
			if ( m_move_type == MovementType.Patrol && m_target_cell != m_patrol_target )
			{
				// The reservation is released before the next step is found, because
				// update_target_cell overwrites the bounds.
				clear_pending_cells();
				find_patrol_cell();
			}
			else
			{
				clear_pending_cells();
				m_target_cell = null;
			}
		}
	}

	//-------------------------------------------------------------------------
	void clear_pending_cells()
	{
		LevelCells.operate_on_cells( m_movement_bounds, delegate( Cell cell )
		{
			cell.PendingWorldObject = null;
		} );
		m_movement_bounds = CellBounds.Invalid;
	}

    bool can_enter_cell( Cell cell )
    {
        if (cell == null)
            return false;
        int col_delta = Mathf.Abs( cell.Column - Enemy.Column );
        int row_delta = Mathf.Abs(cell.Row - Enemy.Row );
        // Only the enemy's own cell and its eight neighbours pass this check.
        if ( col_delta > 1 || row_delta > 1 )
            return false;
        // Availability is checked from the smaller column and row of the two cells, with the
        // deltas as extra span; moving from (3,4) to (2,5) checks from (2,4) with deltas 1 and 1.
        int col = Mathf.Min(Enemy.Column, cell.Column);
        int row = Mathf.Min( Enemy.Row, cell.Row );
        return LevelCells.is_space_available( LevelCells.get_cell( col, row ), Enemy, col_delta, row_delta );
    }
}
