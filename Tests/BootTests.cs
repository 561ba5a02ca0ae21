/*
 * Boots into the main menu (scene 1), checks the loaded profile's cash and selected car, then
 * quits and expects the prefs file written.
 */
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	[Fact]
	public void PreloaderEndsInMainMenuWithTheProfileLoaded()
	{
		string prefs = GameRun.ToMainMenu();
		Assert.Equal(1, GameRun.Scene);
		Assert.Equal(215000, PlayerManager.SP.GetCash());
		Assert.InRange(PlayerManager.SP.selectedCar, 0, 2);
		// The path checked next is the one ToMainMenu returned.
		GameRun.Do("quit");
		Assert.True(File.Exists(prefs));
	}
}
