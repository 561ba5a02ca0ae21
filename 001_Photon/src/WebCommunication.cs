using UnityEngine;

public class WebCommunication : MonoBehaviour
{
	public static string webURL = ""; //populated by the hosting page when the web version gets accessed

	/// <summary>
	/// Survives scene loads so it stays available to receive SetWebURL.
	/// </summary>
	void Awake()
	{
		Object.DontDestroyOnLoad(this);
		CheckURL();
		Invoke("CheckURL", 5f);
	}

	void CheckURL()
	{
		if (GameUtils.IsWeb())
		{
			Debug.Log("WebCommunication.CheckURL fired.");
		}
	}

	void SetWebURL(string url)
	{
		Debug.Log("Received SetWebURL: " + url);
		webURL = url;
	}
}
