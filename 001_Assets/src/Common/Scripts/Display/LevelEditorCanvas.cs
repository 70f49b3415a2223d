/*
 * Holds the level editor's current brush settings (kingdom, object type, footprint, vitality,
 * mode) and draws scene gizmos for the play grid, the cell under the mouse and the selected
 * enemy's patrol path. The active cell and brush resource are looked up on first read and cached
 * until clear_actives resets both, and reading ActiveCell also refreshes IsPlacementValid.
 * OnDrawGizmosSelected draws the full grid, then dynamic-object cells in Design mode, then either
 * the enemy start box and path in Enemy mode or the footprint outline at the mouse cell otherwise.
 * On Awake the object deactivates itself, after a 0.2 second delay when running in the editor with
 * a LevelBase child.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

public class LevelEditorCanvas : MonoBehaviourSingleton<LevelEditorCanvas>
{
    /// <summary>
    /// World units per grid cell; every gizmo below treats cell positions as cell centres spaced
    /// this far apart.
    /// </summary>
    const float CELL_SIZE = 0.75f;

    [SerializeField]
    Transform m_temp_object_container = null;

    [SerializeField]
    Transform m_temp_manager_container = null;

	[SerializeField]
	KingdomType m_kingdom_type = KingdomType.Invalid;

    [SerializeField]
    WorldObjectType m_world_object_type = WorldObjectType.Invalid;

    [SerializeField]
    Footprint m_footprint = Footprint.Invalid;

    [SerializeField]
    Vitality m_vitality = Vitality.One;

    [SerializeField]
    bool m_maintain_focus = false;

    [SerializeField]
    LevelEditorMode m_editor_mode = LevelEditorMode.Design;

    ResourceID m_active_brush = null;

    Cell m_active_cell = null;

    WorldObjectEnemy m_selected_enemy = null;

    IntVector2 m_selected_enemy_coords = null;

    /// <summary>
    /// Only recomputed when ActiveCell fetches a new cell, so it describes the cached cell until
    /// clear_actives runs.
    /// </summary>
    public bool IsPlacementValid { get; private set; }

    public Cell ActiveCell
    {
        get
        {
            // A null result from the mouse lookup is not cached, so the lookup and validity check
            // repeat on every read while the mouse is off the grid.
            if (m_active_cell == null)
            {
                m_active_cell = LevelCells.get_cell_under_mouse();
                this.IsPlacementValid = is_placement_valid(m_active_cell);
            }
            
            return m_active_cell;
        }
    }

    public KingdomType KingdomType { get { return m_kingdom_type; } set { m_kingdom_type = value; } }

    public WorldObjectType WorldObjectType
    {
        get { return m_world_object_type; }
        set
        {
            m_world_object_type = value;

            // Values at or past COUNT, or Invalid, fall back to Brick; the cached brush is not
            // cleared here, so Brush keeps its old resource until clear_actives.
            if (m_world_object_type >= WorldObjectType.COUNT || m_world_object_type == WorldObjectType.Invalid)
            {
                m_world_object_type = WorldObjectType.Brick;
            }
        }
    }
    
    public Footprint Footprint
    {
        get { return m_footprint; }
        set
        {
            m_footprint = value;

            // Invalid falls back to _1x1; as with WorldObjectType, the cached brush is left
            // untouched.
            if (m_footprint == Footprint.Invalid)
            {
                m_footprint = Footprint._1x1;
            }
        }
    }

    public Vitality Vitality { get { return m_vitality; } set { m_vitality = value; } }

    public ResourceID Brush
    {
        get
        {
            // A null fetch stays uncached, so a missing resource is asked for again on each read.
            if (m_active_brush == null)
            {
                m_active_brush = MonoBehaviourSingleton<WorldObjectManager>.Instance.fetch_resource_id(m_world_object_type, m_footprint);
            }

            return m_active_brush;
        }
    }

    public Transform WorldObjectContainer { get { return m_temp_object_container; } }

    public Transform ManagerContainer { get { return m_temp_manager_container; } }

    public bool MaintainFocus { get { return m_maintain_focus; } set { m_maintain_focus = value; } }

    public LevelEditorMode LevelEditorMode { get { return m_editor_mode; } set { m_editor_mode = value; } }

    public WorldObjectEnemy SelectedEnemy
    {
        get { return m_selected_enemy; }
        set
        {
            m_selected_enemy = value;

            // The recorded column and row serve as the start of the patrol path while the enemy
            // has no waypoints yet.
            if (m_selected_enemy == null)
                m_selected_enemy_coords = null;
            else
            {
                Cell enemy_cell = LevelCells.get_cell((Vector2)m_selected_enemy.transform.position);
                m_selected_enemy_coords = new IntVector2(enemy_cell.Column, enemy_cell.Row);
            }
        }
    }

    public void clear_actives()
    {
        m_active_brush = null;
        m_active_cell = null;
    }

    /// <summary>
    /// Steps the footprint one at a time in the chosen direction until it reaches one that has a
    /// resource for the current object type. Stepping stops once the value is no longer strictly
    /// between _1x1 and _3x3, and the original footprint is restored if nothing matched. Example:
    /// at _1x1 stepping down, the value below _1x1 is tried once, then the loop ends and _1x1 is
    /// restored.
    /// </summary>
    public void change_footprint(bool down)
    {
        Footprint initial_footprint = m_footprint;

        Dictionary<Footprint, ResourceID> footprint_mapping = MonoBehaviourSingleton<WorldObjectManager>.Instance.fetch_resource_ids(m_world_object_type);

        do
        {
            m_footprint += down ? -1 : 1;

            if (footprint_mapping.ContainsKey(m_footprint))
                return;
        }
        while (m_footprint > Footprint._1x1 && m_footprint < Footprint._3x3);

        m_footprint = initial_footprint;
    }

    /// <summary>
    /// Clamps vitality to the range Invulnerable through Four.
    /// </summary>
    public void change_vitality(bool down)
    {
        if (down)
        {
            if (m_vitality > Vitality.Invulnerable)
                m_vitality--;
        }
        else
        {
            if (m_vitality < Vitality.Four)
                m_vitality++;
        }
    }

    public bool is_placement_valid(Cell cell)
    {
        if (cell == null)
            return false;

        if (!has_visual_definition())
            return false;

        // In Enemy mode the cell is judged as the end of a new patrol segment rather than as a
        // place for the brush footprint.
        if (this.LevelEditorMode == LevelEditorMode.Enemy)
        {
            if (this.SelectedEnemy == null)
                return false;

            // Check to see if this cell is in or out of alignemnt with the previous cell
            int waypoint_num = this.SelectedEnemy.Waypoints.Count;
            // With no waypoints the segment starts at the enemy's own cell.
            IntVector2 last_waypoint = (waypoint_num > 0) ? this.SelectedEnemy.Waypoints[waypoint_num - 1] : m_selected_enemy_coords;
            IntVector2 current_point = new IntVector2(cell.Column, cell.Row);

            // If neither the row nor the column match, this placement is invalid
            if (current_point.X != last_waypoint.X && current_point.Y != last_waypoint.Y)
                return false;

            // Find the root cell so the is space availlable function knows where to start from
            Cell root_cell = LevelCells.get_root_cell(last_waypoint, current_point);
            // Distances in cells along each axis; the shared axis gives zero. Example: from (2,5)
            // to (2,9) gives width 0 and height 4.
            int seg_width = Mathf.Abs(current_point.X - last_waypoint.X);
            int seg_height = Mathf.Abs(current_point.Y - last_waypoint.Y);

            return LevelCells.is_space_available(root_cell, this.SelectedEnemy, seg_width, seg_height);
        }

        // Outside Enemy mode the footprint must fit and the clicked cell must hold no object.
        return LevelCells.is_space_available(cell, m_footprint) == CellAvailability.Available && cell.WorldObject == null;
    }

    public bool has_visual_definition()
    {
        return MonoBehaviourSingleton<KingdomManager>.Instance.has_visual_definition(m_kingdom_type, m_world_object_type, m_footprint, m_vitality);
    }

	/// <summary>
	/// Changes only vitality: tries each Vitality in enum order and keeps the first with a visual
	/// definition, falling back to Invulnerable if none has one.
	/// </summary>
	public void find_first_available_resource()
	{
		if (has_visual_definition())
			return;

		foreach (Vitality vitality in Enum.GetValues(typeof(Vitality)))
		{
			m_vitality = vitality;

			if (has_visual_definition())
				return;
		}

		m_vitality = Vitality.Invulnerable;
	}

    void OnDrawGizmosSelected()
    {
        Color color = (this.LevelEditorMode == LevelEditorMode.Art) ? Color.cyan : Color.white;

        // Draw the full play area no matter what
        draw_grid(color, LevelCells.get_cell(0, 0).Position, LevelCells.NUM_COLUMNS, LevelCells.NUM_ROWS);

        // With no resource for the current footprint, each redraw steps the footprint down once,
        // looking for one that exists.
        if (this.Brush == null)
        {
            change_footprint(true);
        }

        // Draws a gizmo around any cell that has a dynamic world object
        if (this.LevelEditorMode == LevelEditorMode.Design)
        {
            // Boxes in magenta every cell in these fixed bounds whose object carries dynamic table
            // data.
            LevelCells.operate_on_cells(0, 13, 0, 16, draw_dynamic_cell);
        }

        // Nothing beyond the grid is drawn without a brush or a cell under the mouse.
        if (this.Brush == null || this.ActiveCell == null)
            return;

        else if (this.LevelEditorMode == LevelEditorMode.Enemy)
        {
            if (this.SelectedEnemy != null)
            {
                // Draw the starting cell
                Gizmos.color = Color.green;
                // Enemy position is its bottom-left cell centre, so shifting by half of (size - 1)
                // cells reaches the middle of its box. Example: a 2x1 enemy shifts 0.375 right.
                Vector3 center = this.SelectedEnemy.Position +
                                        new Vector3(this.SelectedEnemy.NumColumns - 1, this.SelectedEnemy.NumRows - 1) * CELL_SIZE * 0.5f;
                Gizmos.DrawWireCube(center, new Vector3(this.SelectedEnemy.NumColumns * CELL_SIZE,
                                                        this.SelectedEnemy.NumRows * CELL_SIZE));

                draw_patrol_path();
            }
        }
        else
        {
            // Art mode shows a blue outline only; other modes fill green or red by placement
            // validity.
            color = (this.LevelEditorMode == LevelEditorMode.Art) ? Color.blue :
                                                                    this.IsPlacementValid ? Color.green :
                                                                                            Color.red;

            bool fill = (this.LevelEditorMode != LevelEditorMode.Art);

            draw_grid(color, this.ActiveCell.Position,
                      WorldObjectVisualDefinition.NUM_COLUMNS[m_footprint],
                      WorldObjectVisualDefinition.NUM_ROWS[m_footprint],
                      fill);
        }
    }

    void draw_patrol_path()
    {
        // Only enemies with patrol movement get a path drawn.
        if (this.SelectedEnemy == null || !this.SelectedEnemy.has_movement(MovementType.Patrol))
            return;

        IntVector2 last_coords = m_selected_enemy_coords;
        foreach (IntVector2 waypoint in this.SelectedEnemy.Waypoints)
        {
            // An out-of-bounds waypoint ends drawing there, so the preview to the mouse cell is
            // skipped too.
            if (!LevelCells.is_in_bounds(waypoint.X, waypoint.Y))
                return;

            draw_path_segment(Color.green, last_coords, waypoint);

            last_coords = waypoint;
        }

        IntVector2 active_point = new IntVector2(this.ActiveCell.Column, this.ActiveCell.Row);
        // An aligned mouse cell previews the next segment; an unaligned one shows a red box of the
        // enemy's size instead.
        if (active_point.X == last_coords.X || active_point.Y == last_coords.Y)
        {
            Color color = this.IsPlacementValid ? Color.green : Color.red;

            draw_path_segment(color, last_coords, active_point);
        }
        else
        {
            draw_grid(Color.red, this.ActiveCell.Position, this.SelectedEnemy.NumColumns, this.SelectedEnemy.NumRows, true);
        }
    }

    void draw_path_segment(Color color, IntVector2 start, IntVector2 end)
    {
        Cell cell = LevelCells.get_root_cell(start, end);

        // Need to add object widths, because this is the way it is taken into account elsewhere, annoyingly
        int num_columns = Mathf.Abs(end.X - start.X) + this.SelectedEnemy.NumColumns;
        int num_rows = Mathf.Abs(end.Y - start.Y) + this.SelectedEnemy.NumRows;

        draw_grid(color, cell.Position, num_columns, num_rows, true);
    }

    void draw_dynamic_cell(Cell cell)
    {
        if (cell.WorldObject == null || cell.WorldObject.DynamicWorldObjectTableEntryData == null)
            return;

        draw_grid(Color.magenta, cell.Position, cell.WorldObject.NumColumns, cell.WorldObject.NumRows, true);
    }

    void draw_grid(Color color, Vector3 origin, int columns, int rows, bool fill = false)
    {
        Gizmos.color = color;

        // Origin is the bottom left corner of the object
        Vector3 line_start = new Vector3(origin.x - CELL_SIZE * 0.5f,
                                         origin.y - CELL_SIZE * 0.5f);

        Vector3 line_end = line_start + Vector3.up * (CELL_SIZE * rows);

        // Draw Columns
        for (int i = 0; i <= columns; ++i)
        {
            Gizmos.DrawLine(line_start, line_end);

            line_start.x += CELL_SIZE;
            line_end.x += CELL_SIZE;
        }

        // Draw Rows
        line_start = new Vector3(origin.x - CELL_SIZE * 0.5f,
                                 origin.y - CELL_SIZE * 0.5f);

        line_end = line_start + Vector3.right * (CELL_SIZE * columns);

        for (int i = 0; i <= rows; ++i)
        {
            Gizmos.DrawLine(line_start, line_end);

            line_start.y += CELL_SIZE;
            line_end.y += CELL_SIZE;
        }

        if (fill)
        {
            // Same colour at 0.33 alpha so the outline lines stay visible over the fill.
            Gizmos.color = new Color(color.r, color.g, color.b, 0.33f);

            // This object's position is stored in the middle
            Gizmos.DrawCube(origin + new Vector3(columns - 1, rows - 1) * CELL_SIZE * 0.5f, new Vector3(columns * CELL_SIZE, rows * CELL_SIZE));
        }
    }

    /// <summary>
    /// Being Conditional, calls to this method are only compiled where UNITY_EDITOR is defined.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    void boot_strap_level(LevelBase level)
    {
        this.gameObject.SetActive(false);
    }

    void Awake()
    {
        // With a LevelBase child in the editor, deactivation waits 0.2 seconds via
        // boot_strap_level; in every other case it happens at once.
        if (Application.isEditor)
        {
            LevelBase level = this.GetComponentInChildren<LevelBase>();
            if (level != null)
            {
                GameHelper.wait_to_call(this, () => boot_strap_level(level), 0.2f);
                return;
            }
        }

        this.gameObject.SetActive(false);
    }
}
