/// <summary>
/// Kinds of damage, with Impact as the default zero value.
/// </summary>
public enum DamageType
{
	Impact = 0,
	Projectile,
	Explosive,
	Unlock,
	FriendlyFire,
	LevelCelebration
}
