/*
 * Spawns a pickup crate that drops to the ground and pays a reward to the first vehicle touching
 * it. In tank mode, Start moves the crate near a random player and picks one of three types,
 * tinting balloon and crate to match. Otherwise it stays type 0, cash. FixedUpdate lowers the
 * crate to the ground height found by a downward raycast and counts down a 900 second timeout. On
 * pickup, the collider and renderers are switched off and EventManager.CollectPickup is given the
 * object, which is also what a timeout does.
 */
using UnityEngine;

public class PickupCrate : Photon.MonoBehaviour
{
    public Renderer balloon;
    public Renderer crate;
    public Color nitroColor;
    public Color rapidFireColor;
    public Texture nitroTexture;
    public Texture rapidTexture;
    /// <summary>
    /// 0 pays cash, 1 gives rapid fire, 2 refills nitro.
    /// </summary>
    private int type = 0;
    /// <summary>
    /// Stays 0 if the raycast in Start hits nothing, so the crate then falls to world height 0.
    /// </summary>
    private float groundHeight;
    private bool falling= true;
    private float timeOutTime = 900;

    private Collider colliderCache;
    private Renderer[] rendererCache;

    void Awake() {
        rendererCache = gameObject.GetComponentsInChildren<Renderer>();
        colliderCache = gameObject.GetComponent<Collider>();
    }
   
    // Use this for initialization
	void Start () {
        transform.Rotate(0, Random.Range(0,360), 0);
        if (GameUtils.IsInTankMode()) {
            Vector3 pos = GameManager.SP.GetAllPlayers()[Random.Range(0, GameManager.SP.GetAllPlayers().Length)].transform.position;
            // Offsets up to 10 units in any direction from the chosen player, then keeps the
            // crate's own height so it still falls from the sky.
            pos += Random.onUnitSphere * 10;
            pos.y = transform.position.y;
            transform.position = pos;
            // Int Random.Range excludes its upper bound, so this yields 0, 1 or 2.
            type = Random.Range(0, 3);
            if (type == 1) {
                balloon.material.SetColor("_Color", rapidFireColor);
                crate.material.SetTexture("_MainTex", rapidTexture);
            } else if (type == 2) {
                balloon.material.SetColor("_Color", nitroColor);
                crate.material.SetTexture("_MainTex", nitroTexture);
            }
        }
        RaycastHit hitInfo;
        if (Physics.Raycast(transform.position, Vector3.down, out hitInfo)) {
            groundHeight = hitInfo.point.y;
        }
	}

    void FixedUpdate() {
        timeOutTime -= Time.deltaTime;
        if (timeOutTime < 0) {
            TimeOutCrate();
        }
        if (falling) {
            // Falls at 10 units per second and snaps to groundHeight on the step it would pass
            // below it.
            transform.position += Vector3.down * 10 * Time.fixedDeltaTime;
            if (transform.position.y < groundHeight) {
                transform.position = new Vector3(transform.position.x, groundHeight, transform.position.z);
                falling = false;
            }
        }
    }

    /// <summary>
    /// When isAI is true, on-screen feedback is skipped and type 0 pays nothing, while rapid fire
    /// and nitro still apply to the target.
    /// </summary>
    void GetReward(GameObject target, bool isAI = false) {
        if (type == 0) {
            //cash
            if (!isAI) {
                // The value GiveCash returns, not the requested 500, is what the message shows.
                int cash = PlayerManager.SP.GiveCash(500, false);
                EventGUI.SP.ShowFeedback(Language.Get("YOU_FOUND", "Game")+" $" + cash + "!", new Color(1, 0.85f, 0), 4f);
                PlayerManager.SP.SaveInfo(true);
            }
        } else if (type == 1) {
            if (!isAI) {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_RAPIDFIRE", "TankBattle"), new Color(1, 0.85f, 0), 2f);
            }
            Shooter[] shs = target.GetComponentsInChildren<Shooter>();
            foreach (Shooter item in shs) {
                // Every Shooter under the target gets ten seconds of fast fire.
                item.fastFirePowerupTime = 10f;
            }
        } else if (type == 2) {
            if (!isAI) {
                EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_NITROREFILL", "TankBattle"), new Color(1, 0.85f, 0), 2f);
            }
            target.GetComponent<PlayerController>().boostLeft = target.GetComponent<PlayerController>().maxBoost;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<VehiclePhysics>()) {
            PhotonView otherView = other.gameObject.GetComponent<PhotonView>();
			if (GameUtils.IsLocalPlayer(otherView, false)) {
                LevelManager.SP.AddStatCratePickup();
                GetReward(other.gameObject);
                // Hiding the crate instead of destroying it stops a second pickup straight away
                // and leaves its removal to EventManager.
                colliderCache.enabled = false;
                foreach (Renderer item in rendererCache) {
                    item.enabled = false;
                }
                EffectsManager.SP.SpawnEffect("Coingrab", transform.position);
                AudioManager.SP.PlaySound("crate");
                EventManager.SP.CollectPickup(gameObject);
				return;
			}
            // This branch skips stats, effect and sound, and rewards with isAI set.
            if (GameUtils.IsLocalPlayer(otherView, true)){
                GetReward(other.gameObject, true);
                colliderCache.enabled = false;
                foreach (Renderer item in rendererCache) {
                    item.enabled = false;
                }
                EventManager.SP.CollectPickup(gameObject);
			}
		}
    }

    private void TimeOutCrate() {
        EventManager.SP.CollectPickup(gameObject);
    }
}
