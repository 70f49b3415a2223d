/// <summary>
/// Murder effect kinds in runs of ten: explosions and minions below 10, stone, spawners, switches
/// and locks, bosses from 40, projectiles from 80, and loot at 100.
/// </summary>
public enum VisualEffectMurderType
{
	Invalid = -1,
	
	Default = 0,
	
	Explosion_00 = 1,
	Explosion_01 = 2,
	
	SlimeMinion_00  = 3,
	SlimeMinion_01  = 4,
	SpiderMinion_00 = 5,
	FishingMinion_00 = 6,
	
	Stone_00 = 10,
	Stone_01 = 11,
	
	Spawner_00 = 20,
	Spawner_01 = 21,
	
	Switch_00 = 30,
	Lock_00   = 31,
	Lock_01   = 32,
	
	/// <summary>
	/// The AB and AC variants follow the base switch and locks in pairs: the switch takes 33 and
	/// 34, then each lock pair takes 35 to 38.
	/// </summary>
	Switch_00_AB = 33,
	Switch_00_AC = 34,
	
	Lock_00_AB = 35,
	Lock_00_AC = 36,
	
	Lock_01_AB = 37,
	Lock_01_AC = 38,
	
	/// <summary>
	/// Each boss takes an even value and its exit the next odd one, from 40 to 51; for example,
	/// SpiderBoss is 44 and SpiderBossExit is 45.
	/// </summary>
	MinotaurBoss		= 40,
	MinotaurBossExit	= 41,
	
	SlimeBoss			= 42,
	SlimeBossExit		= 43,
	
	SpiderBoss			= 44,
	SpiderBossExit		= 45,
	
	YetiBoss			= 46,
	YetBossExit			= 47,
	
	KrakenBoss			= 48,
	KrakenBossExit		= 49,
	
	VolcanoBoss			= 50,
	VolcanoBossExit		= 51,
	
	Projectile_00 = 80,
	Projectile_01 = 81,
	Projectile_02 = 82,
	Projectile_03 = 83,
	Projectile_04 = 84,
	Projectile_05 = 85,
	Projectile_06 = 86,
	Projectile_07 = 87,
	
	Loot_00 = 100
}
