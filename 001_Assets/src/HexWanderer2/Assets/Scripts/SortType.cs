/// <summary>
/// Sort keys numbered 0 to 3; None is 0, so an unset field means None.
/// </summary>
public enum SortType
{
	None		= 0,
	DisplayName	= 1,
	ObjectName	= 2,
	Weight		= 3,
}
