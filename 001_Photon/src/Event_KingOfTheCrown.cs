/*
 * Runs a hold-the-crown round in which one player at a time carries a bomb model, and the
 * carrier's score rises by the seconds held until it reaches 60. The master picks the first
 * carrier and is the only client that accepts changes. Other clients ask it through NewTarget, and
 * it relays each accepted change to everyone else. A new carrier comes from a collision with the
 * carrier, the carrier respawning, or the carrier leaving. Each frame EventUpdate reads every
 * player's synced score and ends the event once one reaches 60, so BaseEvent's time limit is
 * switched off.
 */
using UnityEngine;

public class Event_KingOfTheCrown : BaseEvent
{
    /// <summary>
    /// Shared network time of the last accepted change, or -1 before any change.
    /// </summary>
    double targetStartTime = -1;
    private float timeNeededToWin = 60;
    GameObject bombModel;
    public PhotonPlayer currentTarget;
    float localEventStartTime;

    float rotY;
    public override void EventStart()
    {
        // Local real time at the start, used to ignore finished scores during the first five
        // seconds.
        localEventStartTime = Time.realtimeSinceStartup;
        EventGUI.SP.SetScoreTabText(Language.Get("SCORETAB_TIMELEFT", "Game"));
        currentScore = 0;
        // The round ends only on the held-time score, not on BaseEvent's countdown.
        useTimeLimit = false;
        if (PhotonNetwork.isMasterClient)
        {
            // The first carrier may be any player, the master included.
            PhotonPlayer target = PhotonNetwork.playerList[Random.Range(0, PhotonNetwork.playerList.Length)];
            // Sent to the local player so the master goes through the same NewTarget path as
            // everyone else, including the relay.
            photonView.RPC("NewTarget", PhotonNetwork.player, target);
        }
        else
        {
            TriggerStartRequestFlag();
        }
        bombModel = (GameObject) Instantiate(Resources.Load("Bomb"), Vector3.zero, Quaternion.identity);
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
    }

    void OnDisconnectedFromPhoton()
    {
        // Without a connection the master's changes cannot arrive, so the event is stopped.
        EventManager.SP.ForceEventStop();
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer disconnected)
    {
        if (disconnected == currentTarget && PhotonNetwork.isMasterClient)
        {
            // The departed holder no longer blocks the change, so the new one is taken at once.
            currentTarget = null;
            AssignRandomNewTarget(disconnected);
        }
    }

    [PunRPC]
    void NewTarget(PhotonPlayer newTarget, PhotonMessageInfo info)
    {
        // Clearing the flag ends the master's answers to this client's start request.
        RemoveStartRequestFlag();
        // Messages that arrive after EventEnd are ignored.
        if (!enabled)
            return;

        // PhotonNetwork.time is shared across clients, so the 2 s window is measured the same way
        // everywhere.
        double timeNow = PhotonNetwork.time;
        double timeDelta = timeNow - targetStartTime;

        // On the master, a change more than 2 s after the last one, or one with no holder, is
        // accepted and relayed. Within 2 s it is dropped while a holder exists, which stops
        // instant pass-backs on collision. Other clients apply whatever the master sends.
        if (PhotonNetwork.isMasterClient)
        {
            if (timeDelta > 2 || currentTarget == null)//if our game is actually running
                photonView.RPC("NewTarget", PhotonTargets.Others, newTarget);
            else //a holder exists and the last change was under 2 s ago
                return;
        }

        EventManager.SP.markPlayerAsYellow = newTarget;

        // The message depends on the role. The new carrier sees one message, and the previous
        // carrier (checked before currentTarget is replaced) sees another. Everyone else sees the
        // new carrier's name.
        if (newTarget == null)
            Debug.LogError("Error Alex, KotC event received newtarget=null");
        else if (newTarget == PhotonNetwork.player)
            EventGUI.SP.ShowFeedback(Language.Get("EVENT_YOUREIT", "Game"), Color.green, 1f);
        else if (currentTarget == PhotonNetwork.player)
            EventGUI.SP.ShowFeedback(Language.Get("EVENT_RUNAWAY", "Game"), Color.red, 1f);
        else
            EventGUI.SP.ShowFeedback("[ff4500]" + GameManager.SP.GetName(newTarget) + " " + Language.Get("EVENT_PLAYER_GOT_CROWN", "Game"), Color.white, 1f);
        currentTarget = newTarget;
        targetStartTime = PhotonNetwork.time;
    }

