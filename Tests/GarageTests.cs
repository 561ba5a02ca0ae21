/*
 * Drives the car garage and the tank garage through GameRun's command runner. Each test boots a
 * fresh profile to the main menu, writes profile keys through PlayerPrefs, presses named GUI
 * handlers, and then checks the PlayerManager and GarageGUI singletons. ToGarage is the shared
 * entry point and fails at once if scene 2 is not reached. Some tests quit and reboot on the same
 * prefs file to see what was saved. The cash figures assume a fresh profile holds 215,000: buying
 * car 0 for 5,000 leaves 210,000, and buying a 25,000 tank leaves 190,000.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The garage (scene 2) and the tank garage (scene 7), reached from the main menu's garage button.</summary>
public class GarageTests
{
	/// <summary>The main menu with the tutorial done, the given cars owned and car 'car' selected, then the garage.</summary>
	internal static string ToGarage(string platform = "LinuxPlayer", int car = 0, params int[] owned)
	{
		// The run boots first, so these keys go into the profile already loaded. The garage is
		// entered only afterwards, and the tests expect it to start on car 'car' with the given
		// cars owned.
		string prefs = GameRun.ToMainMenu(platform);
		PlayerPrefs.SetInt("finishedTutorial", 1);
		PlayerPrefs.SetInt("selectedCar", car);
		// Each key follows the pattern car{i}unlocked, so owned 0, 1 writes car0unlocked and
		// car1unlocked.
		foreach (int i in owned) PlayerPrefs.SetInt("car" + i + "unlocked", 1);
		GameRun.Do("press OnPress_Garage", "wait 2");
		Assert.Equal(2, GameRun.Scene);
		return prefs;
	}

	static PlayerManager PM { get { return PlayerManager.SP; } }
	static GarageGUI Gui { get { return GarageGUI.SP; } }
	/// <summary>
	/// Single throws unless exactly one VehicleColor exists, so every call also checks that just
	/// one car is on show.
	/// </summary>
	static Material Paint() { return Object.FindObjectsOfType<VehicleColor>().Single().GetComponentInChildren<MeshRenderer>().sharedMaterial; }

	[Fact]
	public void BrowsingWrapsAroundAllThirtyCarsAndShowsEach()
	{
		ToGarage();
		// A fresh profile starts on car 0, not owned, painted black, with a 5,000$ price.
		Assert.Equal("1. Hatchback", Gui.carName.text);
		Assert.Equal("LVL 1", Gui.topSpeedText.text);
		Assert.Equal("Light", Gui.baseStats.text);
		Assert.Equal("[22EE22]5,000$", Gui.unlockButtonText.text);
		Assert.Equal(Color.black, Paint().color);
		// Going back from the first car wraps to the last one, index 29.
		GameRun.Do("press OnPress_PrevCar");
		Assert.Equal("30. News Van", Gui.carName.text);
		// Thirty presses from index 29 make a full loop and end on 29 again.
		for (int i = 0; i < 30; i++) GameRun.Do("press OnPress_NextCar");
		Assert.Equal(29, PM.selectedCar);
		// One more press wraps to 0. A leftward drag from x 600 to 300 then steps forward to index
		// 1.
		GameRun.Do("press OnPress_NextCar", "drag 600 300 300 300");
		Assert.Equal("2. Pickup", Gui.carName.text);
		// Two rightward drags step back twice, from 1 through 0 and then wrapping to 29.
		GameRun.Do("drag 300 300 600 300", "drag 300 300 600 300");
		Assert.Equal(29, PM.selectedCar);
	}

	[Fact]
	public void LockedCarsTellWhatTheyNeedAndCannotBeSelected()
	{
		ToGarage(car: 3);
		// A fresh profile is one player level short of car 3, so the buy button stays hidden.
		Assert.Equal("Needs player level 2 to unlock, 1 levels to go", Gui.tmpStatus.text);
		Assert.False(Gui.unlockButton.activeSelf);
		// Selecting a locked car does nothing, and the scene stays at 2.
		GameRun.Do("press OnPress_SelectCar", "wait 2");
		Assert.Equal(2, GameRun.Scene);
		// Ten presses move from car 3 to car 13, whose lock names a race instead of a player
		// level.
		for (int i = 3; i < 13; i++) GameRun.Do("press OnPress_NextCar");
		Assert.Equal("Beat the shady dealer in a race to unlock this car", Gui.tmpStatus.text);
	}

	[Fact]
	public void BuyingTakesThePriceAndKeepsTheCar()
	{
		string prefs = ToGarage();
		GameRun.Do("press OnPress_Unlock");
		// The 5,000 price is taken from 215,000. Once the car is owned, its paint changes from
		// black to the profile's color1.
		Assert.Equal(210000, PM.GetCash());
		Assert.True(PM.cars[0].unlocked);
		Assert.Equal("210,000", Gui.cashText.text);
		Assert.Equal(PM.allColors[PM.color1], Paint().color);
		GameRun.Do("quit");
		// Rebooting on the same prefs file shows that the purchase and the cash were written to
		// disk.
		GameRun.ToMainMenu(prefs: prefs);
		Assert.True(PM.cars[0].unlocked);
		Assert.Equal(210000, PM.GetCash());
	}

	[Fact]
	public void WithoutTheCashBuyingAndMaxingRefuseAndOpenTheShopWhereThereIsOne()
	{
		// Both platforms run the same steps, and only the shop's visibility is expected to differ.
		foreach (string platform in new[] { "Android", "LinuxPlayer" })
		{
			ToGarage(platform, 1, 0);
			// Subtracting the current cash and adding 4,000 leaves exactly 4,000.
			PM.GiveCash(-PM.GetCash() + 4000, true);
			GameRun.Do("press OnPress_Unlock");
			Assert.False(PM.cars[1].unlocked);
			// With 4,000 the max upgrade on owned car 0 is refused too, so its counters and the
			// cash stay unchanged.
			GameRun.Do("press OnPress_PrevCar", "press OnPress_MaxCar");
			Assert.Equal(0f, PM.cars[0].topSpeedCounter);
			Assert.Equal(4000, PM.GetCash());
			// A refused purchase opens the shop only on Android.
			Assert.Equal(platform == "Android", ShopGUI.SP.isVisible);
		}
	}

	[Fact]
	public void MaxingOutTakesItsCostAndTopsAllFourUpgrades()
	{
		ToGarage(owned: 0);
		// The expected cost is read from the car, not hard-coded. The label shows it with
		// thousands separators after a green colour tag.
		int cost = PM.cars[0].buyMaxLevelCost;
		Assert.True(Gui.maxCarButton.activeSelf);
		Assert.Equal("[00CC00]$" + cost.ToString("N0"), Gui.maxCostLabel.text);
		GameRun.Do("press OnPress_MaxCar");
		Assert.Equal(215000 - cost, PM.GetCash());
		CarInfo info = PM.cars[0];
		// All four counters reach GetXPForMaxLevel, which the labels show as LVL 10. The max cost
		// then drops to 0 and the button hides.
		Assert.All(new[] { info.topSpeedCounter, info.accelCounter, info.boostCounter, info.handlingCounter }, c => Assert.Equal(GameUtils.GetXPForMaxLevel(), c));
		Assert.Equal("LVL 10", Gui.carLevelLabel.text);
		Assert.Equal("LVL 10", Gui.handlingText.text);
		Assert.Equal(0, info.buyMaxLevelCost);
		Assert.False(Gui.maxCarButton.activeSelf);
	}

	[Fact]
	public void LeavingSelectsAndSavesOrRestoresTheEntryCar()
	{
		ToGarage(owned: new[] { 0, 1 });
		// Two presses browse to car 2, which is not owned. Leaving with Back keeps the entry car,
		// 0, selected.
		GameRun.Do("press OnPress_NextCar", "press OnPress_NextCar", "press OnPress_BackToMain", "wait 2");
		Assert.Equal(1, GameRun.Scene);
		Assert.Equal(0, PM.selectedCar);
		// The garage reopens on car 0. Next then Select commits car 1 to both PlayerPrefs and
		// PlayerManager.
		GameRun.Do("press OnPress_Garage", "wait 2", "press OnPress_NextCar", "press OnPress_SelectCar", "wait 2");
		Assert.Equal(1, GameRun.Scene);
		Assert.Equal(1, PlayerPrefs.GetInt("selectedCar"));
		Assert.Equal(1, PM.selectedCar);
		// From a level the garage returns to that level.
		GameRun.Do("press OnPress_Play", "wait 1", "press OnPress_PlayLevel", "wait 5", "press OnPress_OpenGarage", "wait 3");
		Assert.Equal(2, GameRun.Scene);
		// A garage opened from level scene 3 returns to that level on Select, not to the menu.
		GameRun.Do("press OnPress_SelectCar", "wait 3");
		Assert.Equal(3, GameRun.Scene);
	}

	[Fact]
	public void SharingMakesTheNewsVanPurchasableWhereItIsASocialCar()
	{
		ToGarage("Android");
		Assert.Equal("2", Gui.newCarsLabel.text);
		// Three Facebook shares leave the van (index 29) unbuyable. The fourth makes it
		// purchasable, and the new-car count goes from 2 to 3.
		for (int i = 0; i < 3; i++) GameRun.Do("press OnPress_ShareFacebook");
		Assert.False(PM.cars[29].canBePurchased);
		GameRun.Do("press OnPress_ShareFacebook");
		Assert.True(PM.cars[29].canBePurchased);
		GameRun.Do("press OnPress_BackToMain", "wait 2", "press OnPress_Garage", "wait 2");
		Assert.Equal("3", Gui.newCarsLabel.text);

		// Each ToGarage call starts a new profile file, so the share count starts again.
		ToGarage("Android", 29);
		Assert.True(Gui.socialMediaInfo.activeSelf);
		// A Twitter share from the van's page takes effect late: it has not happened at 9 seconds
		// but has by 11.
		GameRun.Do("press OnPress_ShareTwitter", "wait 9");
		Assert.False(PM.cars[29].canBePurchased);
		GameRun.Do("wait 2");
		Assert.True(PM.cars[29].canBePurchased);
		Assert.Equal("[FF0000]85,000$", Gui.unlockButtonText.text);

		// On Steam the van is a level 25 car; shares do not touch it.
		ToGarage(car: 29);
		// The four shares that unlock the van on Android leave it locked here.
		for (int i = 0; i < 4; i++) GameRun.Do("press OnPress_ShareFacebook");
		Assert.False(PM.cars[29].canBePurchased);
		Assert.Equal("Needs player level 25 to unlock, 24 levels to go", Gui.tmpStatus.text);
	}

	[Fact]
	public void ColoursAndCamoCycleOnTheShownCarAndCamoIsKept()
	{
		string prefs = ToGarage(owned: 0);
		// With color1 at 9, one Color1 press is expected to give 0, which means the colours wrap
		// around.
		PM.color1 = 9;
		GameRun.Do("press OnPress_Color1", "press OnPress_Color2", "press OnPress_Camo");
		Assert.Equal(0, PM.color1);
		Assert.Equal(PM.allColors[0], Paint().color);
		Assert.Equal(PM.allColors[PM.color2], Paint().GetColor("_Color2"));
		// One Camo press picks the desert camo, which is saved as camo 1.
		Assert.Equal("camo_desert", Paint().GetTexture("_Camo").name);
		// Select comes before quit, and after the reboot the camo and colour read back as 1 and 0.
		GameRun.Do("press OnPress_SelectCar", "wait 2", "quit");
		GameRun.ToMainMenu(prefs: prefs);
		Assert.Equal(1, PM.camo);
		Assert.Equal(0, PM.color1);
	}

	[Fact]
	public void EveryVehicleThatAppearsWearsTheProfilesPaint()
	{
		// Setup and Start are called separately so that the keys are in the profile before the
		// game starts. ToGarage, by contrast, writes its keys after the menu has loaded.
		Boot.Setup("LinuxPlayer", GameRun.NewPrefsFile());
		foreach (string key in new[] { "firstStartup", "finishedTutorial", "car0unlocked", "car1unlocked", "camo" }) PlayerPrefs.SetInt(key, 1);
		// Colour indices 2 and 5 are expected to show as yellow and blue.
		PlayerPrefs.SetInt("color1", 2);
		PlayerPrefs.SetInt("color2", 5);
		Boot.Start();
		GameRun.Do("wait 15");
		// Each step is a list of commands joined by '|'. After each step the paint is checked on
		// the main menu, on garage car 0, on garage car 1, and then on the player car in level
		// scene 3.
		foreach (string step in new[] { "wait 0", "press OnPress_Garage|wait 2", "press OnPress_NextCar", "press OnPress_SelectCar|wait 2|press OnPress_Play|press OnPress_PlayLevel|wait 3" })
		{
			GameRun.Do(step.Split('|'));
			// The level has no garage VehicleColor car, so the player object's renderer is read
			// there instead.
			Material paint = GameRun.Scene == 3 ? GameManager.SP.GetPlayer().GetComponentInChildren<MeshRenderer>().sharedMaterial : Paint();
			Assert.Equal(Color.yellow, paint.color);
			Assert.Equal(Color.blue, paint.GetColor("_Color2"));
			Assert.Equal("camo_desert", paint.GetTexture("_Camo").name);
		}
		Assert.Equal(3, GameRun.Scene);
	}

	[Fact]
	public void FreeCreditsOpenFromTheGarage()
	{
		ToGarage();
		Assert.False(FreeCreditsGUI.SP.mainPanel.gameObject.activeSelf);
		GameRun.Do("press onOpenFreeCredits");
		Assert.True(FreeCreditsGUI.SP.mainPanel.gameObject.activeSelf);
	}

	[Fact]
	public void TankGarageShowsTankStatsSellsTanksAndPlaysTheBattle()
	{
		GameRun.ToMainMenu();
		PlayerPrefs.SetInt("tank0kills", 7);
		PlayerPrefs.SetInt("tank0deaths", 2);
		// Going to the previous level and then pressing Garage opens the tank garage, scene 7.
		GameRun.Do("press OnPress_Play", "wait 1", "press OnPress_PrevLevel", "wait 1", "press OnPress_Garage", "wait 2");
		Assert.Equal(7, GameRun.Scene);
		Assert.Equal("1. Scout", Gui.carName.text);
		Assert.Equal("7/10", Gui.weightText.text);
		// The tank0 keys written above give 7 kills and 2 deaths, so the K/D is 7 / 2 = 3.5.
		Assert.Equal("Kills: 7 Deaths: 2 K/D: 3.5", Gui.tankKDR.text);
		Assert.True(Gui.selectCar.activeSelf);
		GameRun.Do("press OnPress_NextCar", "wait 1");
		Assert.Equal("2. Light Tank", Gui.carName.text);
		Assert.Equal("[22EE22]25,000$", Gui.unlockButtonText.text);
		// An unowned tank hides the select button until it is bought.
		Assert.False(Gui.selectCar.activeSelf);
		GameRun.Do("press OnPress_Unlock");
		Assert.True(PM.tankUnlocked[1]);
		Assert.Equal(190000, PM.GetCash());
		GameRun.Do("press OnPress_SelectCar", "wait 2");
		// Selecting the bought tank starts the battle scene, build index 8.
		Assert.Equal(8, GameRun.Scene);
	}
}
