public enum LevelQuitSource
{
	LevelAbandoned,
	LevelComplete,
	LevelFailed,
	LevelRetry
}
