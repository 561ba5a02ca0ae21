using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts the game as the start program does and runs its commands.</summary>
public static class GameRun
{
	public static string NewPrefsFile()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	/// <summary>A fresh run with its own profile file (or the given one), booted into the main menu.</summary>
	public static string ToMainMenu(string platform = "LinuxPlayer", string prefs = null)
	{
		prefs = prefs ?? NewPrefsFile();
		Boot.Setup(platform, prefs);
		Boot.Start();
		Do("wait 15");
		return prefs;
	}

	public static void Do(params string[] commands)
	{
		foreach (string c in commands) Commands.Execute(c);
	}

	public static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }
}
