/// <summary>
/// Spawn origins 0 to 3; Normal is 0 and so is the default.
/// </summary>
public enum SpawnSource
{
	Normal = 0,
	Tutorial = 1,
	AdVideo = 2,
	Debug = 3,
}
