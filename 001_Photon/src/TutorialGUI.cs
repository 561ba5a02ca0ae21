/*
 * Shows the tutorial popups. Awake publishes the instance as SP. SetTutorial places tutWindow and
 * picks its text for the current Tutorial.state. EndScreen and TankTutorial show endWindoww and
 * its background. ChangeTutorialWindow fills the labels and fades a window in over 0.1 seconds.
 * EndTutorial hides all three windows and the cursor and restores Rewired input. InvokeEnd and
 * InvokeTankTutorial delay the closing screens by 0.75 seconds.
 */
using UnityEngine;

public class TutorialGUI : MonoBehaviour
{
	private void Awake()
	{
		TutorialGUI.SP = this;
	}

	public void GoNextTut()
	{
		Tutorial.NextTut();
		EndTutorial();
	}

	public void SetTutorial()
	{
		// Horizontal shift from how far the aspect ratio exceeds 1.6. Example: 1920×1080 gives
		// (1.778 − 1.6) × 820 ≈ 145, so the MainMenu window x is −942. A narrower screen gives a
		// negative shift.
		int num = (int)(((float)Screen.width / (float)Screen.height - 1.6f) * 820f);
		switch (Tutorial.state)
		{
		// Any state not listed leaves the windows as they are.
		default:
			return;
		case TutorialState.None:
			this.tutWindow.SetActive(false);
			this.endWindowBG.SetActive(false);
			this.endWindoww.gameObject.SetActive(false);
			return;
		case TutorialState.MainMenu:
			if (GameUtils.HasJoystick())
			{
				// In tank mode without a main menu instance, the tutorial is closed instead.
				if (GameUtils.IsInTankMode() && MainMenuGUI.SP == null)
				{
					this.EndTutorial();
					return;
				}
				// With a joystick, the garage button is preselected and its up and left neighbours
				// are cleared, so those directions don't move focus away.
				UICamera.selectedObject = MainMenuGUI.SP.tutGarageButton;
				MainMenuGUI.SP.tutGarageButton.GetComponent<UIButtonKeys>().selectOnUp = null;
				MainMenuGUI.SP.tutGarageButton.GetComponent<UIButtonKeys>().selectOnLeft = null;
			}
			this.ChangeTutorialWindow(-797 - num, 7516, Language.Get("TUTORIAL_MAINMENU", "Tutorial"), Language.Get("TUTORIAL_MAINMENU_ACTION", "Tutorial"), this.tutWindow);
			return;
		case TutorialState.Garage:
			this.ChangeTutorialWindow(-803 - num, 8101, Language.Get("TUTORIAL_GARAGE", "Tutorial"), Language.Get("TUTORIAL_GARAGE_ACTION", "Tutorial"), this.tutWindow);
			return;
		case TutorialState.GarageBought:
			this.ChangeTutorialWindow(-803 - num, 8101, Language.Get("TUTORIAL_GARAGEBOUGHT", "Tutorial"), Language.Get("TUTORIAL_GARAGEBOUGHT_ACTION", "Tutorial"), this.tutWindow);
			return;
		case TutorialState.LevelSelect:
			this.ChangeTutorialWindow(-802 - num, 8080, Language.Get("TUTORIAL_LEVELSELECT", "Tutorial"), Language.Get("TUTORIAL_LEVELSELECT_ACTION", "Tutorial"), this.tutWindow);
			return;
		// Only tutWindow is hidden here; the end window is handled by EndScreen.
		case TutorialState.Ingame:
			this.tutWindow.SetActive(false);
			return;
		}
	}

