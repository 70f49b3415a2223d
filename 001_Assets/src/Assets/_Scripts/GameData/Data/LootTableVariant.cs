/// <summary>
/// Keys for loot tables, grouped in explicit blocks by kind, footprint and vitality. Implicit
/// members continue from the previous explicit value, so Brick 1x1 runs 70–72 and Enemy 2x2 runs
/// 100–104. Celebrations start at 400 and bosses at 500 in steps of ten, with BossKraken_B set to
/// 551 rather than following its A entry. The power-up incentive sits at 900 and anchors A to Z run
/// 1000–1025. Inserting a member before implicit ones renumbers them.
/// </summary>
public enum LootTableVariant
{
	Invalid = -1,

	AirJet_1x1_VitalityThree = 12,

	Anisotropic_1x1_VitalityOne = 40,
	Anisotropic_2x2_VitalityOne = 50,

	Brick_1x1_VitalityOne = 70,
	Brick_1x1_VitalityTwo,
	Brick_1x1_VitalityThree,
	Brick_2x2_VitalityTwo = 81,
	Brick_2x2_VitalityThree,

	Enemy_1x1_VitalityOne = 90,
	Enemy_1x1_VitalityTwo,
	Enemy_1x1_VitalityThree,
	Enemy_1x1_VitalityFour,

	Enemy_1x2_VitalityOne = 95,
	Enemy_1x2_VitalityTwo,
	Enemy_1x2_VitalityThree,
	Enemy_1x2_VitalityFour,

	Enemy_2x2_VitalityOne = 100,
	Enemy_2x2_VitalityTwo,
	Enemy_2x2_VitalityThree,
	Enemy_2x2_VitalityFour,
	Enemy_2x2_VitalitySix,

	Explosive_1x1_VitalityOne = 110,

	Rescue_2x2_VitalityThree = 132,
	Rescue_2x2_VitalityFive = 134,

	Spawner_1x1_VitalityOne = 140,
	Spawner_2x2_VitalityOne = 150,

	Switch_1x1_VitalityOne = 170,
	Switch_2x2_VitalityOne = 180,

	TreasureChest_1x1_VitalityOne = 190,
	TreasureChest_1x1_VitalityTwo,
	TreasureChest_1x1_VitalityThree,

	Turret_1x1_VitalityThree = 222,

	//Celebrations
	Celebration_Ball_A = 400,
	Celebration_Ball_B,
	Celebration_Ball_C,
	Celebration_Ball_D,
	Celebration_Ball_E,
	Celebration_Ball_F,

	Celebration_Explosion_A = 410,
	Celebration_Explosion_B,
	Celebration_Explosion_C,
	Celebration_Explosion_D,
	Celebration_Explosion_E,
	Celebration_Explosion_F,

	//Bosses
	BossMinotaur_A			= 500,
	BossMinotaur_B,

	BossSlime_A				= 510,
	BossSlime_B,

	BossSpider_A			= 520,
	BossSpider_B,

	BossYeti_A				= 530,
	BossYeti_B,

	BossKraken_A			= 540,
	BossKraken_B			= 551,

	BossVolcano_A			= 560,
	BossVolcano_B,

	//Power Ups
	IncentPowerUp			= 900,

	//Anchors
	A						= 1000,
	B,
	C,
	D,
	E,
	F,
	G,
	H,	
	I,
	J,
	K,
	L,
	M,
	N,
	O,
	P,
	Q,
	R,
	S,
	T,
	U,
	V,
	W,
	X,
	Y,
	Z		
}
