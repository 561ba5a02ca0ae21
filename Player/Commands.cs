// The start program's commands: what a player does with the keyboard, mouse and buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Commands
{
	/// <summary>
	/// Runs one command line and at least one frame after it. False once the game has quit (the
	/// `quit` command, or the game's own Application.Quit).
	/// </summary>
	public static bool Execute(string line)
	{
		if (Host.QuitRequested) return false;
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "wait": Run(w.Length > 1 ? Num(w[1]) : 0); break;
				case "press": Press(w[1]); Host.Frame(); break;
				case "toggle": Toggle(w[1]); Host.Frame(); break;
				case "select": Select(w[1], Rest(line, 2)); Host.Frame(); break;
				case "type": TypeText(w[1], Rest(line, 2)); Host.Frame(); break;
				case "key": Key(w[1], w.Length > 2 ? Num(w[2]) : 0); break;
				case "drag": Drag(Num(w[1]), Num(w[2]), Num(w[3]), Num(w[4])); break;
				case "click": GUI.ClickButton(Rest(line, 1)); Host.Frame(); break;
				case "show": Show(); Host.Frame(); break;
				case "quit": Application.Quit(); return false;
				default: Console.WriteLine("[?] unknown command: " + line); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("[?] cannot read command: " + line + " (" + e.Message + ")");
		}
		return !Host.QuitRequested;
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The line after its first n words, spacing kept.</summary>
	static string Rest(string line, int n)
	{
		int i = 0;
		for (int word = 0; word < n; word++)
		{
			while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
			while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
		}
		if (i >= line.Length) throw new IndexOutOfRangeException("missing argument");
		return line.Substring(i).Trim();
	}

	static void Run(float seconds)
	{
		if (seconds > 0) Host.Run(seconds);
		else Host.Frame();
	}

	/// <summary>
	/// What a button wired to the handler does: the message goes to every active object whose
	/// scripts have that method.
	/// </summary>
	static void Press(string handler)
	{
		List<GameObject> targets = new List<GameObject>();
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (mb && HasMethod(mb.GetType(), handler) && !targets.Contains(mb.gameObject)) targets.Add(mb.gameObject);
		}
		if (targets.Count == 0) Console.WriteLine("[press] nobody handles " + handler);
		foreach (GameObject go in targets)
		{
			if (go) go.SendMessage(handler, SendMessageOptions.DontRequireReceiver);
		}
	}

	static bool HasMethod(System.Type type, string name)
	{
		for (System.Type t = type; t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name && m.GetParameters().Length <= 1) return true;
			}
		}
		return false;
	}

	/// <summary>The active widget of that type on an object of that name, or null with a note.</summary>
	static T Widget<T>(string name) where T : Component
	{
		foreach (T c in UnityEngine.Object.FindObjectsOfType<T>())
		{
			if (c && c.gameObject.name == name && c.gameObject.activeInHierarchy) return c;
		}
		Console.WriteLine("[" + typeof(T).Name + "] no active " + name);
		return null;
	}

	static void Toggle(string name)
	{
		UICheckbox box = Widget<UICheckbox>(name);
		if (box) box.Toggle();
	}

	/// <summary>The popup list's own selection setter sends the new item to its receiver.</summary>
	static void Select(string name, string item)
	{
		UIPopupList list = Widget<UIPopupList>(name);
		if (list) list.selection = item;
	}

	static void TypeText(string name, string text)
	{
		UIInput input = Widget<UIInput>(name);
		if (input) input.Submit(text);
	}

	/// <summary>Holds the keys together for the time (one frame when none), then lets go.</summary>
	static void Key(string keys, float seconds)
	{
		List<KeyCode> codes = new List<KeyCode>();
		foreach (string k in keys.Split('+')) codes.Add((KeyCode)Enum.Parse(typeof(KeyCode), k, true));
		foreach (KeyCode k in codes) Input.SetKey(k, true);
		Run(seconds);
		foreach (KeyCode k in codes) Input.SetKey(k, false);
		Host.Frame();
	}

	/// <summary>Button 0 (and one touch) down at the start, moved over a few frames, released at the end.</summary>
	static void Drag(float x0, float y0, float x1, float y1)
	{
		const int steps = 5;
		for (int i = 0; i <= steps; i++)
		{
			Vector2 p = new Vector2(x0 + (x1 - x0) * i / steps, y0 + (y1 - y0) * i / steps);
			Input.mousePosition = p;
			Input.SetTouches(new Touch(p));
			if (i == 0) Input.SetMouseButton(0, true);
			Host.Frame();
		}
		Input.SetMouseButton(0, false);
		Input.SetTouches();
		Host.Frame();
	}

	/// <summary>
	/// What the screen shows: the scene (in a level, the player's car: position, heading, speed, boost), the open
	/// panels, every visible widget with text or state (by its object's name), and the IMGUI texts of the last frame.
	/// </summary>
	static void Show()
	{
		Scene scene = SceneManager.GetActiveScene();
		Console.WriteLine("scene " + scene.name + " (" + scene.buildIndex + ")");
		GameObject car = GameManager.SP ? GameManager.SP.GetPlayer() : null;
		if (car)
		{
			Vector3 p = car.transform.position;
			PlayerController pc = car.GetComponent<PlayerController>();
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "car {0} at ({1:F1}, {2:F1}, {3:F1}) heading {4:F0}, speed {5:F1} m/s, boost {6:F1}/{7:F1}",
				car.name, p.x, p.y, p.z, car.transform.eulerAngles.y, car.GetComponent<Rigidbody>().velocity.magnitude, pc.boostLeft, pc.maxBoost));
		}
		if (ShadyDealer.SP)
		{
			Vector3 r = ShadyDealer.SP.transform.position;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "shady dealer {0} at ({1:F1}, {2:F1}, {3:F1})", ShadyDealer.SP.name, r.x, r.y, r.z));
		}
		// The event objects in sight: the arrow over the car (where the event's target lies), pickup crates and coins.
		if (EventManager.SP && EventManager.SP.arrowIndicator && EventManager.SP.arrowIndicator.activeInHierarchy)
		{
			Console.WriteLine("event arrow heading " + EventManager.SP.arrowIndicator.transform.eulerAngles.y.ToString("F0", CultureInfo.InvariantCulture));
		}
		Places("pickup crates", UnityEngine.Object.FindObjectsOfType<PickupCrate>(), car);
		Places("coins", UnityEngine.Object.FindObjectsOfType<Coin>(), car);
		List<string> panels = new List<string>();
		foreach (UIPanel p in UnityEngine.Object.FindObjectsOfType<UIPanel>())
		{
			if (Visible(p)) panels.Add(p.gameObject.name);
		}
		Console.WriteLine("panels: " + string.Join(", ", panels));
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (Visible(l) && !string.IsNullOrEmpty(l.text)) Print(l, l.text);
		}
		foreach (UIInput i in UnityEngine.Object.FindObjectsOfType<UIInput>())
		{
			if (Visible(i)) Print(i, "[" + i.text + "]");
		}
		foreach (UICheckbox c in UnityEngine.Object.FindObjectsOfType<UICheckbox>())
		{
			if (Visible(c)) Print(c, c.isChecked ? "[x]" : "[ ]");
		}
		foreach (UIPopupList p in UnityEngine.Object.FindObjectsOfType<UIPopupList>())
		{
			if (Visible(p)) Print(p, "<" + p.selection + "> of " + string.Join(", ", p.items));
		}
		foreach (UISlider s in UnityEngine.Object.FindObjectsOfType<UISlider>())
		{
			if (Visible(s)) Print(s, "bar " + s.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
		}
		foreach (UISprite s in UnityEngine.Object.FindObjectsOfType<UISprite>())
		{
			if (Visible(s) && (s.spriteName != "" || s.color != Color.white))
			{
				Print(s, "sprite " + s.spriteName + " " + s.color + (s is UIFilledSprite f ? " fill " + f.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
			}
		}
		// Each vehicle's paint, as its body (the renderers that are not wheels) shows it.
		foreach (VehicleColor v in UnityEngine.Object.FindObjectsOfType<VehicleColor>())
		{
			foreach (Renderer r in v.GetComponentsInChildren<Renderer>())
			{
				if (r.GetComponent<Wheel>() || r.sharedMaterial == null) continue;
				Material m = r.sharedMaterial;
				Texture camo = m.GetTexture("_Camo");
				Print(v, "paint " + m.color + " / " + m.GetColor("_Color2") + (camo ? " camo " + camo.name : ""));
				break;
			}
		}
		foreach (string g in GUI.Record) Console.WriteLine("gui: " + Flat(g));
	}

	/// <summary>How many there are and where the three nearest the car are.</summary>
	static void Places(string what, Component[] things, GameObject car)
	{
		if (things.Length == 0) return;
		Vector3 from = car ? car.transform.position : Vector3.zero;
		Array.Sort(things, (a, b) => (a.transform.position - from).sqrMagnitude.CompareTo((b.transform.position - from).sqrMagnitude));
		List<string> at = new List<string>();
		for (int i = 0; i < things.Length && i < 3; i++)
		{
			Vector3 p = things[i].transform.position;
			at.Add(string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", p.x, p.y, p.z));
		}
		Console.WriteLine(what + ": " + things.Length + ", nearest at " + string.Join(" ", at));
	}

	static bool Visible(Behaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy && Drawn(b.transform); }

	/// <summary>A widget under a camera is drawn only while that camera is on (F11 turns the GUI camera off).</summary>
	static bool Drawn(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			Camera cam = t.GetComponent<Camera>();
			if (cam && !cam.enabled) return false;
		}
		return true;
	}

	static void Print(Component c, string text) { Console.WriteLine(c.gameObject.name + ": " + Flat(text)); }

	static string Flat(string s) { return s.Replace("\r", "").Replace("\n", " | "); }
}
