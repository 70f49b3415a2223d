// Stand-in for the Tapjoy offer-wall adapter of the ad SDK: Main only chooses how offer-wall rewards are reported.
// No offer wall is ever shown here (see AdSystem), so the choice is only kept.
public static class TapjoyAdapter
{
	public enum Method
	{
		Automatic,
		Event,
		Combo,
	}

	public static Method RewardMethod { get; set; }
}
