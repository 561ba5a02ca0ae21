/// <summary>
/// None is 0, so the menu starts with no popup open.
/// </summary>
public enum PopUpState
{
	None,
	Options,
	Credits,
	Achievements,
	Leaderboards,
	FriendJoin,
	FreeCredits
}
