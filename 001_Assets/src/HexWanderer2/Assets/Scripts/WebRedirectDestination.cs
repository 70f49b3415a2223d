/// <summary>
/// Destinations count on from Invalid = -1, so the two targets are 0 and 1.
/// </summary>
public enum WebRedirectDestination
{
	Invalid = -1,
	Tapjoy,
	VideoProvider
}
