/// <summary>
/// Steps in play order: Tutorial.NextTut advances with state++ and TutorialGUI shows the number out
/// of 5, so None must stay 0 and Ingame 5.
/// </summary>
public enum TutorialState
{
	None,
	MainMenu,
	Garage,
	GarageBought,
	LevelSelect,
	Ingame
}
