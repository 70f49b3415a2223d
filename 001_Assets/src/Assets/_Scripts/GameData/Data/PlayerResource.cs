/// <summary>
/// Sources of a player resource change, numbered from zero. The last three names alias Tutorial or
/// AdOfferWall, so their values can't be told apart.
/// </summary>
public enum PlayerResourceSource
{
	Invalid = -1,

	AdOfferWall = 0,
	AdVideo,
	BallLaunch,
	CloudSaveResolution,
	DailyGift,
	DebugMenu,
	Facebook,
	IAP,
	IAPEntitlement,
	LevelSetup,
	LevelAbandoned,
	LevelComplete,
	LevelFailed,
	LevelRetry,
	LifeRegen,
	Loot,
	OutOfBalls,
	Notifications,
	Objective,
	PowerUpActivation,
	Shop,
	Tutorial,
	UnlockLevel,
	WorldObject,

	TutorialAdPreLevel = Tutorial,
	TutorialRewardPowerUpPreLaunch = Tutorial,
	Reward = AdOfferWall
}
