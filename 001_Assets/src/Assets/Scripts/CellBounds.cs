/// <summary>
/// Holds a rectangle of level cells as min and max column and row. IsValid checks only the two
/// corner cells with LevelCells.is_in_bounds, not that each min is at or below its max.
/// </summary>
public struct CellBounds {
	public static readonly CellBounds Invalid = new CellBounds(-1, -1, -1, -1);

	public int MinColumn;
	public int MaxColumn;
	public int MinRow;
	public int MaxRow;

	public bool IsValid{
		get{ return (LevelCells.is_in_bounds(MinColumn, MinRow) && LevelCells.is_in_bounds(MaxColumn, MaxRow)); }
	}

	public CellBounds(int min_column, int max_column, int min_row, int max_row){
		MinColumn = min_column;
		MaxColumn = max_column;
		MinRow = min_row;
		MaxRow = max_row;
	}
}
