/// <summary>
/// Touch input phases; Idle and Game alias None at zero.
/// </summary>
public enum InputState
{
	None = 0,
	NewTouch,
	Hold,
	Drag,
	SwipeRelease,
	Release,

	Idle = None,
	Game = None
}
