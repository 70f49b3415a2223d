/// <summary>
/// Score flyoff variant exposing a mutable static LIMIT; otherwise a plain FlyoffPlayerResource.
/// </summary>
public class FlyoffScreenLevelScore01 : FlyoffPlayerResource
{
	public static int LIMIT =  500;
}
