/*
 * Keeps a static SP instance holding world and friends leaderboard lists of name and score text.
 * At Awake on mobile, it signs the local user into Unity's Social service unless the user is
 * already authenticated, and the callback only logs the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public class LeaderboardsItem {

	public string name;
	public string score;
}

public class M2HLeaderBoards : MonoBehaviour {

	public static M2HLeaderBoards SP;
	
	[NonSerialized]
	public List<LeaderboardsItem> worldItems = new List<LeaderboardsItem>();
	[NonSerialized]
	public List<LeaderboardsItem> friendsItems = new List<LeaderboardsItem>();
	[NonSerialized]
	public int numberOfItems = 100;	
	public bool highscoresReady = true;
	
	
	void Awake() {
		SP = this;

		if(Application.isMobilePlatform && !Social.localUser.authenticated) {
			Social.localUser.Authenticate(SignInCallback);
		}		
	}

	void SignInCallback(bool arg1, string arg2) {
		Debug.Log("Social SignInCallback: " + arg1 + " " + arg2);
	}

	public void PostHighScore(string name, int score) {
	}	
}
