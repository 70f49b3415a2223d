/// <summary>
/// Path curve types, with Bezier as the default zero value.
/// </summary>
public enum PathType
{
	Bezier = 0,
	Linear,
	LinearUniform,
	Arc
}
