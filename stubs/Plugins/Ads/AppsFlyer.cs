// Stand-in for the AppsFlyer install-attribution SDK: Main starts it with the advertiser id. There is no
// attribution server here; the id it was started with is kept.
public static class AppsFlyer
{
	private static string s_customer_user_id = string.Empty;

	public static void initialize(string advertiser_id)
	{
		s_customer_user_id = advertiser_id ?? string.Empty;
	}
}
