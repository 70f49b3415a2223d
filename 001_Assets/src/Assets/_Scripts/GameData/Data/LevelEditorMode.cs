/// <summary>
/// Level editor modes, with Admin as the default zero value.
/// </summary>
public enum LevelEditorMode
{
	Admin = 0,
	Art,
	Design,
	Enemy
}
