/*
 * Keeps a 14-by-17 grid of Cell objects, built on first use, and maps column/row pairs, IntVector2
 * positions, world points and the mouse position onto it. All lookups pass through get_cell(int,
 * int), which checks bounds and builds the grid if needed. The rectangle checks test whether a
 * footprint fits inside the grid and whether every covered cell passes a predicate.
 * operate_on_cells clamps a square or a range to the grid and runs a callback on each cell in it.
 */
using System;
using UnityEngine;

public class LevelCells
{
    public const int NUM_COLUMNS = 14;
    public const int NUM_ROWS = 17;
    /// <summary>
    /// Equals NUM_COLUMNS times NUM_ROWS (14 * 17).
    /// </summary>
    public const int TOTAL_CELLS = 238;
    /// <summary>
    /// World position of the grid's middle; get_cell(Vector2) measures from here.
    /// </summary>
    public static readonly Vector2 CENTER = (Vector2)new Vector3(0f, 1.72f);
    /// <summary>
    /// Indexed [column, row] and stays null until the first in-bounds get_cell call.
    /// </summary>
    private static Cell[,] s_cells = null;

    public static bool is_in_bounds(int column, int row)
    {
        if (column < 0 || row < 0 || column >= NUM_COLUMNS || row >= NUM_ROWS)
        {
            return false;
        }
        return true;
    }

    public static Cell get_cell(int column, int row)
    {
        if (!is_in_bounds(column, row))
        {
            return null;
        }
        if (s_cells == null)
        {
            generate_cells();
        }
        return s_cells[column, row];
    }

    public static Cell get_cell(IntVector2 position)
    {
        if (position == null)
        {
            throw new NullReferenceException("position cannot be null");
        }
        return get_cell(position.X, position.Y);
    }

    public static Cell get_cell(Vector2 world_position)
    {
        world_position -= LevelCells.CENTER;
        // The left edge lies 7 cell widths left of CENTER, so adding 7 gives the distance from
        // that edge in cells; subtracting 0.5 and rounding picks the cell containing the point,
        // e.g. 1.2 cells right of CENTER gives 7.7, which rounds to column 8.
        int x = Mathf.RoundToInt((world_position.x / Cell.SIZE) - (0.5f) + (NUM_COLUMNS / 2f));
        // With 17 rows, a point level with CENTER gives 0 - 0.5 + 8.5 = 8, the middle row.
        int y = Mathf.RoundToInt((world_position.y / Cell.SIZE) - (0.5f) + (NUM_ROWS / 2f));
        return get_cell(x, y);
    }

    public static Cell get_cell_under_mouse()
    {
        Vector3 mouse_position = Event.current.mousePosition;
        // Event coordinates start at the top-left, so y is flipped into screen space before the
        // camera converts it; this needs a current Event and Camera.
        mouse_position.y = Camera.current.pixelHeight - mouse_position.y;
        return get_cell((Vector2)Camera.current.ScreenToWorldPoint(mouse_position));
    }

    /// <summary>
    /// The root is the corner with the lowest column and row, whichever input holds each.
    /// </summary>
    public static Cell get_root_cell(IntVector2 position_a, IntVector2 position_b)
    {
        int column = Mathf.Min(position_a.X, position_b.X);
        int row = Mathf.Min(position_a.Y, position_b.Y);
        return LevelCells.get_cell(column, row);
    }

    public static WorldObjectBase get_world_object(int column, int row)
    {
        Cell cell = LevelCells.get_cell(column, row);
        if (cell == null)
        {
            return null;
        }
        // get_cell returned non-null, so the grid exists and the indices are in bounds.
        return s_cells[column, row].WorldObject;
    }

