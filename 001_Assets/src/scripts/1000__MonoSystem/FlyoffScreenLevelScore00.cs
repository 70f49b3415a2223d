/// <summary>
/// Score flyoff variant exposing a mutable static LIMIT; otherwise a plain FlyoffPlayerResource.
/// </summary>
public class FlyoffScreenLevelScore00 : FlyoffPlayerResource
{
	public static int LIMIT =  200;
}
