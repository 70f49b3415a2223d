/// <summary>
/// Kingdom themes numbered from zero; ComingSoon sits apart at 100.
/// </summary>
public enum KingdomType
{
	Invalid = -1,
	
	Meadow = 0,
	Mushroom,
	Desert,
	Tundra,
	Fishing,
	Lava,

	ComingSoon = 100
}
