/// <summary>
/// Sound identifiers, each explicitly numbered and grouped by hundreds: buttons and widgets below
/// 100, loot from 100, flyoffs 200, power-ups 300, projectiles 400, impacts 500, murders 600,
/// events 700, status effects 800 and music from 1000. Within a band, related sounds take their own
/// run of ten and leave gaps for new members. Because every value is pinned, adding a member never
/// shifts another one. Renumbering, however, changes which sound any stored integer refers to.
/// </summary>
public enum SoundType
{
	/// <summary>
	/// Invalid at -1 lies below every band, so a value of 0 means ButtonAccept00 and is not a
	/// sentinel.
	/// </summary>
	Invalid						= -1,

	ButtonAccept00				= 0,
	ButtonAccept01				= 1,
	ButtonAccept02				= 2,

	ButtonDismiss00				= 10,

	ButtonUnavailable			= 20,

	ButtonPowerUpToggle			= 30,
	
	/// <summary>
	/// The four widget tiers take 50 to 53, and their offsets 0 to 3 match the ScoreTier values
	/// Zero to Three.
	/// </summary>
	WidgetScoreTier00			= 50,
	WidgetScoreTier01			= 51,
	WidgetScoreTier02			= 52,
	WidgetScoreTier03			= 53,

	WidgetMapPip				= 60,

	// ===========================================================================================
	// Loot (currency/XP, power-ups, etc):
	// ===========================================================================================
	LootCurrencyPremium00		= 100,
	/// <summary>
	/// Loot sounds use runs of ten: power-up at 110, score at 120 to 122 and spawn at 150 and 151,
	/// leaving 130 to 149 free.
	/// </summary>
	LootPowerUp00				= 110,

	LootScore00					= 120,
	LootScore01					= 121,
	LootScore02					= 122,

	LootSpawn00					= 150,
	LootSpawn01					= 151,

	// ===========================================================================================
	// Flyoffs:
	// ===========================================================================================
	FlyoffCurrencyPremium00		= 200,

	// ===========================================================================================
	// Power-Ups, attached to balls:
	// ===========================================================================================

	PowerUpFireball				= 300,
	/// <summary>
	/// The loop variant sits one above its base sound. The slow field's enter and exit at 331 and
	/// 332 and the meteor landing at 341 follow the same pattern.
	/// </summary>
	PowerUpFireballLoop			= 301,

	PowerUpLightningBall		= 310,

	PowerUpMagnetPaddle			= 320,

	PowerUpSlowField			= 330,
	PowerUpSlowFieldEnter		= 331,
	PowerUpSlowFieldExit		= 332,

	PowerUpMeteorFly			= 340,
	PowerUpMeteorLand			= 341,

	/// <summary>
	/// Cast spell sits at 390, apart from the runs at 300 to 340 but still inside the power-up
	/// hundred.
	/// </summary>
	PowerUpCastSpell			= 390,

	// ===========================================================================================
	// Enemies and boss spells:
	// ===========================================================================================
	ProjectileEnemy00			= 400,
	ProjectileEnemy01			= 401,

	ProjectileMinotaurCrack		= 420,
	/// <summary>
	/// The two crack sounds fill 420 and 421, and slime and spider spit then take 425 and 426
	/// inside that same run of ten.
	/// </summary>
	ProjectileLavaGolemCrack	= 421,

	ProjectileSlimeSpit			= 425,

	ProjectileSpiderSpit		= 426,

	ProjectileTurret00			= 450,

	ProjectileLavaTurrets		= 451,

	ProjectileMagicMissle00		= 470,
	ProjectileMagicMissle01		= 471,

	ProjectileVolcanoRunes		= 472,

	// ===========================================================================================
	// Collisions:
	// ===========================================================================================
	ImpactDefault				= 500,
	ImpactWorldEdge				= 501,

	ImpactPaddle00				= 510,
	ImpactPaddle01				= 511,

	ImpactMetal00				= 520,
	ImpactMetal01				= 521,
	ImpactMetal02				= 522,
	/// <summary>
	/// The plural sound follows the three numbered metal sounds at 523, and the stone and wood runs
	/// repeat this layout at 530 to 533 and 540 to 543.
	/// </summary>
	ImpactMetals				= 523,

