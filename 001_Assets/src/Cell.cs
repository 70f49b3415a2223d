/*
 * Models one grid cell of a level. Each cell has a fixed column and row, a world position computed
 * once in the constructor, and two occupancy slots: a placed object and a pending one. A cell
 * counts as free only when both slots are empty, or, for a given object, when each slot is empty
 * or already holds that object. The constructor subscribes each cell to level quit, so both slots
 * are cleared whenever a level is quit.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Cell {
    //--------------------------------- Constants ---------------------------------
    public const float SIZE = 0.75f;
    /// <summary>
    /// Reciprocal of SIZE (1 / 0.75), for converting world distances to cell counts.
    /// </summary>
    public const float UNITY_TO_CELL = 1.3333334f;
    public const float CELL_TO_UNITY = 0.75f;
    /// <summary>
    /// Scales y into the position's z, so cells higher up get a larger z.
    /// </summary>
    public const float Y_DELTA = 0.1f;

    //--------------------------------- Properties ---------------------------------
    public WorldObjectBase WorldObject { get; set; }
    public WorldObjectBase PendingWorldObject { get; set; }
    public Vector3 Position { get; private set; }
    public int Column { get; private set; }
    public int Row { get; private set; }
    public bool IsRoot { get; set; }
    //--------------------------------- Public Methods ---------------------------------
	public bool is_available() {
		return WorldObject == null && PendingWorldObject == null;
	}

    public bool is_available(WorldObjectBase world_object) {
        // Lets an object re-check cells it already occupies or has reserved without being blocked
        // by itself.
        return (WorldObject == null || WorldObject == world_object) && (PendingWorldObject == null || PendingWorldObject == world_object);
    }

    public IntVector2 get_vector_to(Cell target_cell) {
        // Target minus this cell. For example, going from column 2, row 3 to column 5, row 1 gives
        // (3, -2).
        return new IntVector2(target_cell.Column - Column, target_cell.Row - Row);
    }

    [Conditional("DEBUG")]
    public void debug_highlight(Color color, float duration = 0) {
        // Draws the cell's square outline: the two vertical sides first, then the two horizontal
        // ones.
        Vector3 start = new Vector3(Position.x - SIZE / 2, Position.y - SIZE / 2, 0);
        Vector3 end = start + Vector3.up * SIZE;

        Debug.DrawLine(start, end, color, duration);
        start.x += SIZE;
        end.x += SIZE;
        Debug.DrawLine(start, end, color, duration);

        start = new Vector3(Position.x - SIZE / 2, Position.y - SIZE / 2, 0);
        end = start + Vector3.right * SIZE;

        Debug.DrawLine(start, end, color, duration);
        start.y += SIZE;
        end.y += SIZE;
        Debug.DrawLine(start, end, color, duration);
    }

    //--------------------------------- Constructors ---------------------------------
    public Cell(int column, int row) {
        Column = column;
        Row = row;

        float x = LevelCells.CENTER.x;
        float y = LevelCells.CENTER.y;

        // Moves from CENTER to the grid's lower-left corner; 5.25 equals seven cell widths and
        // 6.375 equals eight and a half.
        x -= 5.25f;
        y -= 6.375f;

        x += column * SIZE;
        y += row * SIZE;

        // The half-cell shift gives the cell's centre. For example, column 0, row 0 lands at
        // CENTER.x - 4.875, CENTER.y - 6.0.
        x += SIZE / 2;
        y += SIZE / 2;

        Position = new Vector3(x, y, y * Y_DELTA);

        LevelManager.on_level_quit_event += on_level_quit_listener;
    }

    //--------------------------------- Event Listeners ---------------------------------
    void on_level_quit_listener(LevelQuitSource source) {
        WorldObject = null;
        PendingWorldObject = null;
    }
}
