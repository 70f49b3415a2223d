/// <summary>
/// Three ball states; every other name aliases Idle or PendingLaunch.
/// </summary>
public enum BallState
{
	Idle,
	PendingLaunch,
	InPlay,

	None = Idle,
	Dead = Idle,
	Lost = Idle,
	Void = Idle,
	Attached = PendingLaunch
}
