using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	public static string NewPrefsFile()
	{
		return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	}

	[Fact]
	public void PreloaderEndsInMainMenuWithTheProfileLoaded()
	{
		string prefs = NewPrefsFile();
		Boot.Setup("LinuxPlayer", prefs);
		Boot.Start();
		Commands.Execute("wait 15");
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal(215000, PlayerManager.SP.GetCash());
		Assert.InRange(PlayerManager.SP.selectedCar, 0, 2);
		Commands.Execute("quit");
		Assert.True(File.Exists(prefs));
	}
}
