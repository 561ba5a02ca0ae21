using UnityEngine;

/// <summary>
/// Per-build flags, loaded from Resources as "BuildSettings".
/// </summary>
public class BuildSettings : ScriptableObject
{
	public bool tankBattle = false;
	public bool demoVersion = false;
	public bool winterEdition = false;
	public bool googlePlay = false;
	public int gameVersion;
	//rooms of an older gameVersion are skipped when joining
	public int preferConnectRoomVersion;

	public bool IsGooglePlay()
	{
		return googlePlay;
	}
}
