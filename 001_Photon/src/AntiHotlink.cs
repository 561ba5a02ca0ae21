using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class AntiHotlink : MonoBehaviour
{
	public static void TestPiracy()
	{
		GameUtils.IsWeb();
	}

	/// <summary>
	/// The URL is lowercased, but validH is not. validH is inserted into the pattern as-is, so its
	/// dots match any character.
	/// </summary>
	private static bool ValidURL(string URL, string validH)
	{
		URL = URL.ToLower();
		if (new Regex("http://[a-z]*." + validH).Match(URL).Success)
		{
			return true;
		}
		if (URL.IndexOf("http://" + validH) == 0)
		{
			return true;
		}
		return false;
	}

	private static bool ValidURLSRC(string URL, string validH)
	{
		if (AntiHotlink.ValidURL(URL, validH))
		{
			return true;
		}
		if (URL.Contains("http://"))
		{
			return false;
		}
		if (URL.Contains("https://"))
		{
			return false;
		}
		if (URL.Contains("ftp://"))
		{
			return false;
		}
		if (URL.Contains("www."))
		{
			return false;
		}
		return true;
	}

	public static string validHost = "tmp.game-studio.example/";

	public static string invalidHostRedirect = "http://www.game-studio.example/?invalidHostCD2";
}
