/*
 * Draws an immediate-mode network status panel with Photon connection details. In the main menu it
 * shows the current room, or lists lobby rooms with their custom properties and a join button for
 * each. Outside the menu it lists the room's players. LocalStopSpelen separately stores a future
 * timestamp under the connectBlock preference and mirrors it into PlatformQualitySettings.
 */
using UnityEngine;

public class DebugUI : MonoBehaviour {

	private Vector2 scrollPos;

	void OnGUI()
	{
		GUILayout.BeginHorizontal ();
		// The 300 and 200 spacers push the layout content inside the box drawn at 280, 180.
		GUILayout.Space (300);
		GUILayout.BeginVertical ();
		GUILayout.Space (200);

		GUI.Box(new Rect(280, 180, 800, 500), "Network information");
		GUI.Box(new Rect(280, 180, 800, 500), "Network information");
		GUILayout.Label ("Press [ to open/close this window");
		GUILayout.Label ("ConnectionStateDetailed: " + PhotonNetwork.connectionStateDetailed);

		// The scroll offset is kept in scrollPos between GUI passes, so the list stays where the
		// user left it.
		scrollPos = GUILayout.BeginScrollView (scrollPos);

		// A set MainMenuGUI.SP is what separates the main menu view from the in-game view.
		if (MainMenuGUI.SP != null) {
			if (PhotonNetwork.room != null) {
				GUILayout.Label ("Connected to multiplayer room:");
				GUILayout.Label ("  " + PhotonNetwork.room);


			} else {

				int count = 0;
				// Sums playerCount across all listed rooms for the total shown after the list.
				foreach(RoomInfo info in PhotonNetwork.GetRoomList()) {
					count += info.playerCount;
					GUILayout.BeginHorizontal();
					if(info.customProperties.ContainsKey("area")) {
						GUILayout.Label("Area:" + info.customProperties["area"], GUILayout.MinWidth(100 ));
					}
					if (info.customProperties.ContainsKey("level")) {
						int outint = -1;
						// A level that parses as an int is shown by its MainMenu name, and
						// anything else is shown raw. freeSlots is shown only when a level key
						// exists.
						if(int.TryParse(info.customProperties["level"].ToString(), out outint)) {
							GUILayout.Label("level:" + MainMenu.CurrentLevelToString(outint) , GUILayout.MinWidth(100 ));
						} else {
							GUILayout.Label("level:" + info.customProperties["level"] , GUILayout.MinWidth(100 ));
						}
						GUILayout.Label("freeSlots:" + (info.customProperties.ContainsKey("freeSlots") ? info.customProperties["freeSlots"] : "??") , GUILayout.MinWidth(100 ));

					}
					GUILayout.Label(info.playerCount + "/" + info.maxPlayers + " ", GUILayout.MinWidth(100 ));

					GUILayout.Label("gameversion:" + (info.customProperties.ContainsKey("gameversion") ? info.customProperties["gameversion"] : "??"), GUILayout.MinWidth(100));
					// The room name doubles as its join button.
					if (GUILayout.Button(info.name, GUILayout.MinWidth(100 )))
					{
						PhotonNetwork.JoinRoom(info);
					}
					
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
					// pList is read as a string array, and its names are joined with commas, e.g.
					// a and b become "a, b".
					if(info.customProperties.ContainsKey("pList")) {
						string a = "";
						foreach(string s in (string[])info.customProperties["pList"]) {
							if(a != "") a += ", ";
							a += s;
						}
						GUILayout.Label("\t  Players: " + a, GUILayout.MaxWidth(200));
					}
					GUILayout.EndHorizontal();
				}
				GUILayout.Space(10);
				GUILayout.Label("Total players: " + count);
			}
		} else if (PhotonNetwork.room == null) {
			GUILayout.Label ("Not connected to a multiplayer room.");
		} else {
			GUILayout.Label ("Connected to multiplayer room:");
			GUILayout.Label ("  " + PhotonNetwork.room);
			GUILayout.Space(10);
			GUILayout.Label ("Players:");
			foreach(PhotonPlayer player in PhotonNetwork.playerList) {
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Player " + player.ID + " Name[" + player.name + "]", GUILayout.MinWidth(200));

				GUILayout.FlexibleSpace ();
				GUILayout.Label("UserID: ", GUILayout.MinWidth(50));
				// UserId may be null, and the empty-string fallback keeps TextField from receiving
				// null.
				GUILayout.TextField (player.UserId ?? "");
				GUILayout.EndHorizontal ();

			}
		}

		GUILayout.EndScrollView ();

		GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();
	}

	public static void LocalStopSpelen()
    {
        // Ticks divided by 10,000,000 gives whole seconds. A fixed offset in seconds is added, and
        // the result is saved as a string in PlayerPrefs and as a long in memory.
        long insoctick = (System.DateTime.Now.Ticks / (10000000)) + (31104000L);
        PlayerPrefs.SetString("connectBlock", insoctick.ToString());
        PlatformQualitySettings.currentConnectBlock = insoctick;
    }
}
