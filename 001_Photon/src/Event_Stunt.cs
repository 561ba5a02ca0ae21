using UnityEngine;

// Stunt event: the score is the stunt points the player makes while it runs. When the time is up
// the final score decides the ranking and the reward, as in the other events.
public class Event_Stunt : BaseEvent
{
	protected string titleKey = "EVENT_STUNT";

	VehicleStunting stunting;
	int stuntScoreAtStart;
	float scoreOfEarlierCars;

	public override void EventStart()
	{
		timeLeft = 120;
		currentScore = 0;
		SetupSingleplayer(5000, 500, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));
	}

	public override void EventUpdate()
	{
		UpdateScore();

		string text = Language.Get(titleKey, "Game") + " ";
		if (IsSingleplayer())
		{
			text += FormatScore(currentScore) + "/" + singlePlayerGoal + " ";
		}
		EventGUI.SP.SetEventText(text + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
	}

	/// <summary>
	/// Counts the car's stunt points (the unpaid sequence included) since the event started. A
	/// respawned car starts from 0, so the points of the earlier car are kept.
	/// </summary>
	protected virtual void UpdateScore()
	{
		GameObject player = GameManager.SP.GetPlayer();
		VehicleStunting now = player != null ? player.GetComponent<VehicleStunting>() : null;
		if (now != stunting)
		{
			scoreOfEarlierCars = currentScore;
			stunting = now;
			stuntScoreAtStart = now != null ? now.GetRealtimeScore() : 0;
		}
		if (stunting != null)
		{
			currentScore = scoreOfEarlierCars + Mathf.Max(0, stunting.GetRealtimeScore() - stuntScoreAtStart);
		}
	}

	public override void EventEnd(PhotonPlayer winner)
	{
		CheckSPWin((int)currentScore);

		EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
		EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE", "Game") + ": " + FormatScore(currentScore), -1);

		if (EventManager.SP.ranking == 1 && (!IsSingleplayer() || WonSingleplayer()))
			AudioManager.SP.PlaySound("eventwon");
		else
			AudioManager.SP.PlaySound("event-done");
	}

	public override int GetPlayerReward()
	{
		// Increments of 500$ per 1000 points.
		return ((int)currentScore / 1000) * 500;
	}

	public override int GetMaxScore()
	{
		// Above this the scoreboard shows -0 and SyncScore resets the score to 0.
		return 1000000;
	}
}
