using UnityEngine;

// Tank battle: the score counts kills; the battle ends on its time or when someone reaches
// scoreToWin. The end shows the battle scoreboard with the battle XP the player gained.
public class Event_TankBattle : BaseEvent
{
	public float scoreToWin = 20;

	public int statsCashBegin;
	public int statsKillstreaks;
	public int statsMultikills;
	public int statsStreakenders;
	public int statsRevenges;
	public int statsComebacks;
	public int statsSuicides;
	public int statsInAirKills;
	public int statsLongshots;

	public override void EventStart()
	{
		statsCashBegin = PlayerManager.SP.GetCash();

		ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable();
		props["kills"] = 0;
		props["deaths"] = 0;
		PhotonNetwork.SetPlayerCustomProperties(props);
	}

	public override void EventUpdate()
	{
		EventGUI.SP.SetEventText(Language.Get("TANKBATTLE_EVENT", "TankBattle") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);

		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			object score = player.customProperties["score"];
			if (score != null && (float)score >= scoreToWin)
			{
				EventEnd(player);
				enabled = false;
				return;
			}
		}
	}

	public override void EventEnd(PhotonPlayer winner)
	{
		EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));

		PlayerManager.SP.totalTankScore += (int)currentScore;
		EventGUI.SP.startLevel = PlayerManager.SP.GetPlayerBattleLevelFloat();
		PlayerManager.SP.battleXP += 100 * ((int)currentScore + 1);
		EventGUI.SP.endLevel = PlayerManager.SP.GetPlayerBattleLevelFloat();
		EventGUI.SP.EnableTankBattleScoreboard(true);

		// EventManager.GiveRewards counts a win only for a player with a score.
		AudioManager.SP.PlaySound(EventManager.SP.ranking == 1 && currentScore > 0 ? "eventwon" : "event-done");
	}

	public override int GetPlayerReward()
	{
		// 250$ a kill. Without a kill EventManager gives no reward at all (a score of 0 forfeits).
		return 250 * (int)currentScore;
	}
}
