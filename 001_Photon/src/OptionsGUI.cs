/*
 * Runs the options popup. OpenOptionsPopUp fills the panel from PlayerManager, Update copies the
 * checkboxes and name back while the panel is active, and OnPress_CloseOptions pushes the name to
 * PhotonNetwork and saves. A language pick is awaited, applied and followed by a reload of the
 * current scene, while a server pick changes the cloud region and drops the connection. Static
 * helpers switch every label to a non-Latin font for five languages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OptionsGUI : MonoBehaviour 
{
	public GameObject optionsPanel;
	public GameObject languageSelector;
	public GameObject serverSelector;
	
	bool firstUpdate = true;
	
	public GameObject startButton;
	
	public UICheckbox sfxCheckbox;
	public UICheckbox musicCheckbox;
	public UIInput playerNameInput;
	
	public UIButtonKeys bla;
	
	public UIPopupList languageList;
	public UIPopupList serverList;
	
	public static OptionsGUI SP;
	
	public bool optionsOpen = false;
	
	public GameObject restoreIAPbutton;
	
	public GameObject privacyButton;
	public GameObject termsButton;
	
	Coroutine awaitLangChange;
	
	static UIFont nonLatinFont = null;
	

	void Awake()
	{
		SP = this;
		SetLanguages();
	}
		
	public void OpenOptionsPopUp()
	{
		if(GameUtils.HasJoystick()) UICamera.selectedObject = startButton;
		UICamera.Notify( startButton, "OnHover", true );
		optionsOpen = true;
		// OnServerChange and OnLanguageChange handle an empty selection by putting back the
		// current region and language.
		serverList.selection = "";
		languageList.selection = "";
		// An invalid stored name is replaced by the default name before it is shown.
		if(!GameManager.ValidName(PlayerManager.SP.playerName)) PlayerManager.SP.playerName = PlayerManager.SP.GetDefaultName();
		playerNameInput.text = PlayerManager.SP.playerName;
		optionsPanel.SetActive(true);
		languageSelector.SetActive(true);
		serverSelector.SetActive(true);
		sfxCheckbox.isChecked = PlayerManager.SP.enableSFX;
		musicCheckbox.isChecked = PlayerManager.SP.enableMusic;
		bool restoreIAP = (Application.platform == RuntimePlatform.OSXPlayer);
		if(PlayerPrefs.GetString("bID"+0, "-1") != "-1" || PlayerPrefs.GetString("bID"+0, "-1") != "-1") restoreIAP = false;
		restoreIAP = false;
		restoreIAPbutton.SetActive(restoreIAP);
		
		privacyButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);
		termsButton.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);
	}
		
	public void OnPress_CloseOptions()
	{
		optionsOpen = false;
		optionsPanel.gameObject.SetActive(false);
		languageSelector.gameObject.SetActive(false);
		serverSelector.gameObject.SetActive(false);
		
		if(PhotonNetwork.playerName != PlayerManager.SP.playerName )
			PhotonNetwork.playerName = PlayerManager.SP.playerName;

		// Level 1 is treated as the main menu and any other level as the game, which decides where
		// joystick focus goes.
		if( Application.loadedLevel == 1)
		{
			MainMenu.SP.popUpState = PopUpState.None;
			if(GameUtils.HasJoystick()) UICamera.selectedObject = MainMenuGUI.SP.playButton;
		}else{
			if(GameUtils.HasJoystick())UICamera.selectedObject = GameGUI.SP.resumeButton;
		}
		
		PlayerManager.SP.SaveInfo(false);
	}
	
	void OnPress_RestoreIAP()
	{
		M2HIAP.SP.RestoreIOSTransactions();
	}
	
	void OnPress_Privacy()
	{
		GameUtils.OpenURL("http://www.studio.example/privacy/");
	}
	
	void OnPress_Terms()
	{
		GameUtils.OpenURL("https://www.studio.example/TOS/");
	}
	
	void Update()
	{
		// Only the first frame loads the checkboxes from PlayerManager; after that the checkboxes
		// are the source of the values.
		if(firstUpdate)
		{
			sfxCheckbox.isChecked = PlayerManager.SP.enableSFX;
			musicCheckbox.isChecked = PlayerManager.SP.enableMusic;
		}
		
		if(optionsPanel.gameObject.activeInHierarchy)
		{
			PlayerManager.SP.enableSFX = sfxCheckbox.isChecked;
			PlayerManager.SP.enableMusic = musicCheckbox.isChecked;
			// An empty or one-character name is ignored, so the last longer name stays.
			if(playerNameInput.text.Length > 1)
			{
				PlayerManager.SP.playerName = playerNameInput.text;
			}
		}
		firstUpdate = false;
	}
	
	public IEnumerator OnLanguageChange(string newL)
	{
		DebugWrapper.Log("NewLang: "+newL+" vs "+languageList.selection);
		
		// An empty pick restores the current language's name in the list instead of switching
		// languages.
		if(newL == "")
		{
			languageList.selection = LangCodeToFull(Language.CurrentLanguage().ToString());
			yield break;
		}
		

		yield return 0;
		
		// Only one waiter runs at a time, so repeated change callbacks during one pick switch the
		// language once.
		if(awaitLangChange == null) awaitLangChange = StartCoroutine(AwaitLangSelectionDone(newL));
		
	}
	
	IEnumerator AwaitLangSelectionDone(string newL)
	{
		yield return 0;
		// Polls each frame until the list's UIButtonKeys is active and enabled, then reads the
		// final selection.
		while(!languageList.GetComponent<UIButtonKeys>().isActiveAndEnabled)
			yield return 0;
			
		newL = languageList.selection;
		string newCode = LangFullToCode(newL);
		
		// Picking the language already in use does nothing. awaitLangChange is cleared on every
		// exit so that a later pick can start a new waiter.
		if(Language.CurrentLanguage().ToString() == newCode)
		{
			awaitLangChange = null;
			yield break;
		}
		
		List<string> supportedLanguages = new List<string>(Language.GetLanguages());		
		if(supportedLanguages.Contains(newCode))
		{
			Language.SwitchLanguage(newCode);
		}else{
			Debug.LogError("Error tried switching to lang: "+newL+ " but we dont have this!");
		}
		
		// Closing first saves the player's options before the scene reloads.
		OnPress_CloseOptions();
		Application.LoadLevel(Application.loadedLevel);
		
		StartCoroutine(DelayedOptionsReset());
		
		awaitLangChange = null;
		
	}
	
	IEnumerator DelayedOptionsReset()
	{
		yield return 0;
		yield return 0;		
		// After two frames every label is cleared and then given its text back; clearing first
		// makes each assignment a change.
		UILabel[] allLabelsInScene = FindObjectsOfType(typeof(UILabel)) as UILabel[];
		foreach(UILabel l in allLabelsInScene)
		{
			string text = l.text;
			l.text = "";
			l.text = text;
		}
	}
	
	public void OnServerChange(string newS)
	{
		if(newS == "")
		{
			serverList.selection = PingCloudRegions.closestRegion.ToString();
			return;
		}
			
			
		CloudServerRegion oldClosestRegion = PingCloudRegions.closestRegion;
		// "EU" maps to EU, "Japan" or "Asia" maps to Japan, and any other name maps to US.
		if(newS == "EU") PingCloudRegions.closestRegion = CloudServerRegion.EU;
		else if(newS == "Japan" || newS == "Asia") PingCloudRegions.closestRegion = CloudServerRegion.Japan;
		else PingCloudRegions.closestRegion = CloudServerRegion.US;
		
		// Nothing happens unless the region changed. When it did, a connected client disconnects,
		// and in a game GameManager.GoLocal starts.
		if(oldClosestRegion != PingCloudRegions.closestRegion)
		{
			PingCloudRegions.OverrideRegion(PingCloudRegions.closestRegion);
			
			if(PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
				if(GameUtils.AreWeInGame())
				{
					StartCoroutine(GameManager.SP.GoLocal());
				}
			}
		}
	}
	
	void SetLanguages()
	{

		string[] langs = Language.GetLanguages();
		
		languageList.items.Clear();
		for(int i = 0; i < langs.Length; i++)
		{
			// Codes missing from GetLangData are listed as English through the fallback in
			// LangCodeToFull.
			languageList.items.Add(LangCodeToFull(langs[i]));
		}

		
	}
	
	string LangCodeToFull(string code)
	{
		if(GetLangData().ContainsKey(code))
			return GetLangData()[code];
		else
			return "English";
	}
	
	string LangFullToCode(string code)
	{
		var dict = GetLangData();
		
		foreach(var pair in dict)
		{
			// Looks up the code by display name; an unknown name gives "EN".
			if(pair.Value == code)
				return pair.Key;
		}
		return "EN";
	}
	
	Dictionary<string, string> GetLangData()
	{
		// A new dictionary is built on each call. Every code and every name appears once, which
		// the reverse search in LangFullToCode relies on.
		Dictionary<string, string> dict = new Dictionary<string, string>();
	  
	      dict.Add("AR","العربية");
	      dict.Add("ZH","中国的");
	      dict.Add("DE","Deutsch");
	      dict.Add("ES","Español");
	      dict.Add("FR","Français");
	      dict.Add("ID","Indonesia");
	      dict.Add("IT","Italiano");
	      dict.Add("JA","日本人");
	      dict.Add("NL","Nederlands");
	      dict.Add("PL","Polski");
	      dict.Add("PT","Português");
	      dict.Add("PT_BR","Português brasileiro");
	      dict.Add("RU","Pусский");
	      dict.Add("SV","Svensk");
	      dict.Add("TR","Türk");
	      dict.Add("UK","Ukrayins'ka");
	      dict.Add("EN","English");

	  return dict;
	}	
	
	
	public static bool IsNonLatinFont()
	{
		// True for five languages: UK, JA, ZH, RU and AR.
		return (
		Language.CurrentLanguage() == LanguageCode.UK || 
		Language.CurrentLanguage() == LanguageCode.JA || 
		Language.CurrentLanguage() == LanguageCode.ZH || 
		Language.CurrentLanguage() == LanguageCode.RU ||
		Language.CurrentLanguage() == LanguageCode.AR
		);
	}
	
	
	public static UIFont GetNonLatinFont()
	{
		// If the resource fails to load, the field stays null and the load is tried again on the
		// next call.
		if(nonLatinFont == null) nonLatinFont = Resources.Load("Arial50BoldDynamic", typeof(UIFont)) as UIFont;
		
		return nonLatinFont;
	}
	
	public static void SetNonLatinFonts()
	{
		// Labels are only switched to the non-Latin font, never back.
		if(IsNonLatinFont())
		{
			UILabel[] allLabelsInScene = FindObjectsOfType(typeof(UILabel)) as UILabel[];
			foreach(UILabel l in allLabelsInScene)
			{
				l.font = GetNonLatinFont();
			}
		}
	}

		
}
