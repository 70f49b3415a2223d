/// <summary>
/// Score flyoff variant without a LIMIT, relying wholly on FlyoffPlayerResource.
/// </summary>
public class FlyoffScreenLevelScore02 : FlyoffPlayerResource
{}
