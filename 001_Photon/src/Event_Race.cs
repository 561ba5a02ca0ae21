/*
 * Runs a checkpoint race whose score encodes both progress and result. While racing, currentScore
 * is the number of checkpoints passed plus the fraction of the current leg covered. A finish sets
 * it to 10000 minus the race time, and a timeout sets it to 4500. EventUpdate reads every player's
 * synced score to shorten the timeout after the first finish, and ends the event once all players
 * have finished or timed out. CheckpointEnter moves along the track in the direction chosen by
 * selectedRaceTrack and detects the finish.
 */
using UnityEngine;

public class Event_Race : BaseEvent
{
    /// <summary>
    /// Overall race timeout in seconds, shortened after the first finish.
    /// </summary>
    private float timeOutDuration = 180;

    public bool finished = false;
    public float raceTime;

    private int currentCheckpoint;
    public RaceCheckpoint firstCheckpoint;
    public RaceCheckpoint prevCheckpoint;
    public RaceCheckpoint nextCheckpoint;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_FINISH", "Game"));
        firstCheckpoint = EventManager.SP.GetRaceFirstCheckpoint();
        firstCheckpoint.SetAllColors(0);

        prevCheckpoint = firstCheckpoint;
        // A positive selectedRaceTrack runs the track along the nextCheckpoint links; otherwise
        // the race follows the prevCheckpoint links.
        if (EventManager.SP.selectedRaceTrack > 0)
            nextCheckpoint = prevCheckpoint.nextCheckpoint;
        else
            nextCheckpoint = prevCheckpoint.prevCheckpoint;

        prevCheckpoint.SetColor(-1);
        nextCheckpoint.SetColor(1);

        SetupSingleplayer(180, -5, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));

        // In singleplayer the race runs against a stored time limit that starts at 180 s.
        // Otherwise BaseEvent's countdown is off, and only the race timeout applies.
        if (IsSingleplayer())
            timeLeft = singlePlayerGoal;
        else
            useTimeLimit = false;
    }

    public override void EventUpdate()
    {
        if (!finished)
        {
            float oldtime = raceTime;
            raceTime += Time.deltaTime;

            if (IsSingleplayer())
                EventGUI.SP.SetEventText(Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
            else
                EventGUI.SP.SetEventText(Language.Get("TIME", "Game") + ": ", (int)raceTime);

            var fromP1P =             GameManager.SP.GetPlayer().transform.position - prevCheckpoint.transform.position;
            var fromP1P2 = nextCheckpoint.transform.position - prevCheckpoint.transform.position;
            var dist1_2 = fromP1P2.magnitude;
            var dir_p1p2 = fromP1P2.normalized;
            // Fraction of the current leg covered: halfway from checkpoint 3 to checkpoint 4 gives
            // 0.5, so the score is 3.5.
            var proj = Vector3.Dot(fromP1P, dir_p1p2) / dist1_2;

            // Clamping stops a player far off the leg from moving the score by more than 3
            // checkpoints either way.
            proj = Mathf.Clamp(proj, -3, 3);

            currentScore = currentCheckpoint + proj;
            
            float eventCutoff = 20f;
            foreach (PhotonPlayer pp in PhotonNetwork.playerList)
            {
                if (pp.customProperties["score"] != null)
                {
                    // Scores above 5000 are finishes, so 10000 minus the score is that player's
                    // time.
                    if ((float) pp.customProperties["score"] > 5000)
                    {
                        float p1finishTime = 10000f - (float) pp.customProperties["score"];

                        // For example, a first finish at 95 s (score 9905) cuts the timeout to 115
                        // s; later finishes can only shorten it further.
                        if (p1finishTime + eventCutoff < timeOutDuration)
                        {
                            timeOutDuration = p1finishTime + eventCutoff;
                        }
                    }
                }
            }


            // Fires once, on the frame the race time crosses 10 s before the timeout.
            if (oldtime < timeOutDuration - 10 && raceTime >= timeOutDuration - 10)
                EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_HURRYUP", "Game"), -1);

            if (raceTime > timeOutDuration) //timeout 3 mimutes
            {
                // 4500 lies between 4000 and 5000, the range FormatScore shows as not finished.
                currentScore = 4500; //timeOut
                finished = true;
                nextCheckpoint = null;
                firstCheckpoint.SetAllColors(-1);
            }
        }
        else
        {
            bool eventOver = true;

            foreach (PhotonPlayer pp in PhotonNetwork.playerList)
            {
                if (pp.customProperties["score"] != null)
                {
                    // Any player still under 4000 is still racing; players with no score yet are
                    // not waited for.
                    if ((float)pp.customProperties["score"] < 4000)
                    {
                        eventOver = false;
                    }
                }
                
            }

            if (eventOver)
            {
                EventEnd(null);
            }
        }
    }


    public override void EventEnd(PhotonPlayer winner)
    {
        // Whole seconds compared against the singleplayer limit: finishing within it stores limit
        // - 5, otherwise limit + 15.
        CheckSPWin((int)raceTime);
        enabled = false;
        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        if (EventManager.SP.ranking == 1) //we won!
        {
            if(!IsSingleplayer() || WonSingleplayer())
                AudioManager.SP.PlaySound("eventwon");
            else
                AudioManager.SP.PlaySound("event-done");
        }
        else
            AudioManager.SP.PlaySound("event-done");

        firstCheckpoint.SetAllColors(-1);
    }

    public void CheckpointEnter(RaceCheckpoint checkpoint)
    {
        if (checkpoint == nextCheckpoint)
        {
            nextCheckpoint.SetColor(-1);
            // Reaching the first checkpoint again completes the lap.
            if (nextCheckpoint.firstCheckpoint)
            {
                EventManager.SP.StopEventMusic();
                EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINISHTIME", "Game") + ": " + raceTime.ToString("N2"), -1);
                // For example, a time of 94.5 s gives 9905.5.
                currentScore = 10000 - raceTime;
                finished = true;
                nextCheckpoint = null;
            }
            else
            {
                currentCheckpoint++;
                prevCheckpoint = nextCheckpoint;
                if (EventManager.SP.selectedRaceTrack > 0)
                    nextCheckpoint = prevCheckpoint.nextCheckpoint;
                else
                    nextCheckpoint = prevCheckpoint.prevCheckpoint;
                nextCheckpoint.SetColor(1);
                if (nextCheckpoint.firstCheckpoint)
                {
                    // When the finish checkpoint is next, it gets color value 2 instead of 1.
                    nextCheckpoint.SetColor(2);
                }
                AudioManager.SP.PlaySound("checkpoint");
            }
        }
    }

    public override Vector3 GetIndicatorTarget()
    {
        if (enabled && !finished && nextCheckpoint)
            return nextCheckpoint.transform.position;
        return Vector3.zero;
    }

    public override string FormatScore(float score)
    {
        // For example, 3.5 shows nothing, 4500 shows not finished, and 9905.5 shows 94.50.
        if (score < 4000)
        {
            return ""; //race still in progress
        }
        else if (score < 5000)
        {
            return Language.Get("EVENT_NOFINISH", "Game"); // player did not complete event
        }
        return (10000 - score).ToString("N2");
    }

    public override int GetPlayerReward()
    {
        if (currentScore > 5000)
        {
            int time = (int) (10000 - currentScore);
            // For example, 42 s gives (14 - 8) × 1000 = 6000 and 69 s gives 1000; 70 s or more
            // gives nothing.
            if(time < 70)
                return (14 - (time/5))*1000;
        }
        return 0;
    }

    public override int GetMaxScore()
    {
        return 100000;
    }
}
