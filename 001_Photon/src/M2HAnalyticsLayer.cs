/*
 * Passes each newly active scene's build index to NewLevelLoaded; the tracking methods only return
 * early when M2HMobileAds.SP is null.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class M2HAnalyticsLayer : MonoBehaviour {

	void Awake() {
	}
	// Use this for initialization
	void Start () {
		// The lambda ignores the previous scene and forwards only the new scene's build index.
		SceneManager.activeSceneChanged += (scene,scene2) => {
			NewLevelLoaded(scene2.buildIndex);
		};
	}
	

	public static void TrackTimedEvent(string eventName) {
		if(M2HMobileAds.SP == null) {
			return;
		}
	}
	public static void EndTimedEvent(string eventName) {
		if(M2HMobileAds.SP == null) {
			return;
		}
	}

	void OnApplicationPause(bool paused) {
	}

	void OnApplicationQuit() {
	}
	
	void NewLevelLoaded(int level) {
	}
}
