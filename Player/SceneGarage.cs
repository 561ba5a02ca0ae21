// Scenes 2 (Garage) and 7 (TankGarage): the objects Garage, GarageGUI and the shop, free credits and social scripts reach.
using UnityEngine;

public static partial class Scenes
{
	static void BuildGarage() { GarageScene(false); }

	static void BuildTankGarage() { GarageScene(true); }

	/// <summary>
	/// One garage for both scenes (the code tells them apart by build index): the managers, the
	/// spot the shown vehicle stands on (on the ground), Garage with its sounds and the swipe check,
	/// GarageGUI, the tutorial windows, the shop and the free credits panel.
	/// </summary>
	static void GarageScene(bool tank)
	{
		MainCamera();
		Managers();

		Garage garage = Add<Garage>("Garage");
		garage.gameObject.AddComponent<AudioSource>();
		garage.gameObject.AddComponent<CheckSwipes>();
		garage.carSpawnPoint = Obj("carSpawnPoint").transform;
		garage.carSpawnPoint.position = new Vector3(0f, 1f, 0f);
		garage.unlockSound = AudioClip.Create("unlock", 44100, 1, 44100, false);
		garage.lvlMaxSound = AudioClip.Create("lvl-max", 44100, 1, 44100, false);
		garage.notEnough = AudioClip.Create("not-enough", 22050, 1, 44100, false);
		garage.swipeSound = AudioClip.Create("swipe", 11025, 1, 44100, false);
		GameObject ground = Obj("Ground");
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);

		TutorialWindows(Add<TutorialGUI>("TutorialGUI"));
		GarageWidgets(Add<GarageGUI>("GarageGUI"), garage.gameObject, tank);
		Shop();

		FreeCreditsGUI free = Add<FreeCreditsGUI>("FreeCreditsGUI");
		free.mainPanel = Add<UIPanel>("freeCreditsPanel", free);
		Fill(free);
	}

	/// <summary>
	/// GarageGUI's widgets. A label the code hides with its button sits on that button (unlock
	/// price, max cost); each new-cars count sits on its own badge, which the code shows or hides.
	/// The buy and select buttons pulse in the tutorial (TweenScale) and, like the arrows and the back
	/// button, carry the joystick links (UIButtonKeys). The three faders end in Garage's handlers.
	/// </summary>
	static void GarageWidgets(GarageGUI gui, GameObject garage, bool tank)
	{
		gui.fadeOutPlay = Fader("fadeOutPlay", gui, garage, "SelectCar");
		gui.fadeOutBack = Fader("fadeOutBack", gui, garage, "BackToMain");
		gui.playFader = Fader("playFader", gui, garage, "PlayLevel");
		Add<Camera>("garageCamera", gui);

		Under(gui, gui, "unlockButton", "maxCarButton", "selectCar", "leftArrow", "backButton", "socialMediaInfo", "cashIndicator");
		foreach (GameObject button in new[] { gui.unlockButton, gui.selectCar, gui.maxCarButton, gui.backButton })
			button.AddComponent<UIButtonKeys>();
		Off(gui.unlockButton.AddComponent<TweenScale>(), gui.selectCar.AddComponent<TweenScale>());
		gui.tutBuybutton = gui.unlockButton;
		gui.tutSelectbutton = gui.selectCar;
		gui.leftArrowKeys = gui.leftArrow.AddComponent<UIButtonKeys>();
		gui.rightArrowKeys = Obj("rightArrow", gui.transform).AddComponent<UIButtonKeys>();
		// The tutorial leads from buying to selecting, so it hides the way back.
		gui.tutObjects = new[] { gui.backButton };
		Under(gui, gui.unlockButton.transform, "unlockButtonText");
		Under(gui, gui.maxCarButton.transform, "maxCostLabel");
		Under(gui, gui.cashIndicator, "cashText");
		Under(gui, Obj("newCarsBadge", gui.transform).transform, "newCarsLabel");
		Under(gui, Obj("newCarsBadgeLeft", gui.transform).transform, "newCarsLabelLeft");
		Fill(gui);
		// Texts the scene itself carries: the NEW mark beside the name, the social unlock hint.
		gui.newText.gameObject.AddComponent<UILabel>().text = "NEW";
		Add<UILabel>("socialMediaText", gui.socialMediaInfo.transform).text = "Share the game on Facebook or Twitter to unlock this car";
		Off(gui.socialMediaInfo, gui.newText, gui.mobileBadges);
		// The tank stats, the kills and the colour swatches only the tank garage shows.
		if (!tank)
			Off(gui.weightSlider, gui.fireRateSlider, gui.firePowerSlider, gui.weightText, gui.fireRateText, gui.firePowerText,
				gui.tankKDR, gui.tankGlobalStats, gui.color1, gui.color2, gui.camo);
	}
}
