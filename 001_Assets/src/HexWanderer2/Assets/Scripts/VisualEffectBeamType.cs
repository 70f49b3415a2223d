/// <summary>
/// Beam kinds: Lightning is 0, FireLightning is 1, and Invalid is the -1 sentinel.
/// </summary>
public enum VisualEffectBeamType
{
	Invalid = -1,
	
	Lightning = 0,
	FireLightning = 1,
}
