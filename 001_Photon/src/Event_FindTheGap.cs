/*
 * Races all players to fall through one gap picked from the level's GapTrigger objects. The master
 * seeds a random pick and sends SelectGap to itself. It answers each other player's start-request
 * flag with the same seed, so every client colors the same target. When the local player falls
 * through it, GapHit reports to the master, and the master's GameOver relays the winner to
 * everyone. Each client then adds 1000 to its own score if it won and ends the event; timer counts
 * elapsed time for the singleplayer result and the reward.
 */
using UnityEngine;

public class Event_FindTheGap : BaseEvent
{
    GapTrigger targetTrigger;
    Color origColor;
    float timer;
    private int seedToUse;

    public override void EventStart()
    {
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_FINDTHEGAP", "Game"));
        timeLeft = 180;
        if (PhotonNetwork.isMasterClient)
        {
            seedToUse = Random.seed;
            photonView.RPC("SelectGap", PhotonNetwork.player, seedToUse);
        }
        else
            TriggerStartRequestFlag();

        // Here the goal is a time limit that starts at 120 s and never goes above it. Finishing
        // within it stores goal - 5, and failing stores goal + 15.
        SetupSingleplayer(120, -5, Language.Get("EVENT_LOST_SINGLEPLAYER_GAP", "Game"));

        if (IsSingleplayer())
            timeLeft = singlePlayerGoal;
    }

    [PunRPC]
    void SelectGap(int seed, PhotonMessageInfo info)
    {
        RemoveStartRequestFlag();
        Random.InitState(seed);
        GapTrigger[] array = (GapTrigger[])FindObjectsOfType(typeof(GapTrigger));
        // The same seed and the same array length give the same index on each client.
        targetTrigger = array[Random.Range(0, array.Length)];
        MeshRenderer renderer = targetTrigger.transform.GetComponentInChildren<MeshRenderer>();
        // The original color is kept so GameOver can restore it.
        origColor = renderer.material.color;
        targetTrigger.SetGapColor(LevelManager.SP.gapAsTargetColor);
    }

    //This is called when a player (possibly another player) falls through a gap
    public void GapHit(GapTrigger trigger)
    {
        if (trigger == targetTrigger)
            if (PhotonNetwork.connected)
                photonView.RPC("GameOver", PhotonTargets.MasterClient, PhotonNetwork.player);
    }

    [PunRPC]
    void GameOver(PhotonPlayer winner, PhotonMessageInfo info)
    {
        // EventEnd sets enabled to false, so only the first GameOver that arrives is acted on and
        // later reports are ignored.
        if (enabled)
        {
            if (PhotonNetwork.player == winner)
            {
                currentScore = currentScore + 1000;
                Achievements.SP.CheckAchievement(Achievement.FIND_THE_GAP, true);
            }
            // Only the master relays, so a report from any client reaches everyone once through
            // it.
            if (PhotonNetwork.isMasterClient)
                photonView.RPC("GameOver", PhotonTargets.Others, winner);
            if (targetTrigger != null)
                targetTrigger.SetGapColor(origColor);
            EventEnd(winner);
        }
    }

    public override void EventUpdate()
    {
        foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
        {
            bool doSend= CheckSendStartRequest(player);
            if (doSend)
                photonView.RPC("SelectGap", player, seedToUse);
        }


        if (IsSingleplayer())
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_GAP_SP", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
        else
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_GAP", "Game"));
        timer += Time.deltaTime;
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        // Elapsed whole seconds, compared against the singleplayer time limit.
        CheckSPWin((int)timer);
        SyncScore();
        enabled = false;
        if (targetTrigger != null)
        {
            if(LevelManager.SP.IsGapHit(targetTrigger))
                targetTrigger.SetGapColor(LevelManager.SP.gapDoneColor);
            else
                targetTrigger.SetGapColor(LevelManager.SP.gapTodoColor);
        }

        // Only the winning client gained 1000, so a score of zero means someone else found the gap
        // or time ran out.
        if (currentScore == 0)
        {
            if (winner != null)
                EventGUI.SP.SetEventAnnouncement(GameManager.SP.GetName(winner) + Language.Get("EVENT_OTHERWON", "Game"), -1);
            else
                EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_LOST", "Game"), -1);
            AudioManager.SP.PlaySound("event-done");
        }
        else
        {
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_WON", "Game"), -1);
            AudioManager.SP.PlaySound("eventwon");
        }
    }

    public override Vector3 GetIndicatorTarget()
    {
        if (enabled && targetTrigger)
            return targetTrigger.transform.position;
        return Vector3.zero;
    }

    public override string FormatScore(float score)
    {
        // A score of 0 shows nothing. Any other score, which only the winner's 1000 produces,
        // shows the winner text.
        if (score == 0)
        {
            return ""; //event still in progress
        }
        return Language.Get("EVENT_WINNER", "Game");
    }

    public override int GetPlayerReward()
    {
        int time = (int) timer;
        // For example, 23 s gives (5 - 2) × 1000 = 3000 and 49 s gives 1000; 50 s or more gives
        // nothing.
        if(time < 50)
            return (5 - (time/10))*1000;
        return 0;
    }

    public override int GetMaxScore()
    {
        return 100000;
    }
}