	public void ChangeTutorialWindow(int poxX, int posY, string text, string action, GameObject window)
	{
		Cursor.visible = true;
		window.SetActive(true);
		// Alpha starts at 0 so the TweenAlpha at the end fades the window up to 1.
		window.GetComponent<UIPanel>().alpha = 0f;
		window.transform.localPosition = new Vector3((float)poxX, (float)posY, this.tutWindow.transform.localPosition.z);
		if (window != this.endWindoww)
		{
			this.tutTitle.text = string.Concat(new object[]
			{
				Language.Get("TUTORIAL_TITLE", "Tutorial"),
				" ",
				(int)Tutorial.state,
				"/",
				5
			});
			this.tutText.text = text;
			this.tutACtion.text = action;
		}
		else if (!GameUtils.IsInTankMode())
		{
			this.endtutTitle.text = string.Concat(new object[]
			{
				Language.Get("TUTORIAL_TITLE", "Tutorial"),
				" ",
				(int)Tutorial.state,
				"/",
				5
			});
			this.endtutText.text = text;
			this.endtutACtion.text = action;
		}
		else
		{
			this.endtutTitle.text = Language.Get("TANKBATTLE_TUT_TITLE", "TankBattle");
			if (!GameUtils.IsMobile())
			{
				this.endtutText.text = Language.Get("TANKBATTLE_TUT_TEXT", "TankBattle");
			}
			else
			{
				this.endtutText.text = Language.Get("TANKBATTLE_TUT_TEXT_MOBILE", "TankBattle");
			}
			this.endtutACtion.text = Language.Get("TANKBATTLE_TUT_ACTION", "TankBattle");
		}
		TweenAlpha.Begin(window, 0.1f, 1f);
	}

	public void EndScreen()
	{
		// If the step window is still open, the state jumps to Ingame and that window is hidden.
		// ChangeTutorialWindow then shows the cursor again after EndTutorial hid it.
		if (Tutorial.state != TutorialState.Ingame && this.tutWindow != null && this.tutWindow.activeSelf)
		{
			Tutorial.state = TutorialState.Ingame;
			this.EndTutorial();
			this.SetTutorial();
		}
		this.ChangeTutorialWindow(0, 7691, Language.Get("TUTORIAL_INGAME", "Tutorial"), Language.Get("TUTORIAL_INGAME_ACTION", "Tutorial"), this.endWindoww);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = this.endTutButton;
			// Switches to the UI-only input map so the joystick can press the end button.
			RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
		}
		this.endWindowBG.SetActive(true);
	}

	public void TankTutorial()
	{
		if (Tutorial.state != TutorialState.Ingame && this.tutWindow != null && this.tutWindow.activeSelf)
		{
			Tutorial.state = TutorialState.Ingame;
			this.SetTutorial();
		}
		// Stored and saved at once, so the flag holds even if the game quits before a later save.
		PlayerPrefs.SetInt("finishedTankTutorial", 1);
		PlayerPrefs.Save();
		this.ChangeTutorialWindow(0, 7691, string.Empty, string.Empty, this.endWindoww);
		this.endWindowBG.SetActive(true);
		if (GameUtils.HasJoystick())
		{
			UICamera.selectedObject = this.endTutButton;
			RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
		}
	}

	public void InvokeEnd()
	{
		// Invoke looks the method up by name, so renaming EndScreen stops this call without a
		// compile error.
		base.Invoke("EndScreen", 0.75f);
	}

	public void InvokeTankTutorial()
	{
		base.Invoke("TankTutorial", 0.75f);
	}

	public void EndTutorial()
	{
		Cursor.visible = false;
		// Returns input to the UI map while the game menu is showing, otherwise to the default
		// map.
		RewiredCD3.SwitchToMapCategory((!GameGUI.showingMenu) ? RewiredCD3.CD3_RewiredCategoryMaps.Default : RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
		this.tutWindow.gameObject.SetActive(false);
		this.endWindowBG.gameObject.SetActive(false);
		this.endWindoww.gameObject.SetActive(false);
	}

	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static TutorialGUI SP;

	public UILabel tutTitle;

	public UILabel tutText;

	public UILabel tutACtion;

	public GameObject tutWindow;

	public GameObject endWindowBG;

	public GameObject endWindoww;

	public GameObject endTutButton;

	public UILabel endtutTitle;

	public UILabel endtutText;

	public UILabel endtutACtion;
}
