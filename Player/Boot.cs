// What the Unity player does before the first frame: platform, PlayerPrefs file, resources, scenes.
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Boot
{
	/// <summary>Data files ship beside the executable as Resources/... (copied from Game/Resources).</summary>
	public static string ResourcesDir { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

	/// <summary>
	/// A fresh engine for the given RuntimePlatform name; prefsFile null keeps the engine's default
	/// PlayerPrefs file.
	/// </summary>
	public static void Setup(string platform, string prefsFile = null)
	{
		Host.Reset();
		Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
		PlayerPrefs.FilePath = prefsFile;
		ResetStatics();
		RegisterDataFiles();
		Prefabs.Register();
		Scenes.Register();
	}

	/// <summary>Loads build index 0 and runs the first frame, as the player does on launch.</summary>
	public static void Start()
	{
		SceneManager.LoadScene(0);
		Host.Frame();
	}

	static List<KeyValuePair<FieldInfo, object>> launchStatics;

	/// <summary>
	/// The game's static fields as a fresh launch has them, so a second Setup in one process starts
	/// like a new run: the first Setup records them, later ones put back a fresh copy (arrays and
	/// collections copied with their launch contents, modules new). A static constructor's own reads
	/// are not repeated.
	/// </summary>
	static void ResetStatics()
	{
		bool record = launchStatics == null;
		if (record)
		{
			launchStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (System.Type t in typeof(PlayerManager).Assembly.GetTypes())
			{
				if (t.IsGenericTypeDefinition || t.Name.Contains("<")) continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral && !f.IsInitOnly) launchStatics.Add(new KeyValuePair<FieldInfo, object>(f, Fresh(f.GetValue(null))));
				}
			}
		}
		else foreach (KeyValuePair<FieldInfo, object> s in launchStatics) s.Key.SetValue(null, Fresh(s.Value));
	}

	static object Fresh(object v)
	{
		if (v is Array a) return a.Clone();
		if (v == null || v is string || v is Delegate || v is UnityEngine.Object || v.GetType().IsValueType) return v;
		// Collections are copied with their launch contents (List<T>(IEnumerable<T>), Dictionary<K,V>(IDictionary<K,V>)...).
		foreach (ConstructorInfo c in v.GetType().GetConstructors())
		{
			ParameterInfo[] ps = c.GetParameters();
			if (ps.Length == 1 && ps[0].ParameterType != v.GetType() && ps[0].ParameterType.IsInstanceOfType(v) && ps[0].ParameterType.IsInterface) return c.Invoke(new object[] { v });
		}
		// A module (SystemConnector's, LeaderboardsConnector's, NetworkingConnector.SP) is made anew.
		return v.GetType().GetConstructor(System.Type.EmptyTypes) != null ? Activator.CreateInstance(v.GetType()) : v;
	}

	/// <summary>
	/// Every file under Resources/ becomes a TextAsset under its path without extension, except
	/// BuildSettings.json, which fills the BuildSettings ScriptableObject registered as "BuildSettings".
	/// </summary>
	static void RegisterDataFiles()
	{
		string root = ResourcesDir;
		if (!Directory.Exists(root)) throw new DirectoryNotFoundException("No Resources folder beside the executable: " + root);
		foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
		{
			string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
			string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
			if (key == "BuildSettings") continue;
			TextAsset asset = new TextAsset(File.ReadAllText(file));
			asset.name = Path.GetFileNameWithoutExtension(file);
			Host.RegisterResource(key, asset);
		}
		BuildSettings settings = ScriptableObject.CreateInstance<BuildSettings>();
		JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(root, "BuildSettings.json")), settings);
		settings.name = "BuildSettings";
		Host.RegisterResource("BuildSettings", settings);
	}
}