    public override void EventFixedUpdate()
    {
        // Before the first NewTarget arrives there is no car to carry the model.
        if (currentTarget == null)
            return;

        GameObject carOfTarget = GameManager.SP.GetCarFromPlayer(currentTarget);
        if (carOfTarget != null)
        {
            // Places the model 4 units above the car along the car's own up axis, with the car's
            // rotation.
            bombModel.transform.position = carOfTarget.transform.position + carOfTarget.transform.up*4;
            bombModel.transform.rotation = carOfTarget.transform.rotation;

            // The rotation is reset to the car's on every step, so the spin angle must accumulate:
            // 140 degrees per second, for example 70 after half a second.
            rotY += Time.deltaTime*140;

            bombModel.transform.RotateAround(bombModel.transform.position, bombModel.transform.up, rotY);
        }
        else
        {
            // When the carrier has no car, the model is moved far below the level, out of view.
            bombModel.transform.position = Vector3.down*1000;
        }
    }

    public override void EventUpdate()
    {
        foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
        {

            // Answers each late client once with the current carrier.
            bool doSend = CheckSendStartRequest(player);
            if (doSend)
                photonView.RPC("NewTarget", player, currentTarget);
        }
        if (PhotonNetwork.player == currentTarget)
        {
            // The carrier cannot boost while holding.
            GameManager.SP.GetPlayer().GetComponent<PlayerController>().disableBoost = true;
            float oldscore = currentScore;
            currentScore += Time.deltaTime;
            // Capped at 60 so the synced score stops exactly at the winning value.
            if (currentScore > timeNeededToWin)
                currentScore = timeNeededToWin;
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB_IT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (timeNeededToWin - currentScore).ToString("N2"));
            // Each countdown message fires only on the frame the remaining time crosses its mark.
            // For example, a score going from 56.98 to 57.01 drops the remaining time from 3.02 to
            // 2.99, and "3!" appears once.
            if (timeNeededToWin - oldscore > 3 && timeNeededToWin - currentScore <= 3)
                EventGUI.SP.ShowFeedback("3!", Color.red, 0.25f);
            if (timeNeededToWin - oldscore > 2 && timeNeededToWin - currentScore <= 2)
                EventGUI.SP.ShowFeedback("2!", Color.red, 0.25f);
            if (timeNeededToWin - oldscore > 1 && timeNeededToWin - currentScore <= 1)
                EventGUI.SP.ShowFeedback("1!", Color.red, 0.25f);
        }
        else
        {
            GameManager.SP.GetPlayer().GetComponent<PlayerController>().disableBoost = false;
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_BOMB_NOT_IT", "Game"));
        }

