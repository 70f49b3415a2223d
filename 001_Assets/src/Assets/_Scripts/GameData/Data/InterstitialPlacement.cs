/// <summary>
/// Placements for interstitials, with Debug as the zero value.
/// </summary>
public enum InterstitialPlacement
{
	Debug = 0,
	GameStart,
	Idle,
	OnQuitGame,
	OnLevelAttempted,
	OnLevelCompleted
}
