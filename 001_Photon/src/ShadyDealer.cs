/*
 * Drives the dealer's rival car along a NavMeshAgent toward a finish point once Go is called.
 * While willWin is false, its pace is tuned against the player's distance to the same point. Awake
 * registers the static SP instance, makes the body kinematic and tags it "AI", which the finish
 * trigger relies on. It also decides from stored loss counts whether the player is allowed to win.
 * Start moves wheels, mesh and all other children onto a sibling "ShadyGraphics" transform, and
 * LateUpdate copies the car's position and rotation onto it each frame while racing.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class ShadyDealer : MonoBehaviour
{
    public static ShadyDealer SP;
    NavMeshAgent agent;
    VehicleGraphics graphics;

    public bool willWin = false;

    Transform graphicTransCopy;
    bool racing;

    void Awake() {
        SP = this;

        GetComponent<Rigidbody>().isKinematic = true;
        graphics = GetComponent<VehicleGraphics>();
        //Set to be tagged as AI vehicle
        gameObject.tag = "AI";
        if (ShadyDealerStart.shouldWinShadyDealer) {
            willWin = true;
        } else if (ShadyDealerStart.lostShadyDealer > 5) {
            int tries = ShadyDealerStart.lostShadyDealer;
            // After more than five losses, int Random.Range gives 2 to 6 plus the build index. For
            // example, in build index 3 rand runs from 5 to 12. Six losses then win only on rand
            // 5, one chance in eight, and each extra loss widens that.
            int rand = SceneManager.GetActiveScene().buildIndex + Random.Range(2, 7 + SceneManager.GetActiveScene().buildIndex);
            if (rand < tries) {
                willWin = true;
            }
            Debug.Log("willWin: " + willWin + " tries=" + tries + " rand=" + rand);
        } else {
            Debug.Log("willWin:" + willWin + "  ShadyDealerStart.lostShadyDealer=" + ShadyDealerStart.lostShadyDealer);
        }
    }

    void Start() {
        //setup graphic replica so there's a direct line between the wheels and the wheel meshes
        GameObject graphicTrans = new GameObject("ShadyGraphics");
        graphicTransCopy = graphicTrans.transform;
        // The copy hangs off the same parent and follows this transform in LateUpdate instead of
        // being its child.
        graphicTransCopy.parent = transform.parent;
        graphicTransCopy.localPosition = Vector3.zero;
        graphicTransCopy.localRotation = Quaternion.identity;

        //wheels
        Wheel[] ws = GetComponentsInChildren<Wheel>();
        for (int i = ws.Length - 1; i >= 0; i--) {
            ws[i].transform.parent = graphicTransCopy;
        }

        //mesh
        Transform mesh = transform.Find("mesh");
        mesh.parent = graphicTransCopy;
        mesh.localPosition = Vector3.zero;
        //skidmarks and such
        for (int i = transform.childCount - 1; i >= 0; i--) {
            transform.GetChild(i).parent = graphicTransCopy;
        }
    }

    void OnDestroy() {
        if (graphicTransCopy != null) {
            Destroy(graphicTransCopy.gameObject);
        }
    }

    public void Go(Vector3 position) {
        if (ShadyDealerStart.shouldWinShadyDealer) {
            Debug.Log("HAD BOUHGT SHOULDWIN!");
            willWin = true;
        }
        // The agent is looked up under the parent because the start object adds it to the car
        // after parenting the car under itself.
        agent = transform.parent.GetComponentInChildren<NavMeshAgent>();
        racing = true;
        if (!agent.SetDestination(position)) {
            Debug.LogError("Could not set shadydealer SetDestination");
        }
    }

    private float lastDiff;

    void Update() {
        if (!racing) {
            return;
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null) {
            Debug.LogError("Player is null, ehhh");
            return;
        }
        Transform playerTrans = player.transform;
        float distToShadyDest = Vector3.Distance(agent.destination, transform.position); //our distance to end point
        float distPlayerDest = Vector3.Distance(agent.destination, playerTrans.position); //player position diff to end point
        if (!willWin) {
            // Zero means the player is 10 m farther from the goal than the dealer. Within 100 m of
            // the goal that margin grows to 20 m.
            float diff = distPlayerDest - distToShadyDest - 10; //want to be 10m or so behind
            if (distToShadyDest < 100) {
                diff -= 10;
            }
            // With lastDiff at its default 0, a player 50 m from the goal against a dealer 80 m
            // away gives diff -40 and diffDelta 40. Boost then shows, and speed and acceleration
            // each rise 80 per second up to 99.
            float diffDelta = lastDiff - diff;
            graphics.SetBoost(diffDelta > 0);
            agent.speed += 2 * diffDelta * Time.deltaTime;
            agent.acceleration += 2 * diffDelta * Time.deltaTime;
            agent.speed = Mathf.Clamp(agent.speed, 50, 99);
            agent.acceleration = Mathf.Clamp(agent.acceleration, 40, 99);
        } else { //willWin
            // When the player is meant to win, the dealer drives at a fixed, slow pace.
            agent.speed = 50;
            agent.acceleration = 35;
        }
    }

    void LateUpdate() {
        if (racing && graphicTransCopy != null) {
            graphicTransCopy.position = transform.position;
            graphicTransCopy.eulerAngles = transform.eulerAngles;
        }
    }
}