        foreach (PhotonPlayer pp in PhotonNetwork.playerList) //for each player..
        {
            if (pp.customProperties["score"] != null) //can sometimes be null
            {
                // Scores above 120 are skipped and do not count as a finish.
                if ((float) pp.customProperties["score"] >
                    GetMaxScore()) //just a bit bigger than the event countdown to trigger a new winner when timer runs out
                    continue;
                if ((float) pp.customProperties["score"] >= timeNeededToWin) //If this player has won
                {
                    // A player without an inEvent property is skipped.
                    if(pp.customProperties["inEvent"] == null)
                    {
                        Debug.LogError("ALEX..Cancelled end. king event but this player isnt even IN event");
                        continue;
                    }
                    // Finishes seen in the first 5 s after the local start are ignored.
                    if ((localEventStartTime > Time.realtimeSinceStartup - 5f)) //If game has started less than 5 seconds ago
                        continue;
                    EventEnd(null); //Event is over
                }
            }
        }
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        // Boost is restored for the local player, if that player still exists, whoever carried at
        // the end.
        GameObject player = GameManager.SP.GetPlayer();
        if (player != null)
            player.GetComponent<PlayerController>().disableBoost = false;
        enabled = false;
        if (bombModel != null)
        {
            // The explosion effect and sound play where the model last was, and then the model is
            // removed.
            EffectsManager.SP.SpawnEffect("BombExplosion", bombModel.transform.position);
            AudioSource source = AudioManager.SP.PlaySound("bomb-explode");
            source.transform.position = bombModel.transform.position;
            Destroy(bombModel);
        }
        // Only a client whose own score reached 60 gets the achievement and the winning
        // announcement; other clients get the other-won or lost message.
        if (currentScore >= timeNeededToWin)
        {
            Achievements.SP.CheckAchievement(Achievement.EXPLODED_BOMB, true);
            EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_WINNER_ALIVE", "Game"), -1f);
            AudioManager.SP.PlaySound("eventwon");
        }
        else
        {
            if (winner != null)
                EventGUI.SP.SetEventAnnouncement(GameManager.SP.GetName(winner) + Language.Get("EVENT_OTHERWON", "Game"), -1);
            else
                EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_LOST", "Game"), -1);
            AudioManager.SP.PlaySound("event-done");
        }
    }

    void VehicleCollision(GameObject other)
    {
        // When the local car touches the carrier's car, this client asks the master to make it the
        // carrier. The master's 2 s window decides whether the change is accepted.
        if (enabled && other != null && other.GetPhotonView() != null && other.GetPhotonView().owner ==
            currentTarget)
        {
            photonView.RPC("NewTarget", PhotonNetwork.masterClient, PhotonNetwork.player);
        }
    }

    public void WeGotRespawned() //this can get called by multiple levels
    {
        // A carrier that respawns passes the crown to someone else.
        if (PhotonNetwork.player == currentTarget)
            AssignRandomNewTarget(PhotonNetwork.player);
    }

    PhotonPlayer GetRandomPlayer(PhotonPlayer avoid)
    {
        // With only one player in the room, that player is returned even though it is the one to
        // avoid, which stops the retry below.
        if (PhotonNetwork.playerList.Length == 1 && PhotonNetwork.playerList[0] == avoid)
            return PhotonNetwork.playerList[0];

        PhotonPlayer target = PhotonNetwork.playerList[Random.Range(0, PhotonNetwork.playerList.Length)];
        // Draws again until another player comes up; with three players, each draw hits the
        // avoided player with a chance of 1/3.
        if (target == avoid)
            return GetRandomPlayer(avoid);
        return target;
    }

    void AssignRandomNewTarget(PhotonPlayer avoid)
    {
        PhotonPlayer target = GetRandomPlayer(avoid);
        // Sent to the master so the change goes through its check and relay.
        photonView.RPC("NewTarget", PhotonNetwork.masterClient, target);
    }

    public override Vector3 GetIndicatorTarget()
    {
        if (currentTarget != null && currentTarget != PhotonNetwork.player)
        {
            if (GameManager.SP.GetCarFromPlayer(currentTarget) == null)
                return Vector3.zero;
            return GameManager.SP.GetCarFromPlayer(currentTarget).transform.position;
        }
        return Vector3.zero;
    }

    public override string FormatScore(float score)
    {
        // Shows the remaining time: a score of 42.5 gives 17.50.
        return (timeNeededToWin - score).ToString("N2");
    }

    public override int GetPlayerReward()
    {
        // For example, 47 s held gives 3 × 1000 = 3000; the 60 s cap gives at most 4000.
        return (((int)currentScore / 15) * 1000); // increments of 1000$ for increments of 15 seconds
    }


    public override int GetMaxScore()
    {
        return 120;
    }
}
