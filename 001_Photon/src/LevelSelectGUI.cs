/*
 * Fills the level select panel for the level MainMenuGUI asks to show: lock state, completion
 * progress or lifetime stats, tank battle panels, and live player counts per level. Awake sets the
 * lock texts, stores the play button's resting x and registers SP. It deactivates the object
 * unless the tutorial is at level select. OnEnable selects the saved level and starts polling room
 * counts every 4 seconds, which OnDisable cancels. ShowLevel is the main entry; it slides the play
 * button in or out and rewires gamepad navigation to match.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelSelectGUI : MonoBehaviour {
	public static LevelSelectGUI SP;

	public GameObject GOlevelLocked;
	public GameObject GOlevelLocked_Tank;
	public GameObject GOlevelCompletion;
	public GameObject GOlevelStats;
	public GameObject GOlevelStats_Tank;
	public GameObject playButton;
	public GameObject lockedGrey;
	public GameObject levelPlatformLocked;
	public UILabel levelLockedText;
	public UILabel levelLockedTextTankBattles;

	public UISlider levelCompletionSlider;
	//labels completion
	public UILabel completionRingsFound;
	public UILabel completionEvents;
	public UILabel completionScore;
	public UILabel percentProgress;
	public UILabel completeThis;
	public GameObject progressLabel;
	public GameObject progressBar;
	public GameObject progressPercent;

	//labels stats
	public UILabel stats1;
	public UILabel stats1data;
	public UILabel stats2;
	public UILabel stats2data;
	public UILabel stats3;
	public UILabel stats3data;
	public GameObject friendJoinGO;
	public UIButtonKeys levelBackButton;
	public UIButtonKeys levelRightArrow;
	public UIButtonKeys levelLeftArrow;
	public UIButtonKeys playButtonButton;
	public UILabel[] onlinePlayerLabels;

	private TweenPosition tweenPlayButtonAndFriends;
	/// <summary>
	/// Resting x of the play button, captured in Awake; ShowLevel slides the button back to it or
	/// to 750 units to its right.
	/// </summary>
	private float playButtonXStart = 1;

	void Awake() {
		if (GameUtils.buildSettings.demoVersion) {
			levelLockedText.text = Language.Get("MAINMENU_DEMO_CONTENT_TEXT", "MainMenu");
			levelLockedTextTankBattles.text = Language.Get("MAINMENU_DEMO_CONTENT_TEXT", "MainMenu");
		} else {
			levelLockedText.text = Language.Get("MAINMENU_TOUNLOCKLEVEL", "MainMenu");
			levelLockedTextTankBattles.text = Language.Get("TANKBATTLE_MAINMENU_TOUNLOCK", "TankBattle");
		}
		SP = this;
		playButtonXStart = playButton.transform.localPosition.x;
		if (Tutorial.DoingTutorial()  && GameUtils.HasJoystick()) {
			playButtonButton.selectOnUp = null;
			playButtonButton.selectOnLeft = null;
			levelLeftArrow.selectOnUp = null;
			UICamera.selectedObject = playButtonButton.gameObject;
		}
		// Outside the LevelSelect tutorial state the panel starts inactive, and its OnEnable runs
		// later when something activates it.
		if (Tutorial.state != TutorialState.LevelSelect) {
			gameObject.SetActive(false);
		}
	}

	void OnEnable() {
		MainMenuGUI.SP.SelectLevel(PlayerManager.SP.selectedLevel, true);
		// UpdateOnline is invoked by name right away and then every 4 seconds, so the string must
		// match the method name.
		InvokeRepeating("UpdateOnline", 0, 4);
		SetFriendJoin();
	}

	/// <summary>
	/// These Photon callbacks rerun SetFriendJoin so the friend-join object follows connection and
	/// lobby state.
	/// </summary>
	void OnJoinedLobby() {
		SetFriendJoin();
	}
	
	void OnDisconnectedFromPhoton() {
		SetFriendJoin();
	}

	void SetFriendJoin() {
		if (Tutorial.DoingTutorial()) {
			friendJoinGO.SetActive(false);
			return;
		}
		friendJoinGO.SetActive(PhotonNetwork.connected && PhotonNetwork.insideLobby);
	}
	
	/// <summary>
	/// If the saved level cannot be played, this walks back to the nearest lower playable one. For
	/// example, if 5 and 4 are blocked and 3 is playable, the result is 3. With none playable, the
	/// loop leaves t at -1 and that is stored. NextLevel is called before selectedLevel is
	/// overwritten.
	/// </summary>
	void OnDisable() {
		CancelInvoke("UpdateOnline");
		if (!LevelManager.SP.CanPlayLevel(PlayerManager.SP.selectedLevel)) {
			int t = PlayerManager.SP.selectedLevel - 1;
			for(;t >=0;t--){
				if(LevelManager.SP.CanPlayLevel(t)){
					break;
				}
			}
			MainMenuGUI.SP.NextLevel();
			PlayerManager.SP.selectedLevel = t;
		}
	}

	private void UpdateOnline() {
		// Label i shows the count for level i + 3; an empty result or "-" blanks the label.
		for (int i = 0; i < onlinePlayerLabels.Length; i++) {
			string s = OnlinePlayers(i + 3);
			if (string.IsNullOrEmpty(s) || s == "-") {
				onlinePlayerLabels[i].text = "";
			} else {
				onlinePlayerLabels[i].text = OnlinePlayers(i + 3) + " " + Language.Get("PLAYERSONLINE", "MainMenu");
			}
		}
	}

	/// <summary>
	/// Adds up the player counts of listed rooms whose "level" property matches, with rooms marked
	/// 8 also counted for level 7. It returns "-" when disconnected or in offline mode.
	/// </summary>
	private string OnlinePlayers(int level) {
		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode) {
			return "-";
		}
		int amount = 0;
		foreach (RoomInfo r in PhotonNetwork.GetRoomList()) {
			if (r.customProperties.ContainsKey("level")) {
				if (r.customProperties["level"].ToString() == level+"" || (level == 7 && r.customProperties["level"].ToString() == 8+"")) { //8 is just for western
					amount += r.playerCount;
				}
			}
		}
		return amount + "";
	}

	public void ShowLevel(int lvl) {
		bool lvlIsActive = LevelManager.SP.CanPlayLevel(lvl);
		bool platformLock = LevelManager.SP.IsLevelLockedForPlatform(lvl);
		float progress = LevelManager.SP.GetLevelProgress(lvl);

		percentProgress.text = (int)(progress*100) + "%";
		// Level 4 is handled as the tank battle: the tank logo and tank panels show, and no
		// completion progress is drawn.
		bool tankbattle = lvl == 4;
		if (tankbattle) {
			MainMenuGUI.SP.cd2_tank_logo.gameObject.SetActive(true);
		} else {
			MainMenuGUI.SP.cd2_tank_logo.gameObject.SetActive(false);
		}
		if (lvlIsActive) {
			if (Tutorial.DoingTutorial()) {
				levelLeftArrow.selectOnUp = playButtonButton;
			}
			levelRightArrow.selectOnUp = playButtonButton;
			levelBackButton.selectOnRight = playButtonButton;

			playButton.SetActive(true);
			if(tweenPlayButtonAndFriends != null){
				tweenPlayButtonAndFriends.StopAllCoroutines();
			}
			tweenPlayButtonAndFriends = TweenPosition.Begin(playButton, 0.25f, new Vector3(playButtonXStart, playButton.transform.localPosition.y, 0));
			tweenPlayButtonAndFriends.method = UITweener.Method.EaseOut;
		} else {
			// If gamepad focus is on the play button that is about to slide away, focus moves to
			// the right arrow.
			if (UICamera.selectedObject == playButtonButton.gameObject && GameUtils.HasJoystick()) {
				UICamera.selectedObject = levelRightArrow.gameObject;
			}
			if (!Tutorial.DoingTutorial()) {
				levelRightArrow.selectOnUp = levelBackButton;
			} else {
				levelRightArrow.selectOnUp = null;
			}
			levelBackButton.selectOnRight = levelRightArrow;
			playButton.SetActive(true);
			if(tweenPlayButtonAndFriends != null){
				tweenPlayButtonAndFriends.StopAllCoroutines();
			}
			tweenPlayButtonAndFriends = TweenPosition.Begin(playButton, 0.25f, new Vector3(playButtonXStart+750, playButton.transform.localPosition.y, 0));
			tweenPlayButtonAndFriends.method = UITweener.Method.EaseOut;
			tweenPlayButtonAndFriends.onFinished = (UITweener tween) => {
				playButton.SetActive(false);
			};
		}
		// A playable level shows the completion panel below full progress, the stats panel at full
		// progress, or tank stats for level 4. A blocked level shows the normal or tank locked
		// panel unless it is locked for the platform.
		GOlevelCompletion.SetActive(lvlIsActive && progress < 1 && !tankbattle);
		GOlevelStats.SetActive(lvlIsActive && progress >= 1 && !tankbattle);
		GOlevelStats_Tank.SetActive(lvlIsActive && tankbattle);
		levelPlatformLocked.SetActive(platformLock);
		GOlevelLocked.SetActive(!lvlIsActive && !platformLock && !tankbattle);
		GOlevelLocked_Tank.SetActive(!lvlIsActive && !platformLock && tankbattle);
		levelCompletionSlider.sliderValue = progress;

		lockedGrey.SetActive(!lvlIsActive);

		if (lvlIsActive == false) {
			progressLabel.SetActive(false);
			progressBar.SetActive(false);
			progressPercent.SetActive(false);
		} else if (!tankbattle) {
			progressLabel.SetActive(progress < 1);
			progressBar.SetActive(progress < 1);
			progressPercent.SetActive(progress < 1);
			if (progress < 1) { //level not completed
				//ring found
				int levelTarget = LevelManager.SP.totalGapsPerLevel[lvl];
				int value = LevelManager.SP.gapsHitPerLevel[lvl];
				completionRingsFound.text = value + "/" + levelTarget;
				
				// The label fades from red through yellow at half to green. For example, 1/4 gives
				// red 255 and green 127, and 3/4 gives red 127 and green 255.
				float p = (float)value / levelTarget;
				int r = p <= 0.5f ? 255 : (int)(255 * (1 - p) * 2);
				int g = p <= 0.5f ? (int)((p * 2) * 255) : 255;
				completionRingsFound.color = new Color(r / 255f, g / 255f, 0);

				//events found
				levelTarget = LevelManager.SP.GetLevelTargetEventsWon(lvl);
				value = LevelManager.SP.eventsWon[lvl];
				completionEvents.text = value + "/" + levelTarget;
				
				p = (float)value / levelTarget;
				r = p <= 0.5f ? 255 : (int)(255 * (1 - p) * 2);
				g = p <= 0.5f ? (int)((p * 2) * 255) : 255;
				completionEvents.color = new Color(r / 255f, g / 255f, 0);

				//event score maximum
				levelTarget = LevelManager.SP.GetLevelTargetScore(lvl);
				value = LevelManager.SP.totalScore[lvl];
				completionScore.text = value.ToString("N0") + "/" + levelTarget.ToString("N0");
				
				p = (float)value / levelTarget;
				r = p <= 0.5f ? 255 : (int)(255 * (1 - p)*2);
				g = p <= 0.5f ? (int)((p*2) * 255) : 255;
				completionScore.color = new Color(r / 255f, g / 255f, 0);
				// The "complete this" hint appears only for levels 0 to 2, and is blank in demo
				// builds.
				if (lvl + 1 < 4) {
					completeThis.text = GameUtils.buildSettings.demoVersion ? "" : Language.Get("LEVEL_COMPLETETHIS", "MainMenu");
				} else {
					completeThis.text = "";
				}
			} else {
				// A completed level shows three columns of three lifetime stats, one per line,
				// with thousands separators.
				stats1data.text = LevelManager.SP.statsStartedLevel[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.statsRacersMet[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.statsDistanceDriven[lvl].ToString("N0") + "KM";
				stats2data.text = LevelManager.SP.statsEventsDone[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.eventsWon[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.totalScore[lvl].ToString("N0");
				stats3data.text = LevelManager.SP.statsCashEarned[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.statsHighestCombo[lvl].ToString("N0") + "\n"
					+ LevelManager.SP.statsCrates[lvl].ToString("N0");
			}
		}
	}
}
