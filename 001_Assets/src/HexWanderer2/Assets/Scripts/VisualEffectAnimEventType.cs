public enum VisualEffectAnimEventType
{
	Invalid = -1,
	
	// Boss Minotaur:
	MinotaurSnort = 0,
	MinotaurStomp = 1,
	MinotaurEarthStrike = 2,
	MinotaurYell = 3,
	
	// Boss Slime / Slimey Minions:
	SlimeSplit = 5,
	
	// Boss Yeti:
	YetiIceBlockLaunch = 10,
	YetiWalk = 11,
	YetiIntroLand = 12,
	YetiSteamEnraged = 13,
	YetiBreath = 14,
	YetiProjectileThrow = 15,
	
	// Boss Spider:
	DesertSpiderWalk = 20,
	DesertSpiderLeap = 21,
	
	// Boss Kraken:
	KrakenHugeSplash = 30,
	KrakenIdleRipple = 31,
	
	// Fishing Minions:
	FishingMinionSplash = 32,
	FishingMinionRipple = 33,
	
	// Volcano Boss:
	VolcanoEruptAttack = 40,
	VolcanoIntroLand = 41,
	VolcanoBlockLaunch = 42,
	VolcanoRefresh = 43,
}
