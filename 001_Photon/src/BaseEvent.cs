using System.Collections.Generic;
using UnityEngine;

// This class handles all events. Tag, race, coins, etc. They all inherit from this class
public class BaseEvent : Photon.MonoBehaviour
{
    // Each event handles score their own way, so this is the only objective way for Event Manager to keep track of all scores.
    public float currentScore;
    public bool useTimeLimit = true;
    public float timeLeft = 120;
    /// <summary>
    /// Starts at -1 so the first SyncScore always differs from currentScore (0) and sends an
    /// initial score.
    /// </summary>
    private float prevScore = -1; //only sync score when needed
    public int singlePlayerGoal = -1;
    /// <summary>
    /// Goal, score and step stay -1 unless SetupSingleplayer runs in a one-player room.
    /// </summary>
    private int singlePlayerScore = -1;
    private int goalSPincrease = -1;
    public string singlePfailedText = "";
    float lastUpdateSent;
    private List<PhotonPlayer> peopleWeSentStartRequestsTo = new List<PhotonPlayer>();

    // This method is called every (Update), except when event is not running
    // Use this method to check stop conditions, update score, send score to event manager, etc.
    public virtual void EventUpdate()
    {

    }

    // Called every (FixedUpdate)
    public virtual void EventFixedUpdate()
    {

    }

    // This method is called before the coutdown starts
    // Use this method to  activate event stop conditions, set initial target, send gui info, etc.
    public virtual void EventStart()
    {

    }

    // This method is called when the event ends
    // Use this method to stop event, cleanup, send gui info, send score, determine winner, etc.
    public virtual void EventEnd(PhotonPlayer winner)
    {

    }

    /// <summary>
    /// EventStart runs from Awake, so subclass setup happens before Start and before the first
    /// Update.
    /// </summary>
    public void Awake()
    {
        GameManager.SP.GetPlayer().GetComponent<PlayerController>().AllowControl();//Renable player control in case you left the previous level mid event!!
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_SCORE", "Game"));
        EventStart();
    }

    /// <summary>
    /// The stored goal is clamped so it is never easier than defaultTarget. With a positive
    /// targetChange a higher score wins and the goal is at least the default. With a negative
    /// targetChange a lower time wins and the goal is at most the default.
    /// </summary>
    public void SetupSingleplayer(int defaultTarget, int targetChange, string failedText)
    {
        if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount <= 1)
        {
            singlePfailedText = failedText;
            singlePlayerGoal = PlayerPrefs.GetInt("eventSP" + GetEventName(), defaultTarget);
            if (targetChange > 0)
            {
                if (singlePlayerGoal < defaultTarget)
                    singlePlayerGoal = defaultTarget;
            }
            else
            {
                if (singlePlayerGoal > defaultTarget)
                    singlePlayerGoal = defaultTarget;
            }

            goalSPincrease = targetChange;
        }
    }

    public bool IsSingleplayer()
    {
        return singlePlayerGoal > 0;
    }

    /// <summary>
    /// The sign of goalSPincrease picks the direction: positive means reach the goal, negative
    /// means stay at or under it.
    /// </summary>
    public bool WonSingleplayer()
    {
        if (goalSPincrease > 0)
        {
            return singlePlayerScore >= singlePlayerGoal;
        }
        else
        {
            return singlePlayerScore <= singlePlayerGoal;
        }
    }

    /// <summary>
    /// Score is stored before the single-player check so WonSingleplayer can be asked later.
    /// Collect example with goal 150 and step 25: a win stores 175. A loss stores 75, which the
    /// next setup raises back to 150.
    /// </summary>
    public void CheckSPWin(int score)
    {
        singlePlayerScore = score;
        if (!IsSingleplayer())
            return;
        if (WonSingleplayer())
            PlayerPrefs.SetInt("eventSP" + GetEventName(), singlePlayerGoal + goalSPincrease); //INCREASE each time
        else
            PlayerPrefs.SetInt("eventSP" + GetEventName(), singlePlayerGoal - (goalSPincrease * 3)); //LOWER
    }

    /// <summary>
    /// The key comes from the runtime type, so each event keeps its own stored goal. Renaming a
    /// class starts it again from the default.
    /// </summary>
    public string GetEventName()
    {
        return GetType().ToString();
    }

    /// <summary>
    /// Non-master clients raise this property so the master knows to send them the start RPC.
    /// RemoveStartRequestFlag sets it to null to delete it.
    /// </summary>
    public void TriggerStartRequestFlag()
    {
        ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
        h["requestStartRPC"] = true;
        if (PhotonNetwork.connected)
            PhotonNetwork.SetPlayerCustomProperties(h);
    }

    public void RemoveStartRequestFlag()
    {
        ExitGames.Client.Photon.Hashtable h = new ExitGames.Client.Photon.Hashtable();
        h["requestStartRPC"] = null;
        if (PhotonNetwork.connected)
            PhotonNetwork.SetPlayerCustomProperties(h);
    }

    /// <summary>
    /// Only the master answers, at most once per player for this event instance, because the list
    /// is never cleared.
    /// </summary>
    public bool CheckSendStartRequest(PhotonPlayer player)
    {
        if (PhotonNetwork.isMasterClient && !peopleWeSentStartRequestsTo.Contains(player))
        {
            if (player.customProperties["requestStartRPC"] != null)
            {
                peopleWeSentStartRequestsTo.Add(player);
                return true;
            }
        }
        return false;
    }

    // We handle sync here and throughout the event so child classes can just focus on setting
    // currentScore = x
    // makes in event updates much easier
    void Update()
    {
        EventUpdate();
        if (useTimeLimit)
        {
            // At zero, EventEnd(null) runs once, then disabling the component stops further
            // Updates.
            timeLeft -= Time.deltaTime;
                if (timeLeft <= 0)
                {
                    timeLeft = 0;
                    EventEnd(null);
                    enabled = false;
                }
        }

        SyncScore();
    }

    void FixedUpdate()
    {
        EventFixedUpdate();
    }

    public void SyncScore()
    {
        if (prevScore != currentScore) //if we need to update the score
        {
            // Limits sends to one per 0.25 s. A change made inside that window is still sent
            // later, because prevScore keeps differing.
            if (Time.time - lastUpdateSent > 0.25f) //dont send if we just sent a score
            {
                // A positive GetMaxScore caps accepted scores; anything above it is reset to 0
                // before sending.
                if (GetMaxScore() > 0 && currentScore > GetMaxScore()) //CHEAT DETECTED ANOYING
                {
                    Debug.LogError("Cheat detected" + currentScore + " reset to 0 in " + GetEventName());
                    currentScore = 0;
                }

                prevScore = currentScore;
                lastUpdateSent = Time.time;
                PhotonNetwork.SetPlayerCustomProperties(
                    new ExitGames.Client.Photon.Hashtable { { "score", currentScore } });
            }
        }
    }


    // Called when player enters play area. this method should return any vector3 world
    // target, called by Indicator script
    public virtual Vector3 GetIndicatorTarget()
    {
        return Vector3.zero;
    }

    // Custom score formats, such as time or team color
    public virtual string FormatScore(float score)
    {
        // Whole numbers show no decimals. For example 12 gives "12" and 12.5 gives "12.50". N0
        // also adds culture group separators.
        if (score == Mathf.Floor(score))
            return score.ToString("N0");
        return score.ToString("N2");
    }

    // Override this method for events to give money for certain score if diffuiocutl
    public virtual int GetPlayerReward()
    {
        return 0;
    }

    public virtual int GetMaxScore()
    {
        return 0;
    }
}
