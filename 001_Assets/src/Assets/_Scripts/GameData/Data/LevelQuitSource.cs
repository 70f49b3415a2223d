/// <summary>
/// Ways a level ends; User and UserInteraction alias LevelAbandoned.
/// </summary>
public enum LevelQuitSource
{
	LevelAbandoned,
	LevelComplete,
	LevelFailed,
	LevelRetry,

	User = LevelAbandoned,
	UserInteraction = LevelAbandoned
}