    public static CellAvailability is_space_available(Cell root_cell, Footprint footprint)
    {
        if (footprint == Footprint.Invalid)
        {
            return CellAvailability.FootPrintInvalid;
        }
        int footprint_columns = WorldObjectVisualDefinition.NUM_COLUMNS[footprint];
        int footprint_rows = WorldObjectVisualDefinition.NUM_ROWS[footprint];
        // Footprints extend toward higher columns and rows from the root cell.
        if (root_cell.Column + footprint_columns > NUM_COLUMNS || root_cell.Row + footprint_rows > NUM_ROWS)
        {
            return CellAvailability.OutOfBounds;
        }
        // The bounds were checked just above, so a false result here means some cell is
        // unavailable.
        if (!LevelCells.check_cells_in_rect(root_cell, footprint_columns, footprint_rows, (Cell cell) => { return cell.is_available(); }))
        {
            return CellAvailability.Occupied;
        }
        return CellAvailability.Available;
    }

    public static bool is_space_available(Cell root_cell, WorldObjectBase obj, int extra_columns = 0, int extra_rows = 0)
    {
        if (obj == null)
        {
            throw new NullReferenceException("obj cannot be null");
        }
        if (obj.Footprint == Footprint.Invalid)
        {
            return false;
        }
        // Extra columns and rows widen the rectangle toward higher indices.
        int num_columns = obj.NumColumns + extra_columns;
        int num_rows = obj.NumRows + extra_rows;
        return check_cells_in_rect(root_cell, num_columns, num_rows, (Cell cell) => { return cell.is_available(obj); });
    }

    public static bool check_cells_in_rect(Cell root_cell, int num_columns, int num_rows, Predicate<Cell> condition)
    {
        if (root_cell == null)
        {
            throw new NullReferenceException("root_cell cannot be null");
        }
        // Only the upper edges are checked, and a count of zero or less makes the loops run no
        // times, so the result is true.
        if (root_cell.Column + num_columns > NUM_COLUMNS || root_cell.Row + num_rows > NUM_ROWS)
        {
            return false;
        }
        for (int column = root_cell.Column; column < root_cell.Column + num_columns; column++)
        {
            for (int row = root_cell.Row; row < root_cell.Row + num_rows; row++)
            {
                // Reads s_cells directly, so the grid must already exist, as it does when
                // root_cell came from get_cell.
                if (!condition(s_cells[column, row]))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static void operate_on_cells(Cell origin, int radius, Action<Cell> callback)
    {
        // Radius 2 around (5, 5) covers columns and rows 3 to 7, a 5-by-5 square, before clamping.
        int column_start = origin.Column - radius;
        int column_end = origin.Column + radius;
        int row_start = origin.Row - radius;
        int row_end = origin.Row + radius;
        operate_on_cells(column_start, column_end, row_start, row_end, callback);
    }

    public static void operate_on_cells(int column_start, int column_end, int row_start, int row_end, Action<Cell> callback)
    {
        // After clamping, a range that lies entirely outside the grid has start greater than end,
        // so no cell is visited.
        column_start = Mathf.Max(0, column_start);
        column_end = Mathf.Min(NUM_COLUMNS - 1, column_end);
        row_start = Mathf.Max(0, row_start);
        row_end = Mathf.Min(NUM_ROWS - 1, row_end);
        for (int column = column_start; column <= column_end; column++)
        {
            for (int row = row_start; row <= row_end; row++)
            {
                Cell cell = LevelCells.get_cell(column, row);
                if (cell != null)
                {
                    callback(cell);
                }
            }
        }
    }

    public static void operate_on_cells(CellBounds bounds, Action<Cell> callback)
    {
        // Invalid bounds run no callbacks.
        if (bounds.IsValid)
        {
            operate_on_cells(bounds.MinColumn, bounds.MaxColumn, bounds.MinRow, bounds.MaxRow, callback);
        }
    }

    /// <summary>
    /// Builds each Cell with its own column and row.
    /// </summary>
    private static void generate_cells()
    {
        s_cells = new Cell[NUM_COLUMNS, NUM_ROWS];
        for (int i = 0; i < NUM_COLUMNS; i++)
        {
            for (int j = 0; j < NUM_ROWS; j++)
            {
                s_cells[i, j] = new Cell(i, j);
            }
        }
    }
}
