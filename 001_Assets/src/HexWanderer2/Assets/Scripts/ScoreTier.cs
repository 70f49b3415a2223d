/// <summary>
/// Score tiers Zero to Three hold 0 to 3, and Invalid at -1 lies below every tier.
/// </summary>
public enum ScoreTier
{
	Invalid = -1,
	Zero = 0,
	One = 1,
	Two = 2,
	Three = 3,
}
