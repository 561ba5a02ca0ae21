using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stands in for the ad and analytics service: there is none here, so it prints the interstitial
/// it would show and the events it would track. Kept across scenes; a copy placed by a later scene
/// removes itself.
/// </summary>
public class M2HMobileAds : SingletonMonobehaviour<M2HMobileAds>
{
	public enum AdMoment { GoodMoment, MediumMoment, AtEventEnd }

	public static M2HMobileAds SP { get { return Instance; } }

	Dictionary<string, float> timedEvents = new Dictionary<string, float>();

	public void CheckShowInterstitialAd(AdMoment moment)
	{
		Debug.Log("[Ads] interstitial ad at " + moment);
	}

	public void TrackEvent(string eventName, Dictionary<string, string> parameters)
	{
		string text = "";
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				text += " " + pair.Key + "=" + pair.Value;
			}
		}
		Debug.Log("[Analytics] " + eventName + text);
	}

	/// <summary>
	/// start begins the timer of that event; the end reports the seconds since its start.
	/// </summary>
	public void TrackTimedEvent(string eventName, bool start)
	{
		if (start)
		{
			timedEvents[eventName] = Time.realtimeSinceStartup;
			Debug.Log("[Analytics] " + eventName + " started");
		}
		else if (timedEvents.ContainsKey(eventName))
		{
			Debug.Log("[Analytics] " + eventName + " ended after " + (Time.realtimeSinceStartup - timedEvents[eventName]).ToString("N0") + " s");
			timedEvents.Remove(eventName);
		}
	}
}
