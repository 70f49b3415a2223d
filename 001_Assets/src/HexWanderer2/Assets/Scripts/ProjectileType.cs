/// <summary>
/// Projectile kinds grouped by source: turret variants take 0 to 4, each boss group has its own run
/// of ten from 100 to 153, and the misc enemy projectile sits at 500. Invalid is -1.
/// </summary>
public enum ProjectileType
{
	Invalid = -1,
	// Turret:
	Turret_00 = 0,
	Turret_01 = 1,
	Turret_02 = 2,
	Turret_03 = 3,
	Turret_04 = 4,
	// Minotaur:
	MinotaurCrack = 100,
	MinotaurCharge = 101,
	MinotaurReturn = 102,
	// Slime:
	SlimeMinion = 110,
	SlimeSpit = 111,
	// Spider:
	SpiderMinion = 120,
	SpiderWeb = 121,
	SpiderLeap = 122,
	SpiderReturn = 123,
	// Yeti:
	YetiIceBlock = 130,
	Snowball = 131,
	// Kraken:
	KrakenInk = 140,
	KrakenInkCloud = 141,
	// Volcano:
	VolcanoBoulder = 150,
	VolcanoCrack = 151,
	VolcanoFallingBlock = 152,
	MagmaOozeRock = 153,
	// Enemy (misc.):
	MagicMissile = 500
}
