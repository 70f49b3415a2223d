/// <summary>
/// Down is 0, so an unset direction reads as Down, not None.
/// </summary>
public enum WorldObjectDirection
{
	None = -1,
	Down = 0,
	Up = 1,
	Left = 2,
	Right= 3
}
