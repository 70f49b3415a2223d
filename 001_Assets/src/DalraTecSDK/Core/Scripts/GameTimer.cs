/// <summary>
/// Gives the day length in minutes, taken from Main's constant.
/// </summary>
public static class GameTimer
{
	public const int MINUTES_PER_DAY = Main.MINUTES_IN_DAY;
}
