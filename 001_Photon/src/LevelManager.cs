/*
 * Tracks each level's progress and play statistics and keeps them in PlayerPrefs. Progress is made
 * of gaps found, events won, score and a dealer flag. LoadStuff must run first: it allocates every
 * per-level array and sets haveLoadedOnce, which the scene-change coroutine waits for and
 * GetLevelProgress checks. On each active-scene change the build index becomes the current level,
 * a start is counted, and the gaps found in the scene are recounted half a second later. Every
 * progress change ends in CheckLevelProgress, which reports to Achievements and shows feedback in
 * 10% steps; CanPlayLevel unlocks a level once the one before it reaches full progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class LevelManager : MonoBehaviour{

//SINGLETON
public static LevelManager SP;

/// <summary>
/// Sizes every per-level array; GetLevelProgress and CanPlayLevel also treat the value numLevels
/// itself as an extra level.
/// </summary>
public const int numLevels = 4;
public const int numTankLevels = 5;
[System.NonSerialized]
public int currentLevel = -1;

public Color gapTodoColor = Color.green;
public Color gapDoneColor = Color.white;
public Color gapAsTargetColor = Color.blue;

/// <summary>
/// Must hold at least numLevels entries; on load the scene's GapTrigger count is checked against
/// it.
/// </summary>
public int[] totalGapsPerLevel;
[System.NonSerialized]
public int[] gapsHitPerLevel;
[System.NonSerialized]
public bool[] shadyDealerCompleted;
[System.NonSerialized]
public int[] eventsWon;
[System.NonSerialized]
public int[] totalScore;

//Stats
[System.NonSerialized]
public int[] statsStartedLevel;
[System.NonSerialized]
public int[] statsRacersMet;
[System.NonSerialized]
public float[] statsDistanceDriven;
[System.NonSerialized]
public int[] statsEventsDone;
[System.NonSerialized]
public int[] statsCashEarned;
[System.NonSerialized]
public int[] statsHighestCombo;
[System.NonSerialized]
public int[] statsCrates;


void Awake () {
	SP = this;
	
	SceneManager.activeSceneChanged += (scene,scene2) => {
		// Earlier instances still receive the event, but this check limits the work to the current
		// singleton.
		if(SP == this) OnMyLevelWasLoaded(scene2.buildIndex);
	};
}

/// <summary>
/// Recounts gaps from each scene trigger's PlayerPrefs flag and only ever raises the stored count:
/// a stored 3 against 5 flagged triggers becomes 5, while a higher stored count is kept.
/// </summary>
void CheckGaps() {
	if(currentLevel < 0) {
		return;
	}
	int count = 0;
	foreach(GapTrigger thisGap in FindObjectsOfType<GapTrigger>()) {
		if(SP.IsGapHit(thisGap)) {
			count += 1;
		}
	}
	if(count > gapsHitPerLevel[currentLevel]) {
		Debug.LogError("CORRECTED GAP COUNT");
		gapsHitPerLevel[currentLevel] = count;
		PlayerPrefs.SetInt("gapsHitInLevel" + currentLevel, gapsHitPerLevel[currentLevel]);

		Achievements.SP.CheckAchievement(Achievement.FIND_ALL_GAPS,GetNumGapsHit() == GetTotalNumGaps());

		CheckLevelProgress();
	}
}

/// <summary>
/// Stops a second scene-change run in the same frame from counting the level start twice.
/// </summary>
private int lastFrame = -1;
void OnMyLevelWasLoaded(int lvl){
	StartCoroutine(OnLevelLoadedStats(lvl));
}
IEnumerator OnLevelLoadedStats(int lvl){
	while(!haveLoadedOnce){
		yield return 0;
	}
	DebugWrapper.Log("LevelManager.OnLevelLoadedStats called." + lvl);
	if(lastFrame == Time.frameCount) {
		yield break;
	}
	lastFrame = Time.frameCount;

	if(GameUtils.IsInTankMode()){
		currentLevel = -1;
	}else if(lvl >= 3){
		// Build index 3 maps to level 0, 4 to level 1, and so on; lower indices leave currentLevel
		// at -1.
		currentLevel = lvl-3;

		PlayerPrefs.SetInt("PlayedLevel"+currentLevel,1);
		if(totalGapsPerLevel[currentLevel] != FindObjectsOfType(typeof(GapTrigger)).Length) {
			Debug.LogError("Total number of gaps in LevelManager is not the same as the actual amount of gaps in the level! (is "+totalGapsPerLevel[currentLevel]+" and should be "+FindObjectsOfType(typeof(GapTrigger)).Length+") App.loadedLevel="+SceneManager.GetActiveScene().buildIndex);
		}

		AddStatStartedLevel();

		// Starting from the progress already saved means the 10% feedback only announces gains
		// made during this visit.
		prevProgress = GetLevelProgress();
		
		CheckLevelProgress();
	}else{
		currentLevel = -1;
	}

	// The manager may be destroyed while the coroutine waits; Unity's overloaded null check
	// reports that.
	if(this == null) {
		yield break;
	}
	Invoke("CheckGaps",0.5f);
}

private bool haveLoadedOnce;
public void LoadStuff(){
	DebugWrapper.Log("LevelManager.LoadStuff called.");
	gapsHitPerLevel = new int[numLevels];
	shadyDealerCompleted = new bool[numLevels];
	eventsWon = new int[numLevels];
	totalScore = new int[numLevels];
	statsStartedLevel = new int[numLevels];
	statsRacersMet = new int[numLevels];
	statsDistanceDriven = new float[numLevels];
	statsEventsDone = new int[numLevels];
	statsCashEarned = new int[numLevels];
	statsHighestCombo = new int[numLevels];
	statsCrates = new int[numLevels];
	for(int i=0;i<numLevels;i++){
		gapsHitPerLevel[i] = PlayerPrefs.GetInt("gapsHitInLevel"+i,0);
		shadyDealerCompleted[i] = PlayerPrefs.GetInt("shadyDealerDoneInLevel"+i,0)==1;
		eventsWon[i] = PlayerPrefs.GetInt("eventsWonInLevel"+i,0);
		totalScore[i] = PlayerPrefs.GetInt("totalScoreInLevel"+i,0);
		statsStartedLevel[i] = PlayerPrefs.GetInt("statsStartedLevel"+i,0);
		statsRacersMet[i] = PlayerPrefs.GetInt("statsRacersMet"+i,0);
		statsDistanceDriven[i] = PlayerPrefs.GetFloat("statsDistanceDriven"+i,0);
		statsEventsDone[i] = PlayerPrefs.GetInt("statsEventsDone"+i,0);
		statsCashEarned[i] = PlayerPrefs.GetInt("statsCashEarned"+i,0);
		statsHighestCombo[i] = PlayerPrefs.GetInt("statsHighestCombo"+i,0);
		statsCrates[i] = PlayerPrefs.GetInt("statsCrates"+i,0);
	}
	haveLoadedOnce = true;
}

/// <summary>
/// Gap counts are not written here because HitGap and CheckGaps store them the moment they change.
/// </summary>
public void SaveStuff(){
	for(int i=0;i<numLevels;i++){
		PlayerPrefs.SetInt("shadyDealerDoneInLevel"+i,shadyDealerCompleted[i]?1:0);
		PlayerPrefs.SetInt("eventsWonInLevel"+i,eventsWon[i]);
		PlayerPrefs.SetInt("totalScoreInLevel"+i,totalScore[i]);
		PlayerPrefs.SetInt("statsStartedLevel"+i,statsStartedLevel[i]);
		PlayerPrefs.SetInt("statsRacersMet"+i,statsRacersMet[i]);
		PlayerPrefs.SetFloat("statsDistanceDriven"+i,statsDistanceDriven[i]);
		PlayerPrefs.SetInt("statsEventsDone"+i,statsEventsDone[i]);
		PlayerPrefs.SetInt("statsCashEarned"+i,statsCashEarned[i]);
		PlayerPrefs.SetInt("statsHighestCombo"+i,statsHighestCombo[i]);
		PlayerPrefs.SetInt("statsCrates"+i,statsCrates[i]);
	}
}

/// <summary>
/// Each gap's flag is keyed by its gapName, so two triggers with the same name count as one gap.
/// Requires currentLevel to be a valid level index.
/// </summary>
public void HitGap(GapTrigger trigger){
	if(IsGapHit(trigger)) {
		return;
	}
	
	PlayerPrefs.SetInt(trigger.gapName,1);
	gapsHitPerLevel[currentLevel]++;
	PlayerPrefs.SetInt("gapsHitInLevel"+currentLevel,gapsHitPerLevel[currentLevel]);
	trigger.SetGapColor(Color.white);

	Achievements.SP.CheckAchievement(Achievement.FIND_ALL_GAPS,GetNumGapsHit() == GetTotalNumGaps());

	CheckLevelProgress();
}

public bool IsGapHit(GapTrigger trigger){
	if(trigger == null) {
		Debug.LogError(SceneManager.GetActiveScene().name + " has a null GapTrigger");
		return false;
	}
	return PlayerPrefs.GetInt(trigger.gapName,0)==1;
}

public int GetNumGapsHit(){
	int count = 0;
	for(int i=0;i<numLevels;i++){
		count += gapsHitPerLevel[i];
	}
	return count;
}
public int GetTotalNumGaps(){
	int count = 0;
	for(int i=0;i<numLevels;i++){
		count += totalGapsPerLevel[i];
	}
	return count;
}

/// <summary>
/// The same value also updates the per-level highest combo whenever it beats the stored one.
/// </summary>
public void AddScore(int score){
	if(currentLevel == -1){return;}
	if(statsHighestCombo[currentLevel] < score){
		statsHighestCombo[currentLevel] = score;
	}
	totalScore[currentLevel] += score;
	CheckLevelProgress();
}
public void CompleteShadyDealer(){
	if(currentLevel == -1){return;}
	shadyDealerCompleted[currentLevel] = true;
	CheckLevelProgress();
}
public void AddEventWon(){
	if(currentLevel == -1){return;}
	eventsWon[currentLevel]++;
	CheckLevelProgress();
}

float prevProgress = 0;
/// <summary>
/// Feedback appears when progress crosses a 10% step: with prevProgress 0.25 and progress 0.34,
/// percent is 3, which beats 2, so "30%" shows and prevProgress becomes 0.34. At 0.28 nothing shows
/// and prevProgress stays 0.25.
/// </summary>
public void CheckLevelProgress(){
	float progress = GetLevelProgress();
	Achievements.SP.CheckLevelComplete(currentLevel,progress);
	if(GameUtils.AreWeInGame()){
		if(progress > prevProgress) {
			int percent = Mathf.FloorToInt(progress*10);
			if(percent > Mathf.FloorToInt(prevProgress*10)) {
				prevProgress = progress;
				EventGUI.SP.ShowFeedback(Language.Get("LEVEL_PROGRESS","Game") + " " + (percent*10) + "%",Color.white,3);
			}

			if(progress == 1) {
				if(!GameUtils.buildSettings.demoVersion) {
					EventGUI.SP.ShowFeedback(Language.Get("LEVEL_COMPLETED","Game"),Color.white,4);
				}
			}

		}
		// Offers the next level while the current one is complete, the next has never been played
		// and this is not the last level. On web builds this happens only for build indices below
		// 4.
		if(progress >= 1 && !(PlayerPrefs.GetInt("PlayedLevel" + (currentLevel+1),0) == 1 || currentLevel+1==numLevels)) {//(level should be definately unlocked, but just to be sure
			if(!GameUtils.IsWeb() || SceneManager.GetActiveScene().buildIndex < 4) {
				if(!GameUtils.buildSettings.demoVersion) {
					EventGUI.SP.ShowFeedback(Language.Get("LEVEL_COMPLETED","Game"),Color.white,4);
					GameGUI.SP.ShowNextLevelButton();
				}
			}
		}
	}
}
public float GetLevelProgress() {
	return GetLevelProgress(currentLevel);
}
/// <summary>
/// Gaps weigh 30%, events 40% and score 30%, each capped at its target. For level 1, 5 of 10 gaps
/// gives 0.15, 3 of 3 events gives 0.4 and 50000 of 100000 points gives 0.15, a total of 0.7.
/// </summary>
public float GetLevelProgress(int level){
	if(!haveLoadedOnce){
		return 0;
	}
	if(level == numLevels) {
		return 1;
	}
	if(level < 0 || level >= numLevels) {
		Debug.LogWarning("I dont know anything about level " + level + " :(");
		return 0;
	}
	float gaps = 0.3f * Mathf.Clamp(gapsHitPerLevel[level]/(float)totalGapsPerLevel[level],0,1);
	
	float events = 0.4f * Mathf.Clamp(Mathf.InverseLerp(0,GetLevelTargetEventsWon(level),Mathf.Min(GetLevelTargetEventsWon(level),eventsWon[level])),0,1);
	float score = 0.3f * Mathf.Clamp(Mathf.InverseLerp(0, GetLevelTargetScore(level),Mathf.Min(GetLevelTargetScore(level),totalScore[level])),0,1);
	return gaps + events + score;
}
//LEVELLOCK
public bool IsLevelLockedForPlatform(int lvl) {
	return false;
}
/// <summary>
/// The rules are checked in order. The winter web build allows only level 3, and the demo only
/// level 0. Level 0 is always open. Level numLevels opens once level 0 is complete, and any other
/// level needs the previous level at full progress.
/// </summary>
public bool CanPlayLevel(int lvl){
	if(GameUtils.IsWeb() && GameUtils.buildSettings.winterEdition) {//winter edition
		return lvl == 3;
	}
	if(GameUtils.buildSettings.demoVersion) {
		return lvl == 0;
	}
	if(lvl < 1){return true;}
	if(lvl == numLevels) {return GetLevelProgress(0)>=1;}
	if(IsLevelLockedForPlatform(lvl)){return false;}

	return (GetLevelProgress(lvl-1) >= 1);
}
/// <summary>
/// Targets grow with the level. Levels above 3 get 0, and negative levels reach the logged
/// fallback.
/// </summary>
public int GetLevelTargetScore(int lvl){
	if(lvl > 3) {
		return 0;
	}

	if(lvl == 0) {return 50000;}
	if(lvl == 1) {return 100000;}
	if(lvl == 2) {return 250000;}
	if(lvl == 3) {return 500000;}
	Debug.LogError("GetLevelTargetScore unknown lvl: " + lvl);
	return 1000000;
}
public int GetLevelTargetEventsWon(int lvl){
	if(lvl > 3) {
		return 0;
	}

	if(lvl == 0) {return 1;}
	if(lvl == 1) {return 3;}
	if(lvl == 2) {return 6;}
	if(lvl == 3) {return 10;}
	Debug.LogError("GetLevelTargetEventsWon unknown lvl: " + lvl);
	return 50;
}





/// <summary>
/// Like the stat methods below, this ignores -1, and the &lt; 4 bound matches the array size
/// numLevels.
/// </summary>
public void AddStatStartedLevel(){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsStartedLevel[currentLevel]++;
	}
}
public void AddStatRacerMet(){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsRacersMet[currentLevel]++;
	}
}
public void AddStatDistanceDriven(float dist){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsDistanceDriven[currentLevel] += dist;
	}
}
public void AddStatEventsDone(){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsEventsDone[currentLevel]++;
	}
}
public void AddStatCashEarned(int cash){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsCashEarned[currentLevel] += cash;
	}
}
/// <summary>
/// Keeps the best combo rather than adding to it.
/// </summary>
public void AddStatHighestCombo(int score){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsHighestCombo[currentLevel] = Mathf.Max(statsHighestCombo[currentLevel], score);
	}
}
public void AddStatCratePickup(){
	if(currentLevel == -1) {
		return;
	}
	if(currentLevel < 4) {
		statsCrates[currentLevel]++;
	}
}

}
