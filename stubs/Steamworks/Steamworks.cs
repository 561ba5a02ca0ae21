// Stand-in for Steamworks.NET: no Steam client runs here.
using System;

namespace Steamworks
{
	public static class SteamAPI
	{
		// Steam must be running to initialise; it is not.
		public static bool Init() { return false; }
	}

	public static class SteamFriends
	{
		// Prints the overlay page that Steam would have opened.
		public static void ActivateGameOverlay(string pchDialog) { Console.WriteLine("[Steam overlay] " + pchDialog); }
	}
}
