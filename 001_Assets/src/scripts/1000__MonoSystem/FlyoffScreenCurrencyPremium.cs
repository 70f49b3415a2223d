/// <summary>
/// Premium currency screen flyoff using FlyoffPlayerResource's resource and bonus registration.
/// </summary>
public class FlyoffScreenCurrencyPremium : FlyoffPlayerResource
{}
