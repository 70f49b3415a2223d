public enum PlayerResourceType
{
	Invalid = -1,

	CurrencyPremium = 1,
	LevelBalls,
	LevelScore,
	Lives,
	UnlockLevel = 10,
	
	PowerUpInvalid = 100,
	PowerUpExplosiveBarrel,
	PowerUpFireball,
	PowerUpMultiBall,
	PowerUpLightningBall,
	PowerUpMagnetPaddle,
	PowerUpMeteorStorm,
	PowerUpMagicMissile,
	PowerUpLevelBalls,
	PowerUpSlowField
}
