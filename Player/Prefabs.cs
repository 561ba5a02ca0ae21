// The assets the game loads or instantiates: vehicle and tank prefabs, sound clips, UI templates.
using UnityEngine;

public static class Prefabs
{
	/// <summary>
	/// PlayerManager.carPrefabNames, loaded as "Vehicles/NAME". The code names some by index or name:
	/// cars 0-2 are the 5,000 starters; 7 the 30 ton tank, 15 the litto truck, 23 the fish electric,
	/// 24 the ice cream car; the shady dealer's cars muscle pimp (13), snow plow (17), jeep (21) and
	/// tank (22); 25-28 the rival cars ShadyDealerStart spawns in scenes 3-6; 29 the news van (Vehicle.Van).
	/// </summary>
	public static readonly string[] CarNames =
	{
		"vehicle_hatchback", "vehicle_pickup", "vehicle_sedan", "vehicle_buggy", "vehicle_minivan",
		"vehicle_taxi", "vehicle_police", "vehicle_tank_30ton", "vehicle_sports", "vehicle_rally",
		"vehicle_monster_truck", "vehicle_ambulance", "vehicle_firetruck", "vehicle_muscle_pimp", "vehicle_limo",
		"vehicle_litto_truck", "vehicle_hotrod", "vehicle_snow_plow", "vehicle_bus", "vehicle_dragster",
		"vehicle_formula", "vehicle_jeep", "vehicle_tank", "vehicle_fish_electric", "vehicle_ice_cream",
		"vehicle_desert_racer", "vehicle_beach_buggy", "vehicle_log_truck", "vehicle_snowcat", "vehicle_news_van",
	};

	/// <summary>PlayerManager.tankPrefabNames, loaded as "VehiclesTanks/NAME"; tank 0 is owned from the start.</summary>
	public static readonly string[] TankNames = { "tank_scout", "tank_light", "tank_medium", "tank_heavy", "tank_destroyer" };

	/// <summary>PlayerManager.allColors, the two car colours the garage cycles.</summary>
	public static readonly Color[] Colors =
	{
		Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, new Color(0f, 0.6f, 0.6f),
		Color.blue, Color.magenta, Color.white, Color.gray, Color.black,
	};

	/// <summary>PlayerManager.allCamo: the garage shows each by its name as a sprite.</summary>
	public static Texture[] Camos;

	/// <summary>The sounds the code plays by name (AudioManager.PlaySound), and the looping event music.</summary>
	public static AudioClip[] SoundClips, MusicClips;

	/// <summary>AudioManager.AudioObject: the template every sound is cloned from.</summary>
	public static GameObject AudioObject;

	/// <summary>MainMenuGUI.achievementEntry (children title, desc, SilverCup, GoldCup) and leaderboardsEntry.</summary>
	public static GameObject AchievementEntry, LeaderboardsEntry;

	public static void Register()
	{
		Camos = new Texture[4];
		string[] camoNames = { "camo_none", "camo_desert", "camo_jungle", "camo_snow" };
		for (int i = 0; i < Camos.Length; i++) Camos[i] = new Texture2D(4, 4) { name = camoNames[i] };
		SoundClips = Clips(0.5f, "cash_earned", "coin-pickup", "lvl-up", "lvl-max", "whoosh", "event-countdown", "eventwon",
			"event-done", "bomb-explode", "checkpoint", "crate", "multiplier", "multiplierdecrease", "stuntfinished", "gap",
			"car-colission-01", "car-colission-02", "car-colission-03");
		MusicClips = Clips(60f, "Eventloop1OGG", "Eventloop2OGG", "Eventloop3OGG");

		Host.BeginPrefabs();
		try
		{
			AudioObject = new GameObject("AudioObject");
			AudioObject.AddComponent<AudioSource>();

			AchievementEntry = new GameObject("achievementEntry");
			foreach (string part in new[] { "title", "desc" }) Scenes.Add<UILabel>(part, AchievementEntry.transform);
			Scenes.Obj("SilverCup", AchievementEntry.transform);
			Scenes.Obj("GoldCup", AchievementEntry.transform).SetActive(false);

			LeaderboardsGUIItem row = new GameObject("leaderboardsEntry").AddComponent<LeaderboardsGUIItem>();
			row.nameLabel = Scenes.Add<UILabel>("nameLabel", row);
			row.scoreLabel = Scenes.Add<UILabel>("scoreLabel", row);
			LeaderboardsEntry = row.gameObject;

			// OptionsGUI switches every label to it for the languages with non-Latin letters.
			Host.RegisterResource("Arial50BoldDynamic", new GameObject("Arial50BoldDynamic").AddComponent<UIFont>());

			for (int i = 0; i < CarNames.Length; i++) Host.RegisterResource("Vehicles/" + CarNames[i], Vehicle(CarNames[i], i, false));
			for (int i = 0; i < TankNames.Length; i++) Host.RegisterResource("VehiclesTanks/" + TankNames[i], Vehicle(TankNames[i], i, true));
			Scenes.LevelPrefabs();
		}
		finally
		{
			Host.EndPrefabs();
		}
	}

