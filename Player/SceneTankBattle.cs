// Scene 8 (TankBattles): a level's managers and GUI, and the five battle areas GameManager and its spawn points reach.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The battle map: five areas LEVEL_1 ... LEVEL_5 (GameManager finds them by name in tank mode),
	/// each a ground plate with four spawn points of its area (0-4, as GameManager.GetNewLevelArea
	/// picks them) facing its middle, and the void under them, which respawns a tank that drives off.
	/// No stunt objects or race tracks: tank mode runs only tank battles. The multiplier widgets are
	/// the gun's: the reload bar, the bullet icon and the rapid fire mark (background and x).
	/// </summary>
	static void BuildTankBattle()
	{
		EventManager em = LevelCore();
		Vector3[] areas = { Vector3.zero, new Vector3(-400f, 0f, 0f), new Vector3(400f, 0f, 0f), new Vector3(0f, 0f, -400f), new Vector3(0f, 0f, 400f) };
		for (int a = 0; a < areas.Length; a++)
		{
			Transform level = Obj("LEVEL_" + (a + 1)).transform;
			level.position = Centre + areas[a];
			Box("Ground", level.position + Vector3.down * 0.5f, new Vector3(240f, 1f, 240f), false).transform.parent = level;
			for (int i = 0; i < 4; i++)
			{
				SpawnPoint spawn = Add<SpawnPoint>("SpawnPoint" + a + "-" + i, level);
				spawn.spawnPointArea = a;
				Vector3 dir = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward;
				spawn.transform.position = level.position + dir * -60f + Vector3.up;
				spawn.transform.rotation = Quaternion.LookRotation(dir);
			}
		}
		Box("OutOfLevel", Centre + Vector3.down * 40f, new Vector3(6000f, 10f, 6000f), true).AddComponent<DeathZone>();
		ArrowIndicator(em);
		GameGUI gui = GameObject.Find("GameGUI").GetComponent<GameGUI>();
		gui.multiplierBar.spriteName = "reload_bar";
		gui.bulletIcon.spriteName = "bullet";
		gui.multiplierBackground.spriteName = "rapidfire_background";
		gui.multiplierX.spriteName = "rapidfire_x";
	}
}
