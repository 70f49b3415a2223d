/// <summary>
/// Level goals by range: destroy at 0–3, rescue at 10, unlock at 100.
/// </summary>
public enum LevelType
{
	Invalid = -1,
	
	DestroyAll = 0, 
	
	DestroyMinions,
	DestroyTargets,
	DestroyBoss,

	RescueTargets = 10,

	UnlockLevel = 100
}
