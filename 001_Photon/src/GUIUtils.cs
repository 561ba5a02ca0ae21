/*
 * Shared UI helpers reached through a static instance: delayed deactivate/disable, alpha fades, a
 * GUI width from the aspect ratio, and a popup with either one OK button or a Yes/No pair. The
 * static AlphaTween overloads go through SP, so this component must have run Awake first. Closing
 * the popup returns input to gameplay controls only when a game scene is active and no menu is
 * shown; otherwise it keeps the UI-only input map.
 */
using UnityEngine;

using System;
using System.Collections;

public class GUIUtils : MonoBehaviour
{
	public static GUIUtils SP;
	
	/// <summary>
	/// The design height of the GUI in units; widths scale from it.
	/// </summary>
	public const float GUIHeight = 1536.0f;

	public GameObject popupRoot;
	public UILabel titleLabel;
	public UILabel textLabel;
	public UILabel buttonLabel;
	public UILabel buttonLabelYes;
	public UILabel buttonLabelNo;
    public GameObject okButton;
    public GameObject steamImage;

	
	/// <summary>
	/// Callback from the last ShowPopupYesNo, called with true for Yes and false for No.
	/// </summary>
	Action<bool> yesNoPopup;
	static bool spinningEnabled;
	
	void Awake()
	{
		SP = this;
	}
	
	public void Deactivate(GameObject go, float time)
	{
		StartCoroutine(DeactivateRoutine(go, time));
	}
	
	IEnumerator DeactivateRoutine(GameObject go, float time)
	{
		yield return new WaitForSeconds(time);
		
		// Checked after the wait because the object may have been destroyed meanwhile.
		if (go != null)
			go.SetActive(false);
	}	
	
	public void Disable(MonoBehaviour go, float time)
	{
		StartCoroutine(DisableRoutine(go, time));
	}
	
	IEnumerator DisableRoutine(MonoBehaviour go, float time)
	{
		yield return new WaitForSeconds(time);
		
		if (go != null)
			go.enabled = false;
	}
	
	public static void AlphaTween(UIWidget tweenObject, float endAlpha, float duration, UITweener.Method tweenMethod)
	{
        TweenAlpha ta = TweenAlpha.Begin(tweenObject.gameObject, duration, endAlpha);
        ta.method = tweenMethod;

        // A fade to exactly 0 also disables the widget once the tween's duration has passed.
        if (endAlpha == 0.0f)
			SP.Disable(tweenObject, duration);
	}
	
	public static void AlphaTween(UIWidget tweenObject, float startAlpha, float endAlpha, float duration, UITweener.Method tweenMethod)
	{
		tweenObject.alpha = startAlpha;

        TweenAlpha ta = TweenAlpha.Begin(tweenObject.gameObject, duration, endAlpha);
        ta.method = tweenMethod;

		if (endAlpha == 0.0f)
			SP.Disable(tweenObject, duration);
	}
	
	// set relative GUI size based on aspect ratio
	public static float GetGUIWidth()
	{
		// At 1920x1080 this gives 1.7778 × 1536 ≈ 2730.7 units.
		return ((float)Screen.width / (float)Screen.height) * GUIHeight;
	}	
	
	public void ShowPopup(string title, string message, string buttonTitle)
	{
		popupRoot.SetActive(true);
        steamImage.SetActive(false);
		buttonLabel.text = buttonTitle;

        titleLabel.text = title;
		textLabel.text = message;
		
		buttonLabel.transform.parent.gameObject.SetActive(true);
		buttonLabelYes.transform.parent.gameObject.SetActive(false);
		buttonLabelNo.transform.parent.gameObject.SetActive(false);

		// With a joystick the OK button is preselected so the popup can be dismissed without a
		// pointer.
		if (GameUtils.HasJoystick())
			UICamera.selectedObject = okButton;

        RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
    }

    public void SteamClicked()
    {
        // Counts clicks in PlayerPrefs under "ClickedSteam", then opens an external page.
        PlayerPrefs.SetInt("ClickedSteam", PlayerPrefs.GetInt("ClickedSteam", 0) + 1);
        Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=190279143");
    }
	
	public void ShowPopupYesNo(string title, string message, string buttonTitleYes, string buttonNo, Action<bool> callback)
	{
		popupRoot.SetActive(true);
		
		buttonLabelYes.text = buttonTitleYes;
		buttonLabelNo.text = buttonNo;
		titleLabel.text = title;
		textLabel.text = message;
		
		buttonLabel.transform.parent.gameObject.SetActive(false);
		buttonLabelYes.transform.parent.gameObject.SetActive(true);
		buttonLabelNo.transform.parent.gameObject.SetActive(true);

        // Replaces any earlier callback, so only the latest Yes/No popup is answered.
        yesNoPopup = callback;
	}
	
	void PopupYesPressed()
	{
		// The callback runs before the popup is hidden and the input map is switched.
		if(yesNoPopup != null)
            yesNoPopup(true);

		popupRoot.SetActive(false);

        if (GameUtils.IsGameScene() && !GameGUI.showingMenu)
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.Default);
        else
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
    }
	
	void PopupNoPressed()
	{
		if(yesNoPopup != null)
			yesNoPopup(false);

		popupRoot.SetActive(false);

        if (GameUtils.IsGameScene() && !GameGUI.showingMenu)
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.Default);
        else
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
    }
	
	void PopupOKPressed()
	{
		popupRoot.SetActive(false);

        if (GameUtils.IsGameScene() && !GameGUI.showingMenu)
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.Default);
        else
            RewiredCD3.SwitchToMapCategory(RewiredCD3.CD3_RewiredCategoryMaps.UIOnly);
    }
	
	/// <summary>
	/// Only sets a static flag; DisableLoadingWheel clears it.
	/// </summary>
	public static void EnableLoadingWheel()
	{
		if (!spinningEnabled)
			spinningEnabled = true;
	}
	
	public static void DisableLoadingWheel()
	{
		if (!spinningEnabled)
			return;

        spinningEnabled = false;
    }
}
