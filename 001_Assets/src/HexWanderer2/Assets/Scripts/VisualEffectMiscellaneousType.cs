/// <summary>
/// Numbering starts at 1, so the default value 0 matches no member.
/// </summary>
public enum VisualEffectMiscellaneousType
{
	Invalid = -1,
	
	WorldObjectSwap = 1,
	IceBlockImpact	= 2,
	SlimeBossHeal   = 3,
	PowerUpExplosiveBarrelProjectile = 4,
	InkCloud = 5,
	
	LootCollected_00 = 10,
	
	LavaBlockImpact = 20
}
