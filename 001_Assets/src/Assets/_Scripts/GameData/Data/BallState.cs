public enum BallState
{
	Idle,
	PendingLaunch,
	InPlay
}
