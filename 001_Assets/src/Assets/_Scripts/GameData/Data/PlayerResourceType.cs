/// <summary>
/// Player resource kinds: core resources at 1–4, UnlockLevel at 10, and power-ups at 101–109 after
/// PowerUpInvalid at 100. Every trailing name aliases that value 100.
/// </summary>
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
	PowerUpSlowField,

	_POWER_UP_START = PowerUpInvalid,
	PowerUpStart = PowerUpInvalid,
	PowerUpFirst = PowerUpInvalid,
	__PowerUpElemental__ = PowerUpInvalid,
	__PowerUpPassive__ = PowerUpInvalid,
	CurrencyLifetime = PowerUpInvalid,
	Lives_Max = PowerUpInvalid
}
