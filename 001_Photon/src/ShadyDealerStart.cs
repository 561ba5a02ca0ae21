/*
 * Runs the dealer race for one level's special car. Start hides the race and waits in SetupShady
 * for saved player data. It then spawns the car, strips its player components and gives it
 * ShadyDealer and a NavMeshAgent, or removes the whole event where it does not apply. Entering the
 * trigger opens a popup, and its button calls ShadyButtonClicked, which runs StartRace and then a
 * three second countdown before the dealer is sent off. RaceFinished unlocks the car on a win; on
 * a loss it raises a per-level loss count, takes cash and respawns the rival.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class ShadyDealerStart : MonoBehaviour {
    public static ShadyDealerStart SP;
    private int carID = -1;
    public ShadyDealerEnd[] nextCheckpoint;
    public static bool nowRacing = false;

    private Transform shadyTransform;
    
    public static bool spawningShadyDealerCar = false;

    void Awake() {
        SP = this;

        // Only build indices 3 to 6 map to a car, IDs 25 to 28. Elsewhere carID stays -1.
        if (SceneManager.GetActiveScene().buildIndex == 3) {
            carID = 25;
        } else if (SceneManager.GetActiveScene().buildIndex == 4) {
            carID = 26;
        } else if (SceneManager.GetActiveScene().buildIndex == 5) {
            carID = 27;
        } else if (SceneManager.GetActiveScene().buildIndex == 6) {
            carID = 28;
        }
    }

    public void ShadyButtonClicked(bool wantIAP) {
        Debug.Log("ShadyButtonClicked wantIAP="+wantIAP);        
        if (wantIAP) {
            M2HIAP.BuyPack(13);
            StartRace();
            StartCoroutine(ResetTimeScale());
        } else {
            StartRace();
        }
        return;
    }

    IEnumerator ResetTimeScale() {
        // Pauses the game for five real seconds. Real time is used because scaled time stops at
        // timeScale 0, which also holds the WaitForSeconds countdown started by StartRace.
        Time.timeScale = 0;
        float time = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < (time + 5)) {
            yield return 0;
        }
        Time.timeScale = 1;
    }

    /// <summary>
    /// Puts the start area back in its idle state: the first finish is hidden, the start plane is
    /// shown, the event text is cleared and the path renderers are hidden.
    /// </summary>
    private void CleanupEvent() {
        nextCheckpoint[0].gameObject.SetActive(false);
        nowRacing = false;
        transform.Find("Plane").gameObject.SetActive(true);
        EventGUI.SP.SetEventText("");
        Renderer[] rs = transform.parent.Find("path").GetComponentsInChildren<Renderer>();
        foreach (Renderer item in rs) {
            item.enabled = false;
        }
    }
    
    void Start() {
        CleanupEvent();
        StartCoroutine(SetupShady());
    }

    IEnumerator SetupShady() {
        while(!PlayerManager.SP.hasLoadedInfo) {
            yield return 0;
        }
        // The event is removed for demo or web builds, when the car can already be purchased, and
        // on platforms outside the listed ones.
        if (GameUtils.buildSettings.demoVersion || GameUtils.IsWeb() || PlayerManager.SP.cars[carID].canBePurchased || (!GameUtils.IsMobile() && Application.platform != RuntimePlatform.OSXPlayer && !GameUtils.IsSteam() && !GameUtils.IsConsole())) {
            Destroy(transform.parent.gameObject);
            yield break;
        }

        // Raised only around this spawn call, so code reading the static flag during the spawn can
        // tell the rival's car apart from a player car.
        spawningShadyDealerCar = true;
        GameObject veh = GameUtils.SpawnVehicle(carID, transform);
        spawningShadyDealerCar = false;
        // ShadyDealer's Awake runs inside AddComponent below and retags the car "AI", so that tag
        // wins over this one.
        veh.tag = "Untagged";

        Transform tr = shadyTransform = veh.transform;
        Destroy(tr.GetComponent<PlayerController>());
        Destroy(tr.GetComponent<VehicleSound>());
        Destroy(tr.GetComponent<NetworkRigidbody>());
        Destroy(tr.GetComponent<VehicleStunting>());
        Destroy(tr.GetComponent<VehicleStatsModifier>());
        tr.GetComponent<VehiclePhysics>().enabled = false;

        veh.AddComponent<ShadyDealer>();
        tr.parent = transform;

        // The agent is added after ShadyDealer. Its Awake made the rigidbody kinematic, so physics
        // and the agent do not fight over the car.
        NavMeshAgent agent = veh.AddComponent<NavMeshAgent>();
        agent.speed = 55;
        agent.acceleration = 40;
        agent.radius = 1f;
        agent.angularSpeed = 120;
        agent.baseOffset = -0.2f;

        SetInitialPosRot();
    }

    private void SetInitialPosRot() {
        shadyTransform.localPosition = Vector3.zero;
        Transform nx = nextCheckpoint[0].transform;
        Vector3 diff = nx.position - shadyTransform.position;
        // Only the height difference is kept, so LookAt aims at the finish at the car's own height
        // and the start object only yaws.
        diff.x = diff.z = 0;
        transform.LookAt(nx.position - diff);
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.yellow;

        if (GetComponent<BoxCollider>()) {
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(GetComponent<BoxCollider>().center, GetComponent<BoxCollider>().size);
        }
    }

    void OnTriggerEnter(Collider collider) {
        if (!nowRacing && collider.gameObject == GameManager.SP.GetPlayer()) {
            // The popup opens one frame after the trigger fires instead of inside the physics
            // callback.
            StartCoroutine(DelayOpenShadyPopup());
        }
    }

    IEnumerator DelayOpenShadyPopup() {
        yield return 0;
        GameGUI.SP.SetShadyDealerPopup(true);
    }

    /// <summary>
    /// Stored per build index, so losses in one level do not count toward another.
    /// </summary>
    public static int lostShadyDealer {
        get {
            return PlayerPrefs.GetInt("LoseShady" + SceneManager.GetActiveScene().buildIndex, 0);
        }
        set {
            PlayerPrefs.SetInt("LoseShady" + SceneManager.GetActiveScene().buildIndex, value);
        }
    }

    public static bool shouldWinShadyDealer {
        set {
            PlayerPrefs.SetInt("ShouldWinShady" + SceneManager.GetActiveScene().buildIndex, value ? 1 : 0);
        }
        get {
            // On Steam and console builds this always reads true, whatever is stored.
            if (GameUtils.IsSteam() || GameUtils.IsConsole()) {
                return true;
            }
            return PlayerPrefs.GetInt("ShouldWinShady" + SceneManager.GetActiveScene().buildIndex, 0) == 1;
        }
    }

    public void StartRace() {
        EventManager.SP.ForceEventStop();
        nowRacing = true;
        //Set initial position and rotation facing start of path
        SetInitialPosRot();
        //player triggers shadydealer, and starts race
        nextCheckpoint[0].gameObject.SetActive(true);
        transform.Find("Plane").gameObject.SetActive(false);
        //show path
        Renderer[] rs = transform.parent.Find("path").GetComponentsInChildren<Renderer>();
        foreach (Renderer item in rs) {
            item.enabled = true;
        }

        // The race is run offline. RaceFinished reconnects through GameUtils.PUNConnect.
        PhotonNetwork.Disconnect();
        EventGUI.SP.SetEventAnnouncement("", -1);
        EventGUI.SP.SetEventText(Language.Get("SHADY_EVENT_TEXT", "Game"));

        // The player is placed slightly to the left of the start point, facing the dealer's
        // heading.
        EventManager.SP.RespawnVehicleRace(transform.TransformPoint(new Vector3(-0.4f, 0, 0)), ShadyDealer.SP.transform.rotation);
        StartCoroutine(StartCountdown());
    }

    private IEnumerator StartCountdown() {
        for (int i = 3; i > 0; i--) {
            EventGUI.SP.SetEventAnnouncement("" + i, -1);
            yield return new WaitForSeconds(1f);
        }
        EventGUI.SP.SetEventAnnouncement("", -1);
        GameManager.SP.GetPlayer().GetComponent<PlayerController>().AllowControl();

        // The dealer heads for a random finish from nextCheckpoint, though StartRace only
        // activated the first.
        ShadyDealer.SP.Go(nextCheckpoint[Random.Range(0, nextCheckpoint.Length)].transform.position);

    }

    public void RaceFinished(bool playerWon) {
        CleanupEvent();
        GameUtils.PUNConnect();
        if (playerWon) {
            AudioManager.SP.PlaySound("eventwon");
            GUIUtils.SP.ShowPopup(Language.Get("SHADY_WON_TITLE", "Game"), Language.Get("SHADY_WON_TEXT", "Game"), Language.Get("CONTINUE", "Game"));
            LevelManager.SP.CompleteShadyDealer();
            UnlockSpecialCar();
            Destroy(transform.parent.gameObject);
        } else {
            //lost
            //give em more chance to actually win next time.
            AudioManager.SP.PlaySound("event-done");
            lostShadyDealer += 1;

            // The 1000 fee is taken only when the player can afford all of it; otherwise nothing
            // is charged.
            if (PlayerManager.SP.GetCash() >= 1000) {
                PlayerManager.SP.GiveCash(-1000);
            }
            GUIUtils.SP.ShowPopup(Language.Get("SHADY_LOST_TITLE", "Game"), Language.Get("SHADY_LOST_TEXT", "Game"), Language.Get("CONTINUE", "Game"));

            // The rival car is destroyed and SetupShady spawns a fresh one, so the next attempt
            // starts clean.
            Destroy(shadyTransform.gameObject);
            StartCoroutine(SetupShady());
        }
    }

    void UnlockSpecialCar() {
        CarInfo v = PlayerManager.SP.cars[carID];
        v.canBePurchased = true;
        v.wasJustUnlocked = true;
        PlayerManager.SP.SaveInfo(true);
        if (v.specialUnlockType != CarSpecialUnlockType.shadydealer) {
            Debug.LogError("ERROR NOT UNLOCKING SHADYDEALERCAR");
        }
        string feedb = Language.Get("CAR_UNLOCKED", "Game") + " ";
        feedb += "[39ea21]" + GameUtils.GetVehicleName(carID) + ", ";
        // Removing the last two characters drops the trailing ", ", so the message ends with the
        // car name.
        feedb = feedb.Remove(feedb.Length - 2);
        EventGUI.SP.ShowFeedback(feedb, Color.white, 5);
        GameGUI.SP.ShowGarageButton(1);
    }
}
