/// <summary>
/// FootPrintInvalid is zero, so a default value reads as invalid.
/// </summary>
public enum CellAvailability
{
	FootPrintInvalid = 0,
	OutOfBounds,
	Occupied,
	Available
}
