using System;
using UnityEngine;

/// <summary>
/// Switches that gate online play. currentConnectBlock is in whole seconds of local time
/// (DateTime.Now.Ticks / 10000000), as its writers store it in the "connectBlock" pref.
/// </summary>
public static class PlatformQualitySettings
{
	public static bool mayConnect = true;
	public static bool cloudAuthBlockedThisSession = false;
	public static long currentConnectBlock;

	/// <summary>
	/// Runs on first use, which is after the prefs are loaded.
	/// </summary>
	static PlatformQualitySettings()
	{
		long.TryParse(PlayerPrefs.GetString("connectBlock", "0"), out currentConnectBlock);
	}

	public static bool connectBlocked
	{
		get { return currentConnectBlock > DateTime.Now.Ticks / 10000000; }
	}
}
