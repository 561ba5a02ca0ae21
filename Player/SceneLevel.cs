// Scenes 3-6, the car levels: the objects GameManager, EventManager, the in-game GUI and the level's triggers reach.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The middle of a level: EventManager drops pickup crates within 600 of (750, y, 750).</summary>
	static readonly Vector3 Centre = new Vector3(750f, 0f, 750f);

	/// <summary>GameGUI.cashAddedPrefab and EffectsManager.particleEffects: templates that fade and go.</summary>
	static GameObject cashAddedTemplate;
	static GameObject[] effectTemplates;

	/// <summary>A level's builder; level is LevelManager's level number (build index - 3).</summary>
	static Action Level(int level) { return () => BuildLevel(level); }

	static void BuildLevel(int level)
	{
		EventManager em = LevelCore();
		em.stuntObjectsRoot = Obj("StuntObjects");
		Ground(level, em.stuntObjectsRoot.transform);
		em.raceTrackFirstCheckpoints = new[] { RaceTrack(1, 200f), RaceTrack(2, 350f) };
		ArrowIndicator(em);
		LevelScripts(level);
	}

	/// <summary>What every level holds (also the tank battle, scene 8): camera, managers, GameManager with EventManager, the in-game GUI.</summary>
	static EventManager LevelCore()
	{
		MainCamera().gameObject.AddComponent<FollowCamera>();
		Managers();
		Add<EffectsManager>("EffectsManager").particleEffects = effectTemplates;

		GameObject manager = Obj("GameManager");
		manager.AddComponent<PhotonView>().viewID = 1;
		GameManager gm = manager.AddComponent<GameManager>();
		manager.AddComponent<PhotonView>().viewID = 2;
		EventManager em = manager.AddComponent<EventManager>();
		Fill(gm);
		// GameManager.RespawnVehicle enables it once the player's car is there.
		em.enabled = false;

		InGameGUI(manager);
		return em;
	}

	/// <summary>EventManager's arrow, hidden until an event points somewhere; then Unity's empty values for the rest.</summary>
	static void ArrowIndicator(EventManager em)
	{
		em.arrowIndicator = Obj("ArrowIndicator");
		em.arrowIndicator.AddComponent<ParentObjectTo>();
		Obj("arrow", em.arrowIndicator.transform).AddComponent<MeshRenderer>();
		Off(em.arrowIndicator);
		Fill(em);
	}

	/// <summary>
	/// What the car drives on and runs into: the ground, eight spawn points facing +z, two ramps (the stunt objects), the
	/// gaps (as many as LevelManager counts for the level, in the air where ramps throw the car) and a
	/// simple gap on the ground, the shady dealer's start and finish, and two death zones: a water strip ahead of the spawn points
	/// and the void under the level.
	/// </summary>
	static void Ground(int level, Transform stuntObjects)
	{
		Box("Ground", Centre + Vector3.down * 0.5f, new Vector3(2000f, 1f, 2000f), false);
		for (int i = 0; i < 8; i++)
		{
			Obj("SpawnPoint" + i).AddComponent<SpawnPoint>().transform.position = new Vector3(700f + 14f * i, 1f, 680f);
		}

		int gaps = GameObject.Find("LevelManager").GetComponent<LevelManager>().totalGapsPerLevel[level];
		// Two ramps across the spawn lanes throw a car through the first two gaps: ahead (`key W 6`) and behind (`key S 3.5`).
		Ramp(800f, 0f, stuntObjects);
		Ramp(620f, 180f, stuntObjects);
		for (int i = 0; i < gaps; i++)
		{
			GapTrigger gap = Box("Gap" + i, i < 2 ? new Vector3(749f, 8f, i == 0 ? 828f : 592f) : new Vector3(600f + 40f * i, 7f, 500f),
				i < 2 ? new Vector3(130f, 10f, 4f) : new Vector3(12f, 8f, 4f), true).AddComponent<GapTrigger>();
			gap.gapName = LevelNames[level] + " gap " + (i + 1);
			gap.gapPoints = 500 + 250 * i;
			Obj("Plane", gap.transform).AddComponent<MeshRenderer>();
		}
		// Where the jump behind lands and rolls out: a gap that pays on the ground too.
		SimpleGapTrigger simple = Box("SimpleGap", new Vector3(749f, 2f, 535f), new Vector3(130f, 4f, 4f), true).AddComponent<SimpleGapTrigger>();
		simple.gapName = LevelNames[level] + " touchdown";
		simple.gapPoints = 250;

		GameObject shady = Obj("ShadyDealer");
		// The dealer waits right of the spawn lanes, clear of the ramps; his race runs 400 east, on the ground, past the race rings' checkpoints.
		shady.transform.position = new Vector3(870f, 1f, 780f);
		ShadyDealerStart start = Box("ShadyDealerStart", shady.transform.position, new Vector3(10f, 6f, 10f), true).AddComponent<ShadyDealerStart>();
		start.transform.parent = shady.transform;
		ShadyDealerEnd end = Box("ShadyDealerEnd", shady.transform.position + new Vector3(400f, 0f, 0f), new Vector3(6f, 8f, 20f), true).AddComponent<ShadyDealerEnd>();
		end.transform.parent = shady.transform;
		Obj("Plane", start.transform).AddComponent<MeshRenderer>();
		Obj("Plane", end.transform).AddComponent<MeshRenderer>();
		start.nextCheckpoint = new[] { end };
		Transform path = Obj("path", shady.transform).transform;
		for (int i = 1; i < 8; i++)
		{
			GameObject marker = Obj("marker" + i, path);
			marker.transform.position = shady.transform.position + Vector3.right * (50f * i);
			marker.AddComponent<MeshRenderer>();
		}

		Box("Water", new Vector3(750f, 0f, 1000f), new Vector3(300f, 4f, 30f), true).AddComponent<DeathZone>();
		Box("OutOfLevel", Centre + Vector3.down * 40f, new Vector3(6000f, 10f, 6000f), true).AddComponent<DeathZone>();
	}

	/// <summary>A 22 long ramp rising 12 degrees toward the heading, its low edge across z; 5 thick, so its high end is a wall.</summary>
	static void Ramp(float z, float heading, Transform stuntObjects)
	{
		GameObject ramp = Box("Ramp", Vector3.zero, new Vector3(130f, 5f, 22f), false);
		ramp.transform.parent = stuntObjects;
		ramp.transform.rotation = Quaternion.Euler(-12f, heading, 0f);
		ramp.transform.position = new Vector3(749f, 0f, z) + ramp.transform.rotation * new Vector3(0f, -2.5f, 11f);
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Obj(name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>
	/// A closed ring of eight race checkpoints around the centre, 5 above the ground (a racer
	/// respawns 4 below the first), each facing along the ring; the first is "First CheckPoint N".
	/// </summary>
	static GameObject RaceTrack(int track, float radius)
	{
		RaceCheckpoint[] cps = new RaceCheckpoint[8];
		for (int i = 0; i < cps.Length; i++)
		{
			float a = i * Mathf.PI * 2f / cps.Length;
			Vector3 p = Centre + new Vector3(Mathf.Sin(a) * radius, 5f, Mathf.Cos(a) * radius);
			cps[i] = Box(i == 0 ? "First CheckPoint " + track : "CheckPoint " + track + "-" + (i + 1), p, new Vector3(30f, 10f, 3f), true).AddComponent<RaceCheckpoint>();
			cps[i].transform.rotation = Quaternion.LookRotation(new Vector3(Mathf.Cos(a), 0f, -Mathf.Sin(a)));
			cps[i].ren = Obj("Plane", cps[i].transform).AddComponent<MeshRenderer>();
		}
		for (int i = 0; i < cps.Length; i++) cps[i].nextCheckpoint = cps[(i + 1) % cps.Length];
		cps[0].firstCheckpoint = true;
		return cps[0].gameObject;
	}

	/// <summary>
	/// GameGUI with its panels: the fade plane over everything at the start, the in-game HUD (cash,
	/// levels, nitro, multiplier, stunt texts, the garage and next-level buttons), the menu with
	/// the connection text and level progress, options, the two fade-outs wired to GameManager, the
	/// shady dealer popup and the GUI camera (F11). Beside it: EventGUI, TutorialGUI, MobileGUI,
	/// OptionsGUI, the shop and the free credits panel.
	/// </summary>
	static void InGameGUI(GameObject manager)
	{
		GameGUI gui = Add<GameGUI>("GameGUI");
		// As NGUI lays it out: the UI root holds the GUI camera (F11), which holds the panels.
		Camera guiCam = Add<Camera>("GUICamera", gui);
		gui.fadeOut = Fader("fadeOut", guiCam, manager, "QuitTheGame");
		gui.fadeOutGarage = Fader("fadeOutGarage", guiCam, manager, "GoGarage");
		Under(gui, guiCam, "FadePanel", "ingamePanel", "menuBG", "menu", "options", "shadyDealerPanel");
		Under(gui, gui.FadePanel, "FadePlane", "IntroText");
		Under(gui, gui.shadyDealerPanel, "shadyCarSprite");

		Transform hud = gui.ingamePanel.transform;
		Under(gui, hud, "mobileButtons", "multiplierObject", "nitroObject", "scoreBoardSafeArea", "cashIndicator", "stuntText", "stuntTextSmall",
			"stuntComboScore", "stuntSequenceScore", "garageButton", "nextLevelButton");
		gui.MultiplierSafeArea = gui.multiplierObject.gameObject;
		gui.multiplierTexts = new UISprite[5];
		for (int i = 0; i < 5; i++) (gui.multiplierTexts[i] = Add<UISprite>("multiplier" + (i + 1), gui.multiplierObject)).spriteName = (i + 1) + "x";
		Under(gui, gui.multiplierObject, "multiplierX", "multiplierBackground", "multiplierBar", "bulletIcon");
		Under(gui, gui.nitroObject, "nitroBar", "nitroFire");
		Under(gui, gui.scoreBoardSafeArea.transform, "carProgressText", "playerLevelText", "carProgressBar", "playerLevelProgressBar", "playerNamesContainer");
		Under(gui, gui.cashIndicator, "cashText", "cashButton", "cashShopButton2", "freeCash", "cashAddedContainer");
		Add<UISprite>("Sprite (cashBackground)", gui.cashIndicator);
		gui.cashAddedPrefab = cashAddedTemplate.transform;
		Under(gui, gui.garageButton, "garageNewCarsText");
		gui.stuntText.gameObject.AddComponent<TweenScale>().enabled = false;

		Transform menu = gui.menu.transform;
		Under(gui, menu, "menuPingText", "resumeButton", "garageButton_Menu", "levelProgress", "optionsKeys", "quitKeys");
		Under(gui, gui.levelProgress.transform, "completionScore", "completionRingsFound", "completionEvents", "completeThis");

		OptionsGUI og = Add<OptionsGUI>("OptionsGUI", gui);
		og.optionsPanel = gui.options.gameObject;
		Under(og, guiCam, "languageSelector", "serverSelector");
		Under(og, og.optionsPanel.transform, "startButton", "sfxCheckbox", "musicCheckbox", "playerNameInput", "bla", "restoreIAPbutton",
			"privacyButton", "termsButton");
		Under(og, og.languageSelector.transform, "languageList");
		Under(og, og.serverSelector.transform, "serverList");
		Fill(og);
		og.languageList.gameObject.AddComponent<UIButtonKeys>();
		og.languageList.eventReceiver = og.serverList.eventReceiver = og.gameObject;
		og.languageList.functionName = "OnLanguageChange";
		og.serverList.functionName = "OnServerChange";
		og.serverList.items.AddRange(new[] { "EU", "US", "Japan" });
		gui.sfxCheckbox = og.sfxCheckbox;
		gui.musicCheckbox = og.musicCheckbox;
		gui.playerNameInput = og.playerNameInput;
		Fill(gui);
		Off(gui.menuBG, gui.menu, gui.options, og.languageSelector, og.serverSelector, gui.shadyDealerPanel);

		MobileGUI mobile = Add<MobileGUI>("MobileGUI", gui);
		mobile.guiCam = guiCam;
		Under(mobile, gui.mobileButtons, "shootButton", "leftButton", "rightButton", "gasButton", "reverseButton", "boostButton");
		foreach (GameObject button in new[] { mobile.shootButton, mobile.leftButton, mobile.rightButton, mobile.gasButton, mobile.reverseButton, mobile.boostButton })
		{
			button.AddComponent<BoxCollider>().isTrigger = true;
		}

		EventGUI eg = Add<EventGUI>("EventGUI", guiCam);
		eg.gameObject.AddComponent<AudioSource>();
		Under(eg, eg, "scoreboardParent", "infoMessageBackgroundGO", "TBSB_Parent");
		Under(eg, eg.scoreboardParent.transform, "scoreboardPlayerTabText", "scoreboardScoreTabText", "scoreboardPlayers", "scoreboardScore", "scoreboardRankings");
		Add<UISprite>("background", eg.infoMessageBackgroundGO.transform);
		Under(eg, eg.TBSB_Parent.transform, "TBSB_Players", "TBSB_Score", "TBSB_Kills", "TBSB_Deaths", "TBSB_Wins", "TBSB_Rankings", "playerLevelBar",
			"playerLevel", "playerLevelNext", "extraStats", "MobilePromo");
		Under(eg, eg.extraStats, "extraStats1", "extraStats2", "extraStats3", "extraStats4");
		Fill(eg);
		Off(eg.TBSB_Parent);

		TutorialWindows(Add<TutorialGUI>("TutorialGUI"));
		Shop();
		FreeCreditsGUI free = Add<FreeCreditsGUI>("FreeCreditsGUI");
		free.mainPanel = Add<UIPanel>("freeCreditsPanel", guiCam);
		Fill(free);
	}

	/// <summary>The car tuning VehiclePhysics reads, from the stats the garage shows (1-10).</summary>
	public static void TuneVehicle(GameObject car, VehicleStatsModifier stats)
	{
		VehiclePhysics physics = car.GetComponent<VehiclePhysics>();
		// A step of thrust (thrustForce * 0.02) must pass minSpeedToStop, or friction stops the car again.
		physics.chassis.thrustForce = 14f + 1.6f * stats.acceleration;
		physics.chassis.minSpeedToStop = 0.2f;
		physics.chassis.boostForce = 8f + 1.5f * stats.boost;
		physics.chassis.airFriction = 0.16f - 0.01f * stats.topspeed;
		physics.steering.maxTurnSpeed = 90f + 6f * stats.handling;
		physics.steering.maxTurnSpeedAtFullSpeed = physics.steering.maxTurnSpeed * 0.5f;
		car.GetComponent<VehicleGraphics>().boostFlames = new Renderer[] { Obj("boostFlame", car.transform).AddComponent<MeshRenderer>() };
		foreach (Wheel wheel in car.GetComponentsInChildren<Wheel>())
		{
			wheel.suspensionStiffness = 40f;
			wheel.suspensionDamping = 3f;
			wheel.wheelRadius = 0.4f;
		}
	}

	/// <summary>
	/// The in-level prefabs (made between Host.BeginPrefabs and EndPrefabs): "Coin", "PickupCrate"
	/// and "Bomb" as the events load them, the cash-added label and the effects, which fade out
	/// and remove themselves (FadeOutTintColor) as their particles would.
	/// </summary>
	public static void LevelPrefabs()
	{
		Coin coin = new GameObject("Coin").AddComponent<Coin>();
		coin.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		coin.coinTextures = new Texture[] { new Texture2D(4, 4) { name = "coin_yellow" }, new Texture2D(4, 4) { name = "coin_blue" }, new Texture2D(4, 4) { name = "coin_red" } };
		Obj("model", coin.transform).AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
		Host.RegisterResource("Coin", coin.gameObject);

		PickupCrate crate = new GameObject("PickupCrate").AddComponent<PickupCrate>();
		crate.gameObject.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
		crate.GetComponent<BoxCollider>().isTrigger = true;
		crate.balloon = Obj("balloon", crate.transform).AddComponent<MeshRenderer>();
		crate.crate = Obj("crate", crate.transform).AddComponent<MeshRenderer>();
		crate.nitroColor = Color.blue;
		crate.rapidFireColor = Color.red;
		crate.nitroTexture = new Texture2D(4, 4) { name = "crate_nitro" };
		crate.rapidTexture = new Texture2D(4, 4) { name = "crate_rapid" };
		Host.RegisterResource("PickupCrate", crate.gameObject);

		// Event_KingOfTheCrown's bomb, carried above the holder's car.
		Host.RegisterResource("Bomb", Obj("Bomb").AddComponent<MeshRenderer>().gameObject);

		cashAddedTemplate = new GameObject("cashAdded");
		cashAddedTemplate.AddComponent<UILabel>();
		cashAddedTemplate.AddComponent<MeshRenderer>();
		cashAddedTemplate.AddComponent<FadeOutTintColor>();
		string[] effects = { "Coingrab", "BombExplosion", "VehicleCollision" };
		effectTemplates = new GameObject[effects.Length];
		for (int i = 0; i < effects.Length; i++)
		{
			effectTemplates[i] = new GameObject(effects[i]);
			effectTemplates[i].AddComponent<MeshRenderer>();
			effectTemplates[i].AddComponent<FadeOutTintColor>().fadeOutSpeed = 1f;
		}
	}
}
