/*
 * Runs a coin-collecting round in which every client builds the same coin field from one random
 * seed. The master reads a seed and sends SpawnCoins to itself. Other clients raise the
 * start-request flag, and the master's EventUpdate answers each flagged player once with that same
 * seed. SpawnCoins fills the position and type arrays, and EventUpdate then instantiates one coin
 * per frame from them. GrabCoin adds each coin's value to currentScore, which BaseEvent syncs;
 * EventEnd records the singleplayer result and removes every coin.
 */
using UnityEngine;

//Master client generates number of coins. Sends seed to all clients. Players spawn coins in their world.
//When players get coins, their score goes up. When the timer ends, final score is sent to master.
public class Event_Collect : BaseEvent
{
    /// <summary>
    /// Used both as the array size in SpawnCoins and as a countdown index that EventUpdate
    /// decrements, so spawning stops when it reaches zero.
    /// </summary>
    int numberOfCoins = 150;
    private Vector3[] spawnPositions;
    private CoinType[] coinTypes;
    private bool readyToSpawn = false;
    private int seedToUse;

    public override void EventStart()
    {
        timeLeft = 120;
        if (PhotonNetwork.isMasterClient)
        {
            // Kept so that later requests from other players get the same seed, and therefore the
            // same coin layout.
            seedToUse = Random.seed;
            photonView.RPC("SpawnCoins", PhotonNetwork.player, seedToUse);
        }
        else
            TriggerStartRequestFlag();

        // The singleplayer goal starts at 150 points. A win stores goal + 25 and a loss stores
        // goal - 75, and the next setup lifts any stored value under 150 back to 150.
        SetupSingleplayer(150, 25, Language.Get("EVENT_LOST_SINGLEPLAYER", "Game"));
    }

    [PunRPC]
    void SpawnCoins(int seed, PhotonMessageInfo info)
    {
        RemoveStartRequestFlag();
        // Reseeding Unity's shared generator makes the Range and value calls below return the same
        // sequence on every client that gets this seed.
        Random.InitState(seed);
        Vector3 basePosition = new Vector3(750, 300, 750);
        spawnPositions = new Vector3[numberOfCoins];
        coinTypes = new CoinType[numberOfCoins];
        for (int i = 0; i < numberOfCoins; i++)
        {
            Vector3 pos = basePosition + new Vector3(Random.Range(-600, 600), Random.Range(-25, 25), Random.Range(-600, 600));
            spawnPositions[i] = pos;
            coinTypes[i] = CoinType.Yellow;
            // Resulting chances: yellow 75%, blue 0.25 × 0.75 = 18.75%, red 0.25 × 0.25 = 6.25%.
            if (Random.value < 0.25f)
            {
                if (Random.value < 0.25f)
                {
                    coinTypes[i] = CoinType.Red;
                }
                else
                {
                    coinTypes[i] = CoinType.Blue;
                }
            }
        }
        // EventUpdate starts spawning only after this, once the arrays are filled.
        readyToSpawn = true;
    }

    public override void EventUpdate()
    {
        foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
        {
            bool doSend = CheckSendStartRequest(player);
            if (doSend)
                photonView.RPC("SpawnCoins", player, seedToUse);
        }

        if (numberOfCoins > 0 && readyToSpawn)
        {
            numberOfCoins--;
            // Coins are taken from the end of the arrays: the first spawned coin uses index 149
            // and the last uses index 0.
            GameObject coinObject = (GameObject) Instantiate(Resources.Load("Coin"), spawnPositions[numberOfCoins],
                Quaternion.identity);
            Coin coin = coinObject.GetComponent<Coin>();
            coin.SetCoinType(coinTypes[numberOfCoins]);
        }
        if (singlePlayerGoal > 0)
            EventGUI.SP.SetEventText(Language.Get("EVENTINFO_COLLECT_SP", "Game") + " " + singlePlayerGoal + " " +
                                     Language.Get("EVENTINFO_COLLECT_SP2", "Game") + " " +
                                     Language.Get("TIME_LEFT", "Game") + ": ", (int) timeLeft);
        else
        EventGUI.SP.SetEventText(Language.Get("EVENTINFO_COLLECT", "Game") + " " + Language.Get("TIME_LEFT", "Game") + ": ", (int)timeLeft);
    }

    public override void EventEnd(PhotonPlayer winner)
    {
        // Compares the final score with the singleplayer goal and stores the next goal.
        CheckSPWin((int)currentScore);

        //Clean up all coins this event created
        Object[] objects = FindObjectsOfType(typeof (Coin));
        foreach (Object obj in objects)
            Destroy(((Coin) obj).gameObject);

        EventGUI.SP.SetEventText(Language.Get("EVENT_DONE", "Game"));
        EventGUI.SP.SetEventAnnouncement(Language.Get("EVENT_FINALSCORE", "Game") + ": " + currentScore, -1);

        // First place plays the winning sound, unless a singleplayer goal exists and was missed.
        if (EventManager.SP.ranking == 1) //we won!
        {
            if (!IsSingleplayer() || WonSingleplayer())
                AudioManager.SP.PlaySound("eventwon");
            else
                AudioManager.SP.PlaySound("event-done");
        }
        else
            AudioManager.SP.PlaySound("event-done");
    }

    public void GrabCoin(CoinType type)
    {
        // enabled becomes false when the time limit ends the event, so coins touched after that
        // add nothing.
        if (enabled)
        {
            int value = 0;
            if (type == CoinType.Yellow)
            {
                value = 10;
                EventGUI.SP.ShowFeedback(Language.Get("COLLECT_COIN", "Game") + " +10", Color.yellow, 1f);
            }
            if (type == CoinType.Blue)
            {
                value = 25;
                EventGUI.SP.ShowFeedback(Language.Get("COLLECT_BLUECOIN", "Game") + " +25", Color.blue, 1f);
            }
            else if (type == CoinType.Red)
            {
                value = 50;
                EventGUI.SP.ShowFeedback(Language.Get("COLLECT_REDCOIN", "Game") + " +50", Color.red, 1f);
            }
            currentScore += value;
        }
    }

    public override int GetPlayerReward()
    {
        // Integer division rounds down to whole hundreds: 370 points gives 3 × 1000 = 3000.
        return (((int)currentScore / 100) * 1000); // increments of 1000$
    }

    public override int GetMaxScore()
    {
        return 10000;
    }
}
