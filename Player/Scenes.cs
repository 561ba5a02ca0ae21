// The scenes by build index, as the game names them, and the helpers their builders share.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scenes
{
	public static void Register()
	{
		Host.RegisterScene(0, "Preloader", BuildPreloader);
		Host.RegisterScene(1, "MainMenu", BuildMainMenu);
		Host.RegisterScene(2, "Garage", BuildGarage);
		Host.RegisterScene(3, "Canyons", Level(0));
		Host.RegisterScene(4, "Tropical", Level(1));
		Host.RegisterScene(5, "Forest", Level(2));
		Host.RegisterScene(6, "Snow", Level(3));
		Host.RegisterScene(7, "TankGarage", BuildTankGarage);
		Host.RegisterScene(8, "TankBattles", BuildTankBattle);
	}

	/// <summary>
	/// Scene 0: the intro video with its fallback image on a canvas. Preloader loads the next build
	/// index when the video ends, fails or times out. WebCommunication lives here because it is kept
	/// across scene loads (DontDestroyOnLoad) and must exist once.
	/// </summary>
	static void BuildPreloader()
	{
		MainCamera();
		Canvas canvas = Add<Canvas>("SplashScreenCanvas");
		Preloader preloader = Add<Preloader>("Preloader");
		preloader.splashScreenCanvas = canvas;
		preloader.videoPlayer = Add<VideoPlayer>("videoPlayer", canvas);
		preloader.fallbackMINEVELTexture = Add<Image>("fallbackMINEVELTexture", canvas);
		PreloaderScripts(Add<WebCommunication>("WebCommunication"));
	}

	// ---- Objects every game scene holds ----

	public static Camera MainCamera()
	{
		Camera cam = Add<Camera>("Main Camera");
		cam.gameObject.tag = "MainCamera";
		return cam;
	}

	/// <summary>
	/// The managers each scene of the game holds, in the order their Awakes need each other:
	/// input and the platform layer first, then GameUtils, the profile (PlayerManager, LevelManager),
	/// sound, achievements, leaderboards, purchases (before Shop) and the shared popup (GUIUtils).
	/// Persistent ones (M2HGDT and the other DontDestroyOnLoad singletons) remove their own copy
	/// when the scene is loaded again, so each sits on its own object.
	/// </summary>
	public static void Managers()
	{
		Fill(Add<RewiredCD3>("RewiredCD3"));
		Fill(Add<M2HGDT>("M2HGDT"));
		Fill(Add<M2HSteamworks>("M2HSteamworks"));
		Fill(Add<M2HMobileAds>("M2HMobileAds"));
		Fill(Add<MobileUtilities>("MobileUtilities"));
		Fill(Add<M2HAnalyticsLayer>("M2HAnalyticsLayer"));
		Fill(Add<GameUtils>("GameUtils"));

		PlayerManager pm = Add<PlayerManager>("PlayerManager");
		pm.carPrefabNames = (string[])Prefabs.CarNames.Clone();
		pm.tankPrefabNames = (string[])Prefabs.TankNames.Clone();
		pm.allColors = (Color[])Prefabs.Colors.Clone();
		pm.allCamo = (Texture[])Prefabs.Camos.Clone();
		Fill(pm);

		LevelManager lm = Add<LevelManager>("LevelManager");
		// Every GapTrigger a level scene holds; the credits cheat (Q+K) sets 10 gaps, so none has more.
		lm.totalGapsPerLevel = new int[] { 6, 7, 8, 10 };
		Fill(lm);

		AudioManager audio = Add<AudioManager>("AudioManager");
		audio.AudioObject = Prefabs.AudioObject;
		audio.audioClips = Prefabs.SoundClips;
		audio.musicClips = Prefabs.MusicClips;
		Fill(audio);

		Achievements ach = Add<Achievements>("Achievements");
		ach.gameObject.AddComponent<AudioSource>();
		Under(ach, ach, "popupObject");
		Off(ach.popupObject.gameObject.AddComponent<TweenPosition>());
		Under(ach, ach.popupObject, "popupText", "titleText");
		Fill(ach);

		Fill(Add<M2HLeaderBoards>("M2HLeaderBoards"));
		Fill(Add<M2HIAP>("M2HIAP"));

		// The shared popup: each button label sits on its own button, which the code shows or hides.
		GUIUtils gu = Add<GUIUtils>("GUIUtils");
		Under(gu, gu, "popupRoot");
		Under(gu, gu.popupRoot.transform, "titleLabel", "textLabel", "okButton", "steamImage");
		Under(gu, gu.okButton.transform, "buttonLabel");
		Under(gu, Obj("yesButton", gu.popupRoot.transform).transform, "buttonLabelYes");
		Under(gu, Obj("noButton", gu.popupRoot.transform).transform, "buttonLabelNo");
		Fill(gu);
		Off(gu.popupRoot);

		Fill(Add<SocialManager>("SocialManager"));
	}

	// ---- Helpers ----

	public static GameObject Obj(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	public static T Add<T>(string name, Component parent = null) where T : Component
	{
		return Obj(name, parent != null ? parent.transform : null).AddComponent<T>();
	}

	/// <summary>
	/// Off as the scene file has it: an object inactive (woken only when the code shows it), a tween
	/// disabled (it plays when the code starts it).
	/// </summary>
	public static void Off(params UnityEngine.Object[] things)
	{
		foreach (UnityEngine.Object o in things)
		{
			if (o is GameObject go) go.SetActive(false);
			else if (o is UITweener tween) tween.enabled = false;
			else if (o is Component c) c.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// What Unity's scene loading gives a component whose inspector field was left empty (null
	/// strings, arrays, lists and the game's own [Serializable] classes become empty values), and a
	/// blank placeholder for each UI or scene reference still empty: a child object named after the
	/// field, carrying that stand-in component. The game's own MonoBehaviours are never made here:
	/// those are the real scene objects the builders create.
	/// </summary>
	public static void Fill(Component c, params string[] skip)
	{
		Fields(c, c.transform, name => Array.IndexOf(skip, name) < 0, true);
	}

	/// <summary>Placeholders for just these fields, placed under the given parent.</summary>
	public static void Under(Component c, Component parent, params string[] fields)
	{
		Fields(c, parent.transform, name => Array.IndexOf(fields, name) >= 0, true);
	}

	/// <summary>Only Unity's empty values, no placeholders (prefabs: a missing reference stays null).</summary>
	public static void Defaults(Component c)
	{
		Fields(c, c.transform, name => true, false);
	}

	static void Fields(Component c, Transform parent, Func<string, bool> pick, bool placeholders)
	{
		Assembly engine = typeof(GameObject).Assembly;
		for (System.Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!pick(f.Name) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				System.Type ft = f.FieldType;
				object v = f.GetValue(c);
				if (ft == typeof(string)) { if (v == null) f.SetValue(c, ""); }
				else if (ft.IsArray) { if (v == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); }
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(c, Activator.CreateInstance(ft)); }
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (placeholders && !(v as UnityEngine.Object) && (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == engine && !ft.IsAbstract)))
						f.SetValue(c, Placeholder(parent, f.Name, ft));
				}
				else if (v == null && ft.IsClass && ft.Assembly == c.GetType().Assembly && ft.IsDefined(typeof(SerializableAttribute), false))
					f.SetValue(c, Activator.CreateInstance(ft));
			}
		}
	}

	static UnityEngine.Object Placeholder(Transform parent, string name, System.Type type)
	{
		GameObject go = Obj(name, parent);
		if (type == typeof(GameObject)) return go;
		if (type == typeof(Transform)) return go.transform;
		Component comp = go.AddComponent(type);
		// A referenced tween waits for the code to play it.
		if (comp is UITweener tween) tween.enabled = false;
		return comp;
	}
}
