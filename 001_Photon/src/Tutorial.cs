/*
 * Runs the tutorial as a static state machine. StartTut sets the first state, and NextTut steps
 * through the TutorialState enum until it reaches the Ingame state. Finishing the tutorial is
 * saved in PlayerPrefs and also restores the input map that matches the current menu.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	public static TutorialState state;

	public static void StartTut()
	{
		state = TutorialState.MainMenu;
		TutorialGUI.SP.SetTutorial();
	}

	public static bool HasFinishedTutorial()
	{
		if(GameUtils.buildSettings.tankBattle && GameUtils.IsWeb()) return true; //webver has no tut
		return PlayerPrefs.GetInt("finishedTutorial", 0) == 1;
	}

	public static bool DoingTutorial()
	{
		return state != TutorialState.None;
	}

	public static bool DoneTankTutorial()
	{
		return PlayerPrefs.GetInt("finishedTankTutorial", 0) == 1;
	}
	
	public static void EndTutorial()
	{
		PlayerPrefs.SetInt("finishedTutorial", 1);
		TutorialGUI.SP.SetTutorial();

		// Shows a notice when multiplayer connections are not allowed, except in tank battle
		// builds; mobile builds get a different title.
		if(!PlatformQualitySettings.mayConnect && !GameUtils.buildSettings.tankBattle)
		{
			if(GameUtils.IsMobile())
			{
				GUIUtils.SP.ShowPopup(Language.Get("POPUP_LOWENDDEVICE_TITLE", "MainMenu"),
					Language.Get("POPUP_LOWENDDEVICE", "MainMenu"),
					Language.Get("POPUP_UNDERSTOOD", "MainMenu"));
			} else
			{
				GUIUtils.SP.ShowPopup(Language.Get("POPUP_MULTIPLAYERDISABLED", "MainMenu"),
					Language.Get("POPUP_LOWENDDEVICE", "MainMenu"),
					Language.Get("POPUP_UNDERSTOOD", "MainMenu"));
			}
		}

		// Enables UI-only input while a menu is showing, and driving input otherwise.
		RewiredCD3.SwitchToMapCategory(GameGUI.showingMenu ? 
			RewiredCD3.CD3_RewiredCategoryMaps.UIOnly : 
			RewiredCD3.CD3_RewiredCategoryMaps.Default);
	}

	/// <summary>
	/// Steps through the enum in declaration order. The step that finds the state at Ingame ends
	/// the tutorial instead of advancing. Once the finished flag is saved, nothing changes.
	/// </summary>
	public static void NextTut()
	{
		if (!HasFinishedTutorial())
		{
			if(state == TutorialState.Ingame)
			{
				EndTutorial();
				state = TutorialState.None;
				return;
			}
			state ++;
			TutorialGUI.SP.SetTutorial();
		}
	}
}
