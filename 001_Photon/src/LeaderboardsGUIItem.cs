/*
 * Holds the name and score labels that one leaderboard row displays.
 */
using UnityEngine;

public class LeaderboardsGUIItem : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel scoreLabel;
	
}
