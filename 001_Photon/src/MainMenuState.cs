/// <summary>
/// Main is 0, so an unset state reads as the main menu.
/// </summary>
public enum MainMenuState
{
	Main,
	LevelSelect
}