	static AudioClip[] Clips(float seconds, params string[] names)
	{
		AudioClip[] clips = new AudioClip[names.Length];
		for (int i = 0; i < names.Length; i++) clips[i] = AudioClip.Create(names[i], (int)(44100 * seconds), 1, 44100, false);
		return clips;
	}

	static AudioClip Clip(string name) { return Clips(1f, name)[0]; }

	/// <summary>
	/// A car or tank as GameUtils.SpawnVehicle and the game reach it: body (Rigidbody, BoxCollider),
	/// VehiclePhysics with its tuning classes, four Wheel children, stunting, control, sound,
	/// graphics, stats, colour, network sync; tanks add TankStatsModifier and a turret with the gun
	/// (a Shooter). Stats (1-10, as the garage shows them) rise with the index.
	/// </summary>
	static GameObject Vehicle(string name, int index, bool tank)
	{
		GameObject go = new GameObject(name);
		go.tag = "Player";
		// VehiclePhysics applies the chassis' own gravity.
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<BoxCollider>().size = tank ? new Vector3(3f, 1.5f, 5f) : new Vector3(2f, 1f, 4f);
		go.AddComponent<VehiclePhysics>();
		go.AddComponent<VehicleStunting>();
		go.AddComponent<PlayerController>();
		VehicleSound sound = go.AddComponent<VehicleSound>();
		sound.engineClip = Clips(2f, "engine")[0];
		sound.skidClip = Clip("skid");
		sound.hornClip = Clip("horn");
		sound.suspensionClip = Clip("suspension");
		go.AddComponent<VehicleGraphics>();
		go.AddComponent<VehicleColor>();
		go.AddComponent<NetworkRigidbody>();
		go.AddComponent<PhotonView>();

		int tier = 2 + index * 6 / 29;
		VehicleStatsModifier stats = go.AddComponent<VehicleStatsModifier>();
		stats.baseVehicleMass = tank ? 7 + index % 4 : 1 + index * 7 % 10;
		stats.topspeed = Mathf.Clamp(tier + index % 2, 1, 10);
		stats.acceleration = Mathf.Clamp(tier + (index + 1) % 2, 1, 10);
		stats.boost = Mathf.Clamp(tier + index % 3 - 1, 1, 10);
		stats.handling = Mathf.Clamp(tier + 1 - index % 2, 1, 10);

		Scenes.Obj("mesh", go.transform).AddComponent<MeshRenderer>();
		float x = tank ? 1.3f : 0.9f, z = tank ? 1.8f : 1.4f;
		foreach (Vector3 p in new[] { new Vector3(-x, 0f, z), new Vector3(x, 0f, z), new Vector3(-x, 0f, -z), new Vector3(x, 0f, -z) })
		{
			Wheel wheel = Scenes.Add<Wheel>("wheel", go.transform);
			wheel.transform.localPosition = p;
		}
		if (tank)
		{
			TankStatsModifier t = go.AddComponent<TankStatsModifier>();
			t.tankMass = stats.baseVehicleMass;
			t.fireRate = Mathf.Clamp(3 + index, 1, 10);
			t.firePower = Mathf.Clamp(4 + index, 1, 10);
			Transform turret = Scenes.Obj("turret", go.transform).transform;
			Scenes.Add<Shooter>("cannon", turret);
		}
		foreach (Component c in go.GetComponentsInChildren<Component>()) Scenes.Defaults(c);
		Scenes.TuneVehicle(go, stats);
		return go;
	}
}
