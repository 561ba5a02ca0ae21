using UnityEngine;

/// <summary>
/// Steam wrapper, kept across scenes. Without a running Steam client setup is done at once, there
/// is no auth ticket (steamHexUTF stays empty), and achievements and leaderboard uploads are
/// skipped.
/// </summary>
public class M2HSteamworks : SingletonMonobehaviour<M2HSteamworks>
{
	public static M2HSteamworks SP { get { return Instance; } }

	public string steamHexUTF = "";

	bool steamRunning;
	bool setupDone;

	protected override void Awake()
	{
		base.Awake();
		if (Instance != this)
		{
			return;
		}

		steamRunning = Steamworks.SteamAPI.Init();
		if (!steamRunning)
		{
			Debug.Log("Steam client not running: no auth ticket, achievements and leaderboards skipped");
		}
		setupDone = true;
	}

	public bool DoneWithSetup()
	{
		return setupDone;
	}

	public bool JustTriedFriendJoin()
	{
		return false;
	}

	public static void UnlockAchievement(string id)
	{
		if (SP == null || !SP.steamRunning)
		{
			Debug.Log("Steam achievement " + id + " skipped: no Steam client");
		}
	}

	/// <summary>
	/// Leaderboards live on Steam only, so without its client there is nothing to upload to.
	/// </summary>
	public void UploadPersonalXPToLeaderboard()
	{
	}
}
