/// <summary>
/// Two launch direction modes, with Direct as the zero value.
/// </summary>
public enum LaunchDirection
{
	Direct = 0,
	Inverse
}
