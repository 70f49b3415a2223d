/// <summary>
/// Names a swipe's direction, and None is zero, so an unset value means no swipe.
/// </summary>
public enum SwipeDirection
{
	None = 0,
	Up	= 1,
	Down = 2,
	Left = 3,
	Right = 4,
}
