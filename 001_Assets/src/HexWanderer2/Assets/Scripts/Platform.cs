/// <summary>
/// Invalid is 0, so an unset Platform value reads as Invalid.
/// </summary>
public enum Platform
{
	Invalid		= 0,
	Android		= 1,
	iOS			= 2,
}
