/// <summary>
/// An entry of a platform friend list. No platform here has friends to list.
/// </summary>
public class FriendGDT {
}
