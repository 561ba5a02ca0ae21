/*
 * Cycles the screen resolution and the quality level, shows each on a label, and stores the chosen
 * indices under the PlayerPrefs keys "resolution" and "quality". All lists and indices are static,
 * so InitResolution and InitQuality can apply saved choices without a panel. OnEnable fetches both
 * lists again each time the panel appears.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OptionsController : MonoBehaviour
{
	private static Resolution[] resolutions;
	private static List<string> resolutionsList;
	private static int currentResolutionIndex = 0;
	
	[SerializeField]
	private UILabel currentResolution;

	private static string[] qualities;
	private static List<string> qualityList;
	private static int currentQualityIndex = 0;
	
	[SerializeField]
	private UILabel currentQuality;
	
	void OnEnable()
	{
		FetchQualities();
		SetQualityLabel();       

		FetchResolutions();

		if (PlayerPrefs.GetInt("resolution", -1) != -1 && PlayerPrefs.GetInt("resolution", -1) < resolutionsList.Count)
		{
			// The saved value is an index into the deduplicated list. It only names the same size
			// while Screen.resolutions lists the same sizes; past its end the current size shows.
			currentResolution.text = resolutionsList[PlayerPrefs.GetInt("resolution", -1)];
			currentResolutionIndex = PlayerPrefs.GetInt("resolution", -1);
		}
		else
		{
			SetResolutionLabel();       	
		}
		
	}

	/// <summary>
	/// Keeps the first entry of each width x height, so a size listed with several refresh rates
	/// appears once, and records where the current screen size falls. If no entry matches,
	/// currentResolutionIndex keeps its previous value.
	/// </summary>
	static void FetchResolutions()
	{
		resolutions = Screen.resolutions;
		var distRes = new List<Resolution>();
		var resHash = new HashSet<string>();
		for (int i = 0; i < resolutions.Length; i++)
		{
			string resString = resolutions[i].width + "x" + resolutions[i].height;
			if(!resHash.Contains(resString))
			{
				resHash.Add(resString);
				distRes.Add(resolutions[i]);
				if(resolutions[i].width == Screen.currentResolution.width)
				{
					if(resolutions[i].height == Screen.currentResolution.height)
					{
						currentResolutionIndex = distRes.Count-1;
					}							
				}
			}
			
			
		}
		
		resolutions = distRes.ToArray();
		resolutionsList = new List<string>(resHash);
	}
	
	/// <summary>
	/// Shows the name at currentResolutionIndex; FetchResolutions must already have filled
	/// resolutionsList.
	/// </summary>
	void SetResolutionLabel()
	{
		currentResolution.text = resolutionsList[currentResolutionIndex];
	}

	static void SetResolution(int resolutionIndex)
	{
		// resolutionIndex indexes the deduplicated array, and the current fullscreen state is
		// kept.
		Resolution newResolution = resolutions[resolutionIndex];
		Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);
	}

	public static void InitResolution()
	{
		FetchResolutions();
		int selectedResolution = PlayerPrefs.GetInt("resolution", -1);
		if(selectedResolution != -1 && selectedResolution < resolutions.Length)
			SetResolution(selectedResolution);
	}
			
	public void NextResolution()
	{
		
		// The index wraps around: with three sizes, index 2 goes to 0, and PrevResolution takes 0
		// to 2.
		if (currentResolutionIndex == resolutionsList.Count - 1)
		{
			currentResolutionIndex = 0;
		}
		else
		{
			currentResolutionIndex++;
		}
		
		SetResolution(currentResolutionIndex);
		SetResolutionLabel();
		// The resolution is applied before it is saved here; quality is saved inside SetQuality
		// instead.
		PlayerPrefs.SetInt("resolution",currentResolutionIndex);
	}
	
	public void PrevResolution()
	{
		if (currentResolutionIndex == 0)
		{
			currentResolutionIndex = resolutionsList.Count - 1;
		}
		else
		{
			currentResolutionIndex--;
		}
		
		SetResolution(currentResolutionIndex);
		SetResolutionLabel();
		PlayerPrefs.SetInt("resolution",currentResolutionIndex);
	}

	// QUALITY STUFFF BELOW	
	static void FetchQualities()
	{
		qualities = QualitySettings.names;
		qualityList = new List<string>();

		for (int i = 0; i < qualities.Length; i++)
		{
			var item = qualities[i];
			qualityList.Add(item);
			// Ends as the active quality level, or stays unchanged when no levels are named.
			currentQualityIndex = QualitySettings.GetQualityLevel();
		}
		
	}

	public static void InitQuality()
	{
		FetchQualities();
		int selectedQuality = PlayerPrefs.GetInt("quality", -1);
		// The saved level is applied and then written back to PlayerPrefs through SetQuality.
		if(selectedQuality != -1)
			SetQuality(selectedQuality);
	}
	
	void SetQualityLabel()
	{
		// Needs FetchQualities to have run first so that qualityList is filled.
		currentQuality.text = qualityList[currentQualityIndex];
	}

	static void SetQuality(int qualityIndex)
	{
		QualitySettings.SetQualityLevel(qualityIndex);
		PlayerPrefs.SetInt("quality", qualityIndex);
	}
	
	public void NextQuality()
	{
		if (currentQualityIndex == qualityList.Count - 1)
		{
			currentQualityIndex = 0;
		}
		else
		{
			currentQualityIndex++;
		}
		
		SetQuality(currentQualityIndex);
		SetQualityLabel();
	}
	
	public void PrevQuality()
	{
		if (currentQualityIndex == 0)
		{
			currentQualityIndex = qualityList.Count - 1;
		}
		else
		{
			currentQualityIndex--;
		}
		
		SetQuality(currentQualityIndex);
		SetQualityLabel();
	}

	public void SetFullscreenToggle()
	{
		// Flips between fullscreen and windowed; no setting is saved.
		Screen.fullScreen = !Screen.fullScreen;
	}

}
