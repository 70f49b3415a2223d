/// <summary>
/// Sources count on from Invalid = -1, so FreeCurrencyPremium is 0 and IncentPowerUp is 2.
/// </summary>
public enum WebRedirectSource
{
	Invalid = -1,
	FreeCurrencyPremium,
	DailyGift,
	IncentPowerUp
}