	ImpactStone00				= 530,
	ImpactStone01				= 531,
	ImpactStone02				= 532,
	ImpactStones				= 533,

	ImpactWood00				= 540,
	ImpactWood01				= 541,
	ImpactWood02				= 542,
	ImpactWoods					= 543,

	ImpactLightning00			= 550,

	/// <summary>
	/// Enemy impacts fill eight consecutive values, 560 to 567, the longest run in this band.
	/// </summary>
	ImpactEnemy00				= 560,
	ImpactEnemy01				= 561,
	ImpactEnemy02				= 562,
	ImpactEnemy03				= 563,
	ImpactEnemy04				= 564,
	ImpactEnemy05				= 565,
	ImpactEnemy06				= 566,
	ImpactEnemy07				= 567,

	// ===========================================================================================
	// Murders (gameplay events):
	// ===========================================================================================
	MurderDefault				= 600,
	MurderDoomAll				= 601,

	MurderChest00				= 610,
	MurderSwitch00				= 620,
	MurderExplosive00			= 630,

	MurderSquishy00				= 640,

	MurderShatter00				= 645,

	MurderLeaf00				= 650,
	MurderBranch00				= 655,

	/// <summary>
	/// Enemy murder sounds take 670 to 675, and the boss sound at 680 starts the next run of ten.
	/// </summary>
	MurderEnemy00				= 670,
	MurderEnemy01				= 671,
	MurderEnemy02				= 672,
	MurderEnemy03				= 673,
	MurderEnemy04				= 674,
	MurderEnemy05				= 675,

	MurderBoss00				= 680,

	// ===========================================================================================
	// Events (cosmetic):
	// ===========================================================================================
	EventBallLaunchedDefault	= 700,

	EventBallLost				= 710,
	/// <summary>
	/// Cosmetic events stop at 750, and the gameplay events below begin at 760, so the two groups
	/// share the 700 band.
	/// </summary>
	EventCelebrationBall00		= 720,
	EventCelebrationExplosion00	= 730,

	EventFireworks00			= 740,
	EventFireworks01			= 741,

	EventVillagerCheer00		= 750,

	// ===========================================================================================
	// Events that affect "combat" and gameplay (only 1-off cases should go here):
	// ===========================================================================================
	EventMinotaurIntro			= 760,
	/// <summary>
	/// Each boss takes an intro and taunt pair on consecutive values, with the intro even and the
	/// taunt odd, from 760 to 773. The minion pair at 768 and 769 sits between the yeti and kraken
	/// pairs.
	/// </summary>
	EventMinotaurTaunt			= 761,

	EventSlimeIntro				= 762,
	EventSlimeTaunt				= 763,

	EventSpiderIntro			= 764,
	EventSpiderTaunt			= 765,

	EventYetiIntro				= 766,
	EventYetiTaunt				= 767,

	EventMinionSubmerge			= 768,
	EventMinionEmerge			= 769,

	EventKrakenIntro			= 770,
	EventKrakenTaunt			= 771,

	EventVolcanoIntro			= 772,
	EventVolcanoTaunt			= 773,
	/// <summary>
	/// Only the volcano has extra events, 774 to 776, after its taunt, so this band ends at 776.
	/// </summary>
	EventVolcanoSpawnBoulders	= 774,
	EventVolcanoErupt			= 775,
	EventVolcanoOutro			= 776,

	// ===========================================================================================
	// Status effects applied to entities (e.g. slowed, stunned):
	// ===========================================================================================
	StatusEffectSlowed00		= 800,
	/// <summary>
	/// Slowed is 800 and stunned is 810, each in its own run of ten.
	/// </summary>
	StatusEffectStunned00		= 810,

	// ===========================================================================================
	// Music (plays on top of other sounds):
	// ===========================================================================================
	MusicFanfare00				= 1000,

	/// <summary>
	/// Music values step by ten from 1000 to 1030, leaving 900 to 999 unused.
	/// </summary>
	MusicGameOver00				= 1010,

	MusicGameplay00				= 1020,

	MusicOverworld00			= 1030,
}
