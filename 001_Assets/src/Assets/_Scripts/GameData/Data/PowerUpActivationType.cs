/// <summary>
/// Power-up activation timings, with Invalid as -1.
/// </summary>
public enum PowerUpActivationType
{
	Invalid = -1,

	PreLevel = 0,
	PreLaunch,
	Loot
}
