/// <summary>
/// Target kinds a projectile can aim at, numbered 0 to 5, with Invalid at -1.
/// </summary>
public enum ProjectileTargetType
{
	Invalid = -1,
	None = 0,
	Player = 1,
	WorldObjectType = 2,
	Random = 3,
	PlayerPositionAtLaunch = 4,
	Cell = 5
}
