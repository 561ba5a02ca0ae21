// The start: boots the game and reads one command a line from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string platform = "LinuxPlayer";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--platform" && i + 1 < args.Length) platform = args[++i];
			else { Console.Error.WriteLine("usage: Player [--platform RuntimePlatformName] < commands"); return 2; }
		}
		RuntimePlatform parsed;
		if (!Enum.TryParse(platform, true, out parsed))
		{
			Console.Error.WriteLine("unknown platform " + platform + "; one of: " + string.Join(", ", Enum.GetNames(typeof(RuntimePlatform))));
			return 2;
		}
		Boot.Setup(parsed.ToString(), null);
		Boot.Start();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (!Commands.Execute(line)) break;
		}
		// End of input quits as the game's own quit does: OnApplicationQuit, then PlayerPrefs saved.
		Commands.Execute("quit");
		return 0;
	}
}
