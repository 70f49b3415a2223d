/// <summary>
/// Impact effect kinds, explicitly numbered: Default is 0, a few unsorted kinds take 1 to 5, and
/// the remaining families each occupy their own run of ten from 10 up to 139. Invalid at -1 stays
/// outside every run.
/// </summary>
public enum VisualEffectImpactType
{
	Invalid = -1,
	
	Default = 0,
	
	// unsorted by more specific category below this line...
	Leaves_00	= 1,
	Leaves_01	= 2,
	Melon_00	= 3,
	Melon_01	= 4,
	WorldEdge	= 5,
	
	/// <summary>
	/// Rock takes 10 to 13 and wood takes 20 and 21, leaving the rest of each run of ten free.
	/// </summary>
	Rock_00		= 10,
	Rock_01		= 11,
	Rock_02		= 12,
	Rock_03		= 13,
	
	Wood_00		= 20,
	Wood_01		= 21,
	
	Slime		= 30,
	
	Meteor		= 40,
	
	Anisotropic	= 50,
	Treasure	= 51,
	
	Boss_00		= 60,
	Boss_01		= 61,
	Boss_02		= 62,
	Boss_03		= 63,
	Boss_04		= 64,
	Boss_05		= 65,
	
	Minion_00	= 70,
	Minion_01	= 71,
	Minion_02	= 72,
	Minion_03	= 73,
	Minion_04	= 74,
	
	Rescue_00	= 80,
	
	/// <summary>
	/// Each biome family fills a whole run of ten, with suffixes AA to AJ giving offsets 0 to 9.
	/// For example, Tundra_AD is 110 + 3 = 113 and Lava_AJ is 139.
	/// </summary>
	Mushroom_AA = 90,
	Mushroom_AB = 91,
	Mushroom_AC = 92,
	Mushroom_AD = 93,
	Mushroom_AE = 94,
	Mushroom_AF = 95,
	Mushroom_AG = 96,
	Mushroom_AH = 97,
	Mushroom_AI = 98,
	Mushroom_AJ = 99,
	
	Desert_AA   = 100,
	Desert_AB   = 101,
	Desert_AC   = 102,
	Desert_AD   = 103,
	Desert_AE   = 104,
	Desert_AF   = 105,
	Desert_AG   = 106,
	Desert_AH   = 107,
	Desert_AI   = 108,
	Desert_AJ   = 109,
	
	Tundra_AA   = 110,
	Tundra_AB   = 111,
	Tundra_AC   = 112,
	Tundra_AD   = 113,
	Tundra_AE   = 114,
	Tundra_AF   = 115,
	Tundra_AG   = 116,
	Tundra_AH   = 117,
	Tundra_AI   = 118,
	Tundra_AJ   = 119,
	
	Fishing_AA  = 120,
	Fishing_AB  = 121,
	Fishing_AC  = 122,
	Fishing_AD  = 123,
	Fishing_AE  = 124,
	Fishing_AF  = 125,
	Fishing_AG  = 126,
	Fishing_AH  = 127,
	Fishing_AI  = 128,
	Fishing_AJ  = 129,
	
	Lava_AA   = 130,
	Lava_AB   = 131,
	Lava_AC   = 132,
	Lava_AD   = 133,
	Lava_AE   = 134,
	Lava_AF   = 135,
	Lava_AG   = 136,
	Lava_AH   = 137,
	Lava_AI   = 138,
	Lava_AJ   = 139,
}
