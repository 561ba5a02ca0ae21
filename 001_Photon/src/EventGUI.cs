/*
 * Drives the in-game HUD: a queue of pop-up feedback texts, a timed announcement box, the event
 * text with a trailing number, a two-line special message, and two scoreboards. The general
 * scoreboard slides on and off screen. The tank-battle scoreboard swaps in for it and animates a
 * level progress bar. Awake must run before anything else because it caches the announcement
 * background sprite and the event text scale that later calls rely on. The two Update methods take
 * parallel player and ranking arrays and write one text line per player into each column label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventGUI : MonoBehaviour
{
	/// <summary>
	/// Single instance set in Awake, used by other classes to reach this HUD.
	/// </summary>
	public static EventGUI SP;
	
	public UILabel feedbackText;
	
	public GameObject scoreboardParent;
	public UILabel scoreboardPlayerTabText;
	public UILabel scoreboardScoreTabText;
	public UILabel scoreboardPlayers;
	public UILabel scoreboardScore;
    public UILabel scoreboardRankings;

	public UILabel infoMessageText;
	public GameObject infoMessageBackgroundGO;
	UISprite infoMessageBackground;
	
	public UISprite specialMessageBackground;
	public UILabel specialMessageTopText;
	public UILabel specialMessageBotText;
	
	public UILabel eventText;
	public UILabel eventTextNumber;
    bool scoreBoardShown = false;

    public Transform[] scoreboardDisablers;

	Vector3 orginalEventScale;
	
	/// <summary>
	/// Queue of pending feedback texts; the entry at index 0 is the one on screen and is removed
	/// only after it has shrunk away.
	/// </summary>
	List<FeedbackText> feedbackList = new List<FeedbackText>();
	
	public class FeedbackText
	{
		public string text;
		public Color color;
		public float showTime;
	}
	
	void Awake()
	{
		SP = this;
		// Kept at zero scale so the label is invisible until FeedbackRoutine grows it.
		feedbackText.transform.localScale = Vector3.zero;

		infoMessageBackground = infoMessageBackgroundGO.transform.GetComponentInChildren<UISprite>();
		
		specialMessageBackground.gameObject.SetActive(false);
		specialMessageTopText.gameObject.SetActive(false);
		specialMessageBotText.gameObject.SetActive(false);
		
		// Captured once so SetEventText can restore the label to its designed size whenever the
		// message changes.
		orginalEventScale = eventText.transform.localScale;

        if (!GameUtils.IsWeb())
        {
            MobilePromo.gameObject.SetActive(false);
            extraStats.gameObject.SetActive(true);
        }
        else
        {
            MobilePromo.gameObject.SetActive(true);
            extraStats.gameObject.SetActive(false);
        }

		// set infobox width relative to screen resolution
		float textWidth = 1536f * ((float)Screen.width / (float)Screen.height) - 1000;
		eventText.lineWidth = (int)textWidth;
	}
	
	void Start()
	{
		// An empty message fades the announcement background to alpha 0, which also disables it,
		// so the box starts hidden.
		SetEventAnnouncement("", -1.0f);
	}
	
	public void ShowFeedback(string text)
	{
		// Defaults to black text held for one second, about 1.5 s on screen including the 0.25 s
		// grow and shrink.
		ShowFeedback(text, Color.black, 1.0f);
	}
	
	public void ShowFeedback(string text, Color color, float textShowTime)
	{
		FeedbackText ft = new FeedbackText();
		ft.text = text;
		ft.color = color;
		ft.showTime = textShowTime;
		feedbackList.Add(ft);
		
		// The coroutine is started only when the list goes from empty to one entry; while an entry
		// is showing, the count is at least 1, so later calls just queue and the running loop
		// picks them up.
		if (feedbackList.Count == 1)
		{
			StartCoroutine(FeedbackRoutine());
		}
	}

    public void AnimateProgressbar()
    {
        StartCoroutine(Do());
    }

    /// <summary>
    /// Progress in whole levels plus a fraction; Do advances startLevel toward endLevel, so both
    /// must be set before AnimateProgressbar.
    /// </summary>
    public float startLevel;
    public float endLevel;
    public UISlider playerLevelBar;
    public UILabel playerLevel;
    public UILabel playerLevelNext;

    public UILabel extraStats1;
    public UILabel extraStats2;
    public UILabel extraStats3;
    public UILabel extraStats4;

    public Transform extraStats;
    public Transform MobilePromo;


    IEnumerator Do()
    {
        yield return new WaitForSeconds(1f);

        if (PlayerManager.SP.enableSFX)
            GetComponent<AudioSource>().Play();

        // Steps of 0.005 per frame-limited wait; from 2.98 to 3.2 that is about 44 steps.
        while (startLevel <= endLevel)
        {
            var levelup = startLevel;
            startLevel += .005f;
            yield return new WaitForSeconds(.001f);
            // Only the fractional part drives the bar, so it wraps to empty at each whole level.
            playerLevelBar.sliderValue = startLevel % 1;

            // Pitch rises each step for a climbing ticker effect and is reset to 1 after the loop.
            GetComponent<AudioSource>().pitch += .001f;

            float l = Mathf.Floor(startLevel);
            playerLevel.text = "" + l;
            playerLevelNext.text = "" + (l + 1);

            // The fraction drops when a whole level is crossed: going from 2.998 to 3.003, 0.003 <
            // 0.998, so the level-up sound plays once at that step.
            if (startLevel % 1 < levelup % 1)
                AudioManager.SP.PlaySound("lvl-up");
        }
        GetComponent<AudioSource>().Stop();
        if (PlayerManager.SP.enableSFX)
            GetComponent<AudioSource>().PlayOneShot(tickerStop);

        GetComponent<AudioSource>().pitch = 1;
    }

    public AudioClip tickerStop;

	IEnumerator FeedbackRoutine()
	{
		while (feedbackList.Count != 0)
		{
			AudioManager.SP.PlaySound("whoosh");
			FeedbackText curText = feedbackList[0];
			
			float showTime = curText.showTime;
			
			feedbackText.color = curText.color;
			feedbackText.text = curText.text;
            feedbackText.transform.localScale = Vector3.one * .0001f;
			float fadeInTime = 0.25f;
							
			// start animation

            TweenScale.Begin(feedbackText.gameObject, fadeInTime, Vector3.one * 75).method = UITweener.Method.EaseOut;

			yield return new WaitForSeconds(fadeInTime + showTime);

            TweenScale.Begin(feedbackText.gameObject, fadeInTime, Vector3.one * .0001f).method = UITweener.Method.EaseIn;
			
			yield return new WaitForSeconds(fadeInTime);
			
			// Removed only now, after the shrink, so a ShowFeedback call during display still sees
			// a count above 1 and doesn't start a second routine.
			feedbackList.Remove(curText);
		}
	}
	
	public void EnableScoreboard(bool show)
	{
        // Tweens only on a real state change, so repeated calls with the same value don't restart
        // the slide.
        if (show != scoreBoardShown)
        {
            scoreBoardShown = show;

            // Shown means slid to x = 0; hidden means slid 750 units to the left.
            Vector3 v = show ? Vector3.zero : new Vector3(-750.0f, 0.0f, 0.0f);
            TweenPosition.Begin(scoreboardParent, 0.5f, v).method = UITweener.Method.EaseOut;
        }
	}

    public GameObject TBSB_Parent;
    public UILabel TBSB_Players;
    public UILabel TBSB_Score;
    public UILabel TBSB_Kills;
    public UILabel TBSB_Deaths;
    public UILabel TBSB_Wins;
    public UILabel TBSB_Rankings;

    /// <summary>
    /// Swaps the regular scoreboard for the tank-battle one and sets GameGUI.showingMenu, which the
    /// GUIUtils popup handlers read to choose the input map.
    /// </summary>
    public void EnableTankBattleScoreboard(bool show)
    {
        if (show)
        {
            // The bar starts from the current fraction before Do animates it upward after its
            // one-second wait.
            playerLevelBar.sliderValue = startLevel % 1;

            AnimateProgressbar();
        }

        showingTankScoreboard = show;

        TBSB_Parent.SetActive(show);
        
        EnableScoreboard(!show);

        foreach (Transform t in scoreboardDisablers)
            t.gameObject.SetActive(!show);

        if (GameUtils.IsMobile())
        {            
            GameGUI.SP.mobileButtons.gameObject.SetActive(!show);

            if (!show)
                MobileGUI.SP.OnDisable();
        }

        GameGUI.showingMenu = show;
    }
	
	public void SetScoreTabText(string text)
	{
		scoreboardScoreTabText.text = text + ":";
	}

    public bool showingTankScoreboard = false;

	// format scoreboard into strings
    public void UpdateTankBattleScoreboard(PhotonPlayer[] players, int[] rankings)
    {
        // generate strings
        string playersString = "";
        string scoreString = "";
        string rankingString = "";

        string kills = "";
        string deaths = "";
        string wins = "";

        for (int i = 0; i < players.Length; i++)
        {
            PhotonPlayer player = players[i];

            string master = "";
            if (Application.isEditor)
                master = player.isMasterClient ? " (MC)" : "";

            // Local player in green, others in white; "[-]" closes the color tag.
            string color = player.isLocal ? "[80FF80]" : "[FFFFFF]";

            playersString += color + GameManager.SP.GetName(player) + master + "[-]\n";
            if (rankings[i] == 0)
            {
                scoreString += "\n";
            }
            else
            {
                // The "score" property is read as a float and rounded down for display.
                scoreString += color + Mathf.Floor((float)player.customProperties["score"]) + "\n[-]";
            }

            string ranking = rankings[i] == 0 ? "-" : rankings[i].ToString();
            rankingString += ranking + "\n";

            // Missing kills, deaths or wins still add a blank line so later rows stay aligned.
            if (player.customProperties["kills"] != null)
            {
                kills += color + (int)player.customProperties["kills"] + "\n[-]";
            }
            else
            {
                kills += "\n";
            }

            if (player.customProperties["deaths"] != null)
            {
                deaths += color + (int)player.customProperties["deaths"] + "\n[-]";
            }
            else
            {
                deaths += "\n";
            }

            if (player.customProperties["totalwins"] != null)
            {
                wins += color + (float)player.customProperties["totalwins"] + "\n[-]";
            }
            else
            {
                wins += "\n";
            }
        }
        TBSB_Players.text = playersString;
        TBSB_Rankings.text = rankingString;
        TBSB_Score.text = scoreString;
        TBSB_Kills.text = kills;
        TBSB_Deaths.text = deaths;
        TBSB_Wins.text = wins;

        

        // The level labels are refreshed from startLevel so they match the bar before Do starts.
        var level = Mathf.Floor(startLevel);
        playerLevel.text = "" + level;
        playerLevelNext.text = "" + (level + 1);

        // The type must match Event_TankBattle exactly; a subclass instance fails this check and
        // the extra stats are left unchanged.
        if (EventManager.SP.currentEvent && EventManager.SP.currentEvent.GetType() == typeof(Event_TankBattle))
        {
            var e = (Event_TankBattle)EventManager.SP.currentEvent;

            extraStats1.text = Language.Get("STAT_TOTALCASH", "MainMenu") + "\n" + 
                Language.Get("TANKBATTLE_KILLSTREAK", "TankBattle") + "\n" + 
                Language.Get("TANKBATTLE_MULTIKILL", "TankBattle") + "\n" + 
                Language.Get("TANK_STATS_STREAK", "TankBattle") + "\n" + 
                Language.Get("TANKBATTLE_REVENGE", "TankBattle") + "\n" + 
                Language.Get("TANKBATTLE_COMEBACK", "TankBattle");

            // Cash earned this event is current cash minus the amount recorded in statsCashBegin;
            // the values line up row by row with the captions in extraStats1.
            extraStats2.text = (PlayerManager.SP.GetCash() - e.statsCashBegin) + "\n" +
                e.statsKillstreaks + "\n" + 
                e.statsMultikills + "\n" +
                e.statsStreakenders + "\n" +
                e.statsRevenges + "\n" +
                e.statsComebacks;

            extraStats3.text = Language.Get("TANK_STATS_WIN", "TankBattle") + "\n" +
                Language.Get("TANKBATTLE_KILLS", "TankBattle") + "\n" +
                Language.Get("TANKBATTLE_DEATHS", "TankBattle") + "\n" +
                Language.Get("TANKBATTLE_SUICIDE", "TankBattle") + "\n" +
                Language.Get("TANKBATTLE_AIRSHOT", "TankBattle") + "\n" +
                Language.Get("TANK_STATS_LONGSHOT", "TankBattle");

            // Kills and deaths come from the local player's network properties rather than from
            // the event's own counters.
            extraStats4.text = e.GetPlayerReward() + "\n" + PhotonNetwork.player.customProperties["kills"] + "\n" +
                PhotonNetwork.player.customProperties["deaths"] + "\n" + e.statsSuicides + "\n" +
                e.statsInAirKills + "\n" + e.statsLongshots;
        }
    }
	
	// format scoreboard into strings
	public void UpdateScoreboard(PhotonPlayer[] players, int[] rankings)
	{
		// check if match is competitive
		bool competitiveMatch = (EventManager.SP.currentEvent == null);
		
		// generate strings
        string playersString = "";
        string scoreString = "";
        string rankingString = "";

        for (int i = 0; i < players.Length; i++)
        {
            PhotonPlayer player = players[i];

            string master = "";
            if (Application.isEditor)
                master = player.isMasterClient ? " (MC)" : "";

            string color = player.isLocal ? "[80FF80]" : "[FFFFFF]";
            // The player named by markPlayerAsYellow overrides the local/remote color.
            if (EventManager.SP.markPlayerAsYellow == player)
                color = "[ff4500]";

            // level
            int plevel = 1;
            if (GameUtils.IsInTankMode())
            {
                if (player.customProperties.ContainsKey("blevel"))
                    plevel = (int)player.customProperties["blevel"];
            }
            else
            {
                if (player.customProperties.ContainsKey("plevel"))
                    plevel = (int)player.customProperties["plevel"];
            }

            playersString += color + GameManager.SP.GetName(player) + master + "[-]\n";
            if (rankings[i] == 0)
            {
                scoreString += "\n";
            }
            else if (competitiveMatch)
            {
                scoreString += color + (float)player.customProperties["totalwins"] + "\n[-]";
            }
            else
            {
                float score = (float)player.customProperties["score"];
                // A score above the event's maximum is shown as "-0" instead of being formatted.
                if (score > EventManager.SP.currentEvent.GetMaxScore())
                    scoreString += color + "-0" + "\n[-]";
                else
                    scoreString += color + EventManager.SP.currentEvent.FormatScore(score) + "\n[-]";
            }


            // The rankings label column receives the player level, not the ranking value; rankings
            // only decides whether a score is shown.
            rankingString += plevel + "\n";
        }
		
		// show offline mode string
		if (PlatformQualitySettings.mayConnect)
        {
            // The disconnected notice is added as an extra line under the names, and only when
            // connecting is allowed on this platform.
            if (PhotonNetwork.offlineMode || !PhotonNetwork.connected)
			    playersString += "[BDBDBD]" + Language.Get("MENU_CONNECT_DISC", "Game") + "[-]\n";
        }

        scoreboardRankings.text = rankingString;

        // set behind text
		scoreboardPlayers.text = playersString;

        float padding = 25f;

		// Printed sizes are in font units, so they are scaled by the label's x scale to get local
		// units.
		Vector2 playersSize = scoreboardPlayers.font.CalculatePrintedSize(playersString, true, UIFont.SymbolStyle.Uncolored) * scoreboardPlayers.transform.localScale.x;
		Vector2 playerSize = scoreboardPlayerTabText.font.CalculatePrintedSize(scoreboardPlayerTabText.text, true, UIFont.SymbolStyle.Uncolored) * scoreboardPlayerTabText.transform.localScale.x;
		
		float playersPos = scoreboardPlayers.transform.localPosition.x + playersSize.x + padding;
		float playersPos2 = scoreboardPlayerTabText.transform.localPosition.x + playerSize.x + padding;	

        // The score column starts right of whichever is wider, the names or the header, plus 25
        // units of padding.
        float pos = Mathf.Max(playersPos, playersPos2);

        scoreboardScore.transform.localPosition = new Vector3(pos, scoreboardScore.transform.localPosition.y, scoreboardScore.transform.localPosition.z);
        scoreboardScoreTabText.transform.localPosition = new Vector3(pos, scoreboardScoreTabText.transform.localPosition.y, scoreboardScoreTabText.transform.localPosition.z);

        // set number
        scoreboardScore.text = scoreString;
	}
		
	/// <summary>
	/// A delay of 0 or less keeps the message until it is replaced or cleared.
	/// </summary>
	public void SetEventAnnouncement(string infoMessage, float delayToRemove = -1.0f)
	{
		infoMessageText.text = infoMessage;

		if (infoMessage == "")
		{			
            GUIUtils.AlphaTween(infoMessageBackground, 0.0f, 0.5f, UITweener.Method.EaseIn);
		}
		else
		{
			// Fades in only when the background was off, so changing the text of a visible box
			// doesn't restart the fade.
			if (!infoMessageBackground.enabled)
            {
                infoMessageBackground.enabled = true;

                GUIUtils.AlphaTween(infoMessageBackground, 1.0f, 0.5f, UITweener.Method.EaseOut);
            }
		}
		
		// Both the stop and the start use the string form, since Unity's StopCoroutine by name
		// only stops coroutines started by name; this cancels any earlier timed removal.
		StopCoroutine("RemoveAnnouncement");
		if (delayToRemove > 0.0f)
			StartCoroutine("RemoveAnnouncement", delayToRemove);
	}
	
	public IEnumerator RemoveAnnouncement(float duration)
	{
		yield return new WaitForSeconds(duration);
		SetEventAnnouncement("", -1.0f);
	}
	
	public void SetEventText(string infoMessage)
	{
		SetEventText(infoMessage, "");
	}
	
	public void SetEventText(string infoMessage, int quickChangingNumberAtTheEnd)
	{
		// The integer is turned into text by GameUtils.MinSecFormat before display.
		SetEventText(infoMessage, GameUtils.MinSecFormat(quickChangingNumberAtTheEnd));
	}
	
	public void SetEventText(string infoMessage, string quickChangingNumberAtTheEnd)
	{
		// The scale is reset only when the text changes, so repeated calls with the same message
		// keep the label's current scale.
		if (infoMessage != eventText.text)
			eventText.transform.localScale = orginalEventScale;
		
		eventText.text = infoMessage;
		eventTextNumber.text = quickChangingNumberAtTheEnd;
		eventTextNumber.transform.localScale = eventText.transform.localScale;
		
		// Width in local units, found by multiplying the printed width by the label's x scale.
		float width = eventText.font.CalculatePrintedSize(infoMessage, true, UIFont.SymbolStyle.Uncolored).x * eventText.transform.localScale.x;
		// The number label is placed half that width to the right of the message's position and
		// shares its scale.
		eventTextNumber.transform.localPosition = eventText.transform.localPosition + new Vector3(width * 0.5f, 0.0f, 0.0f);	
	}
	
	public void ShowSpecialMessage(string topText, string botText, float textShowTime)
	{
		specialMessageTopText.text = topText;
		specialMessageBotText.text = botText;
		
		// Restarting cancels the previous timing, so only the latest call shrinks the labels.
		StopCoroutine("SpecialMessageRoutine");
		StartCoroutine("SpecialMessageRoutine", textShowTime);	
	}
	
	/// <summary>
	/// Shows the special-message background and grows its two labels as FeedbackRoutine grows
	/// feedbackText, then shrinks the labels and hides the message again.
	/// </summary>
	IEnumerator SpecialMessageRoutine(float textShowTime)
	{
		specialMessageBackground.gameObject.SetActive(true);
		specialMessageTopText.gameObject.SetActive(true);
		specialMessageBotText.gameObject.SetActive(true);
		// Both labels start at zero scale so the grow tween starts from nothing.
		specialMessageTopText.transform.localScale = Vector3.zero;
		specialMessageBotText.transform.localScale = Vector3.zero;

		float fadeInTime = 0.25f;
							
		// start animation

        TweenScale.Begin(specialMessageTopText.gameObject, fadeInTime, Vector3.one * 75).method = UITweener.Method.EaseOut;
        TweenScale.Begin(specialMessageBotText.gameObject, fadeInTime, Vector3.one * 75).method = UITweener.Method.EaseOut;

		yield return new WaitForSeconds(fadeInTime + textShowTime);
		
        TweenScale.Begin(specialMessageTopText.gameObject, fadeInTime, Vector3.one * .001f).method = UITweener.Method.EaseIn;
        TweenScale.Begin(specialMessageBotText.gameObject, fadeInTime, Vector3.one * .001f).method = UITweener.Method.EaseIn;

		yield return new WaitForSeconds(fadeInTime);
		// The message objects are deactivated only after the shrink tween has had fadeInTime to
		// finish.
		specialMessageBackground.gameObject.SetActive(false);
		specialMessageTopText.gameObject.SetActive(false);
		specialMessageBotText.gameObject.SetActive(false);
	}
}
