/// <summary>
/// World object kinds grouped by hundreds: the brick at 0, misc objects from 100, the enemy at 200,
/// bosses at 300 to 306 and loot at 400.
/// </summary>
public enum WorldObjectType
{
	Invalid = -1,
	
	// platforms:
	Brick = 0,
	
	// misc:
	AirJet = 100,
	Anisotropic = 101,
	Explosive = 102,
	Spawner = 103,
	Switch = 104,
	TreasureChest = 105,
	Turret = 106,
	Lock = 107,
	Rescue = 108,
	Elemental = 109,
	
	// ENEMIES:
	Enemy = 200,
	
	// BOSSES:
	BossMinotaur = 300,
	BossSlime = 301,
	BossSlimeDoppelganger = 302,
	BossSpider = 303,
	BossYeti = 304,
	BossKraken = 305,
	BossVolcano = 306,
	
	// loot (power-ups, premium currency, etc.):
	Loot = 400,

	/// <summary>
	/// BossMax is one past BossVolcano, giving 307, so BossMin &lt;= v &lt; BossMax spans 300 to
	/// 306, including BossSlimeDoppelganger. COUNT is 401, one past Loot, and bounds the values
	/// rather than counting the members.
	/// </summary>
	BossMin = BossMinotaur,
	BossMax = BossVolcano + 1,
	COUNT = Loot + 1
}
