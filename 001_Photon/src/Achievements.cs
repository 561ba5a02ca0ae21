/*
 * Tracks one-time achievements in PlayerPrefs and announces each new one. Game code calls the
 * Check methods with current stats, and each of them funnels into CheckAchievement. That gate
 * ignores tank mode and already-earned entries, and unlocks through GetAchievement when the
 * condition holds. Unlocking saves an ACH_ key, fills the popup labels from the Language table,
 * plays a sound, restarts the popup coroutine, reports to Steam and recounts the totals. The
 * static SP instance is set in Awake, so callers need this component to have awoken first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Achievements : MonoBehaviour {

	public static Achievements SP;

	/// <summary>
	/// Member order must follow Achievement's order, because GetGPAchieve maps by position rather
	/// than by name.
	/// </summary>
	public enum GooglePlayAchievement {
		CgkIscy0hacREAIQAA,	//spin_180
		CgkIscy0hacREAIQAQ,	//SPIN_360
		CgkIscy0hacREAIQAg,	//AIRTIME_1_SEC
		CgkIscy0hacREAIQAw,	//AIRTIME_2_SEC
		CgkIscy0hacREAIQBA,	//AIRTIME_4_SEC
		CgkIscy0hacREAIQBQ,	//AIRTIME_6_SEC
		CgkIscy0hacREAIQBg,	//FRONTFLIP
		CgkIscy0hacREAIQBw,	//BACKFLIP
		CgkIscy0hacREAIQCA,	//DOUBLE_FRONTFLIP
		CgkIscy0hacREAIQCQ,	//DOUBLE_BACKFLIP
		CgkIscy0hacREAIQCg,	//TRIPLE_FRONTFLIP
		CgkIscy0hacREAIQCw,	//TRIPLE_BACKFLIP
		CgkIscy0hacREAIQDA,	//FRONT_AND_BACKFLIP
		CgkIscy0hacREAIQDQ,	//DRIFT_100M
		CgkIscy0hacREAIQDg,	//DRIFT_250M
		CgkIscy0hacREAIQDw,	//DRIFT_500M
		CgkIscy0hacREAIQEA,	//HIGH_COMBO_SCORE
		CgkIscy0hacREAIQEQ,	//COMPLETED_LEVEL_1
		CgkIscy0hacREAIQEg,	//COMPLETED_LEVEL_2
		CgkIscy0hacREAIQEw,	//COMPLETED_LEVEL_3
		CgkIscy0hacREAIQFA,	//COMPLETED_LEVEL_4
		CgkIscy0hacREAIQFQ,	//COMPLETED_LEVEL_5
		CgkIscy0hacREAIQFg,	//COMPLETED_LEVEL_6
		CgkIscy0hacREAIQFw,	//COMPLETED_LEVEL_7
		CgkIscy0hacREAIQGA,	//COMPLETED_LEVEL_8
		CgkIscy0hacREAIQGQ,	//COMPLETED_LEVEL_9
		CgkIscy0hacREAIQGg,	//COMPLETED_LEVEL_10
		CgkIscy0hacREAIQGw,	//COMPLETED_LEVEL_11
		CgkIscy0hacREAIQHA,	//COMPLETED_LEVEL_12
		CgkIscy0hacREAIQHQ,	//WIN_10_EVENTS
		CgkIscy0hacREAIQHg,	//WIN_50_EVENTS
		CgkIscy0hacREAIQHw,	//WIN_100_EVENTS
	}

	public Dictionary<Achievement, string> achieveTitles = new Dictionary<Achievement, string>();
	public Transform popupObject;
	public UILabel popupText;
	public UILabel titleText;

	/// <summary>
	/// Rebuilt from PlayerPrefs by RecalculateAchievementTotals and read through the getters below.
	/// </summary>
	private int gotAchievements = 0, totalAchievements = 0;

	void Awake(){
		SP = this;
		RecalculateAchievementTotals();
	}

	/// <summary>
	/// Walks every Achievement value, counting all of them and the ones with a saved flag. It
	/// reports each earned one to Steam again, so past unlocks are resent on every Awake and after
	/// every new unlock.
	/// </summary>
	public void RecalculateAchievementTotals(){
		gotAchievements = 0;
		totalAchievements = 0;
		foreach(Achievement a in System.Enum.GetValues(typeof(Achievement))) {
			totalAchievements++;
			if( GotAchievement(a)) {	
				gotAchievements++;
				ReportAchievement(a.ToString(), 100);
			} 
		}
	}

	/// <summary>
	/// Builds a lookup key from the enum name plus a suffix, e.g. DRIFT_500M with _TITLE gives
	/// DRIFT_500M_TITLE, read from the Achievements section of Language.
	/// </summary>
	public string GetAchievTitle(Achievement a, string extra){
		return Language.Get(a.ToString()+extra, "Achievements");
	}
	public int GetUnlockedAchievments(){
		return gotAchievements;
	}
	public int GetTotalAchievements(){
		return totalAchievements;
	}
	public int GetTotalAvailableAchievements(){
		int count = GetTotalAchievements();
		if (GameUtils.IsWeb()){
			count -= 8;
		}
		return count;
	}

	/// <summary>
	/// Checks each trick of a finished combo against its per-trick threshold, then checks the two
	/// combo-wide achievements after the loop.
	/// </summary>
	public void CheckCombo(Combo combo, int trickMultiplier){
		bool frontflip = false, backflip = false;
		foreach (Trick trick in combo.tricks){
			if (trick.trickType == TrickType.Airtime){
				CheckAchievement(Achievement.AIRTIME_6_SEC, trick.amount >= 6);
			} else if (trick.trickType == TrickType.Spin){
				// With amount 5.75, (5.75+0.25)*180 = 1080 passes; 5.5 gives 1035 and fails.
				CheckAchievement(Achievement.SPIN_1080, (trick.amount+0.25f)*180 >= 1080);	//Kind of a fudge, but there's no 0.75 spins so assume leniency
			} else if (trick.trickType == TrickType.Drift){
				CheckAchievement(Achievement.DRIFT_500M, trick.amount >= 500);
			} else if (trick.trickType == TrickType.Frontflip){
				// Rounds to the nearest whole flip: 2.5 becomes 3 and counts as a triple, while
				// 2.4 becomes 2 and does not.
				int flips = (int)(trick.amount+0.5f);
				CheckAchievement(Achievement.TRIPLE_FRONTFLIP, flips >= 3);
				if (flips > 0) frontflip = true;
			} else if (trick.trickType == TrickType.Backflip){
				int flips = (int)(trick.amount+0.5f);
				CheckAchievement(Achievement.TRIPLE_BACKFLIP, flips >= 3);
				if (flips > 0) backflip = true;
			}
		}
		// Needs a frontflip and a backflip trick that each round to at least one flip.
		CheckAchievement(Achievement.FRONT_AND_BACKFLIP, frontflip && backflip);
		// The score is scaled by the caller's multiplier, so 2500 with a multiplier of 4 just
		// reaches 10000.
		CheckAchievement(Achievement.HIGH_COMBO_SCORE, combo.score*trickMultiplier >= 10000);
	}

	/// <summary>
	/// Each threshold is checked on its own, so 60 wins unlocks both the 10 and 50 achievements in
	/// one call.
	/// </summary>
	public void CheckEventsWon(int totalWins){
		CheckAchievement(Achievement.WIN_10_EVENTS, totalWins >= 10);
		CheckAchievement(Achievement.WIN_50_EVENTS, totalWins >= 50);
		CheckAchievement(Achievement.WIN_100_EVENTS, totalWins >= 100);
	
	}

	public void CheckMaxedOutCars(){
		int maxedCars = PlayerManager.SP.GetNumMaxedCars();

		CheckAchievement(Achievement.FULLY_LEVEL_CAR, maxedCars >= 1);
		CheckAchievement(Achievement.FULLY_LEVEL_5_CARS, maxedCars >= 5);
		CheckAchievement(Achievement.FULLY_LEVEL_10_CARS, maxedCars >= 10);
		CheckAchievement(Achievement.FULLY_LEVEL_20_CARS, maxedCars >= 20);
		CheckAchievement(Achievement.FULLY_LEVEL_30_CARS, maxedCars >= 30);
	}

	public void CheckUnlockedCars(){
		int unlockedCars = PlayerManager.SP.GetNumUnlockedCars();
		CheckAchievement(Achievement.COLLECT_5_CARS, unlockedCars >= 5);
		CheckAchievement(Achievement.COLLECT_10_CARS, unlockedCars >= 10);
		CheckAchievement(Achievement.COLLECT_20_CARS, unlockedCars >= 20);
		CheckAchievement(Achievement.COLLECT_30_CARS, unlockedCars >= 30);

		bool gotSpecial = true;

		// Cars 25 to 29 inclusive must all be unlocked, so cars must hold at least 30 entries or
		// the indexing throws.
		for (int i=25;i<=29;i++){
			if (!PlayerManager.SP.cars[i].unlocked){
				gotSpecial = false;
			}
		}
		CheckAchievement(Achievement.GET_SPECIAL_CARS, gotSpecial);
	}

	public void CheckLevelComplete(int level, float levelProgress){
		// Exact comparison, so only a progress of exactly 1 counts. Level is zero-based, so level
		// 0 awards COMPLETED_LEVEL_1, and only levels 0 to 3 are checked.
		if (levelProgress == 1){
			CheckAchievement(Achievement.COMPLETED_LEVEL_1, level == 0);
			CheckAchievement(Achievement.COMPLETED_LEVEL_2, level == 1);
			CheckAchievement(Achievement.COMPLETED_LEVEL_3, level == 2);
			CheckAchievement(Achievement.COMPLETED_LEVEL_4, level == 3);
		}
	}

	/// <summary>
	/// Single gate for every unlock. Nothing is awarded in tank mode or tank battle builds, an
	/// earned achievement is never re-awarded, and a false condition does nothing rather than
	/// revoking.
	/// </summary>
	public void CheckAchievement(Achievement achievement, bool condition){
        if (GameUtils.IsInTankMode() || GameUtils.buildSettings.tankBattle){
            return;
        }

		if (!GotAchievement(achievement)){
			if (condition){
				GetAchievement(achievement);
			}
		}
	}

	/// <summary>
	/// Earned when the ACH_ key holds 1, and a missing key reads as 0. It is static so it can be
	/// queried without the instance.
	/// </summary>
	public static bool GotAchievement(Achievement achievement){
		return PlayerPrefs.GetInt("ACH_"+achievement.ToString(), 0) == 1;
	}

	private void GetAchievement(Achievement achievement){
		// Saved first, so the recount at the end of this method already includes this achievement.
		PlayerPrefs.SetInt("ACH_"+achievement.ToString(), 1);

		string achString = GetAchievTitle(achievement, "_EARNED");
		string achTitle = GetAchievTitle(achievement, "_TITLE");

		if (PlayerManager.SP.enableSFX)	GetComponent<AudioSource>().Play();


		Debug.Log("ACHIEVEMENT!: "+achievement.ToString()+"  "+achString);

		popupText.text = achString;
		titleText.text = achTitle;
		// Stopping first means a second unlock within five seconds restarts the timer with the new
		// text, instead of the older run hiding the popup early.
		StopCoroutine("ShowPopup");
		StartCoroutine("ShowPopup");

        ReportAchievement(achievement.ToString(), 100);

		RecalculateAchievementTotals();
	}


	/// <summary>
	/// Snaps the popup to its start position, tweens it forward, waits five seconds, then plays the
	/// same tween in reverse.
	/// </summary>
	IEnumerator ShowPopup(){
		popupObject.transform.localPosition = new Vector3(0,-215,0);
		popupObject.GetComponent<TweenPosition>().Play(true);
		yield return new WaitForSeconds(5);
		popupObject.GetComponent<TweenPosition>().Play(false);
	}

	/// <summary>
	/// Only Steam builds report. Any exception from the Steam call is logged and swallowed, so
	/// unlocking and recounting carry on.
	/// </summary>
	void ReportAchievement(string title, int progress){
        try
        {
            if (GameUtils.IsSteam())
            {
                M2HSteamworks.UnlockAchievement(title);
            }
        }
        catch (System.Exception ex) {
            Debug.Log(" EXceptDana " + ex);
        }
		
	}

	/// <summary>
	/// Returns the GooglePlayAchievement name at the same position as the Achievement whose name
	/// matches title, e.g. the third Achievement value maps to the third entry.
	/// </summary>
	string GetGPAchieve(string title){
		int i = 0;
		foreach(Achievement a in System.Enum.GetValues(typeof(Achievement))) {
			if (a.ToString() == title) break;
			i++;
		}
		return ((GooglePlayAchievement)i).ToString();
	}
}
