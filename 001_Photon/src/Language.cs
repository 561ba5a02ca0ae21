using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts of one language, read from the TextAsset at Resources "Language/CODE". A line "[Sheet]"
/// starts a sheet and "KEY=Text" adds a text to it ("\n" in a text is a line break); blank lines and
/// lines starting with # are skipped. The chosen code is stored in PlayerPrefs "language", EN when
/// none is stored or its file is missing.
/// </summary>
public static class Language
{
	const string prefsKey = "language";
	const string defaultSheet = "Default";

	static LanguageCode current = LanguageCode.EN;
	static Dictionary<string, Dictionary<string, string>> sheets;
	static HashSet<string> warned = new HashSet<string>();

	public static string Get(string key)
	{
		return Get(key, defaultSheet);
	}

	/// <summary>
	/// A missing key returns the key itself, with one warning per key and sheet.
	/// </summary>
	public static string Get(string key, string sheetTitle)
	{
		if (sheets == null) Load();
		Dictionary<string, string> sheet;
		string text;
		if (sheets.TryGetValue(sheetTitle, out sheet) && sheet.TryGetValue(key, out text)) return text;
		if (warned.Add(sheetTitle + "/" + key)) Debug.LogWarning("Language " + current + " has no text for " + key + " in sheet " + sheetTitle);
		return key;
	}

	public static LanguageCode CurrentLanguage()
	{
		if (sheets == null) Load();
		return current;
	}

	/// <summary>
	/// The codes that have a language file, in LanguageCode order.
	/// </summary>
	public static string[] GetLanguages()
	{
		List<string> codes = new List<string>();
		foreach (string code in System.Enum.GetNames(typeof(LanguageCode)))
		{
			if (LoadFile(code) != null) codes.Add(code);
		}
		return codes.ToArray();
	}

	/// <summary>
	/// A code without a file is refused with an error and the current language stays.
	/// </summary>
	public static void SwitchLanguage(string langCode)
	{
		if (!System.Enum.IsDefined(typeof(LanguageCode), langCode) || LoadFile(langCode) == null)
		{
			Debug.LogError("Language " + langCode + " has no file, staying on " + CurrentLanguage());
			return;
		}
		PlayerPrefs.SetString(prefsKey, langCode);
		Load();
	}

	static TextAsset LoadFile(string code)
	{
		return Resources.Load("Language/" + code) as TextAsset;
	}

	static void Load()
	{
		string code = PlayerPrefs.GetString(prefsKey, "EN");
		TextAsset file = System.Enum.IsDefined(typeof(LanguageCode), code) ? LoadFile(code) : null;
		if (file == null)
		{
			code = "EN";
			file = LoadFile(code);
		}
		current = (LanguageCode)System.Enum.Parse(typeof(LanguageCode), code);
		sheets = new Dictionary<string, Dictionary<string, string>>();
		warned.Clear();
		Dictionary<string, string> sheet = sheets[defaultSheet] = new Dictionary<string, string>();
		if (file == null)
		{
			Debug.LogError("Language file Language/" + code + " is missing");
			return;
		}
		foreach (string raw in file.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			string trimmed = line.Trim();
			if (trimmed == "" || trimmed.StartsWith("#")) continue;
			if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
			{
				string title = trimmed.Substring(1, trimmed.Length - 2).Trim();
				if (!sheets.TryGetValue(title, out sheet)) sheet = sheets[title] = new Dictionary<string, string>();
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq <= 0)
			{
				Debug.LogWarning("Language " + code + ": skipped line without KEY=Text: " + line);
				continue;
			}
			// Only the key is trimmed: a text may start with a space, e.g. " won the event!".
			sheet[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
	}
}
