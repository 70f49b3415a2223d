/// <summary>
/// Members after Invalid = -1 count on from it, so Stun is 0 and Damage is 3.
/// </summary>
public enum StatusEffectType
{
	Invalid = -1,
	Stun,
	Knockback,
	Slow,
	Damage
}
