/*
 * Drives the in-game HUD and pause menu: cash, player and car level bars, nitro and multiplier
 * gauges, stunt texts, safe-area offsets, and the shady dealer and garage popups. Awake stores the
 * singleton, sets the first layout and records base positions for the safe-area offsets. Start
 * waits for player data before it offers the garage. Update then polls PlayerManager every frame,
 * detects level increases against cached previous values, and pushes new levels to the Photon
 * room. The gameplay code calls the public setters each frame or on events. The static showingMenu
 * flag is shared by the menu and popup methods and switches the Rewired input map between UI-only
 * and default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameGUI : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake. Other code and Start reach the HUD through it, so it is null until
    /// this object has woken.
    /// </summary>
    public static GameGUI SP;

    /// <summary>
    /// The three previous-level caches start at -1, meaning "not read yet". Update skips level-up
    /// feedback while a cache is -1, so the first frame only records the current value and does not
    /// announce a level-up.
    /// </summary>
    private int prevPlayerLevel = -1;
    private int prevCarLevel = -1;
    private int prevBattleLevel = -1;

    // multiplier texts
    public UISprite[] multiplierTexts;
    public UISprite multiplierX;
    public UISprite multiplierBackground;
    public UIFilledSprite multiplierBar;
    public UISprite bulletIcon;

    // nitro
    private float prevNitro;
    public UIFilledSprite nitroBar;
    public UISprite nitroFire;

    // stunt
    public UILabel stuntText;
    public UILabel stuntTextSmall;
    public UILabel stuntComboScore;
    public UILabel stuntSequenceScore;

    // car progress
    public UILabel carProgressText;
    public UILabel playerLevelText;
    public UISlider carProgressBar;
    public UISlider playerLevelProgressBar;
    public UILabel cashText;
    public GameObject playerNamesContainer;

    public UIPanel FadePanel;
    public UISprite FadePlane;
    public UILabel IntroText;
    public GameObject resumeButton;

    public UIPanel ingamePanel;

    public UIPanel menu;
    public UIPanel menuBG;
    public UIPanel options;
    public UIPanel fadeOut;
    public UIPanel fadeOutGarage;
    public UILabel menuPingText;
    public UIPanel mobileButtons;

    public Transform multiplierObject;
    public Transform nitroObject;

    public UICheckbox sfxCheckbox;
    public UICheckbox musicCheckbox;

    public UIInput playerNameInput;

    public Transform cashAddedContainer;
    public Transform cashAddedPrefab;

    public Transform cashIndicator;
    public GameObject cashButton;
    public GameObject cashShopButton2;
    public UIPanel shadyDealerPanel;
    public UISprite shadyCarSprite;

    public UILabel completionScore;
    public UILabel completionRingsFound;
    public UILabel completionEvents;
    public UILabel completeThis;

    public GameObject levelProgress;

	// options menu
	[HideInInspector]
	public UIButtonKeys optionsKeys;
	[HideInInspector]
	public UIButtonKeys quitKeys;

    public UIImageButton nextLevelButton;
    public UIImageButton garageButton;
    public UIImageButton garageButton_Menu;
    public GameObject freeCash;

    Vector3 originalScoreboardPosition;
    public GameObject scoreBoardSafeArea;
    Vector3 originalMultiplierPosition;
    public GameObject MultiplierSafeArea;

    /// <summary>
    /// Safe area last applied. It starts as an all-zero rect, so the first RefreshSafeArea call
    /// applies offsets unless Screen.safeArea is exactly that rect.
    /// </summary>
    Rect LastSafeArea = new Rect(0, 0, 0, 0);

    public UILabel garageNewCarsText;
    /// <summary>
    /// Highest count of new cars shown on the garage badge. It is not serialized, so it starts at
    /// zero each session and only grows through ShowGarageButton.
    /// </summary>
    [System.NonSerialized]
    public int garageNewCarsToUnlock;

    void Awake()
    {
        SP = this;

        // Assigning through the property also switches Rewired to the default map, so input starts
        // in gameplay mode.
        GameGUI.showingMenu = false;

        if (!GameUtils.IsMobile())
        {
            DisableMobileButtons();
        }
        // The fade plane starts fully opaque. FadeToGame later fades the panel out.
        FadePlane.alpha = 1.0f;

        garageButton.gameObject.SetActive(false);
        nextLevelButton.gameObject.SetActive(false);

        if (Screen.fullScreen)
        {
            Cursor.visible = false;
        }

        // Without a shop, the cash buttons are destroyed and the cash indicator is moved and
        // reskinned to fill the freed space.
        if (!GameUtils.HasShop())
        {
            Destroy(cashButton);
            Destroy(cashShopButton2);
            Destroy(freeCash);
            cashIndicator.localPosition = new Vector3(-78.454384f, cashIndicator.localPosition.y, cashIndicator.localPosition.z);
            cashIndicator.Find("Sprite (cashBackground)").GetComponent<UISprite>().spriteName = "cash_background";
            cashIndicator.Find("Sprite (cashBackground)").transform.localScale = new Vector3(507, 130, 1);
        }

        // The shady dealer's car sprite is picked by the active scene's build index: 4, 5 and 6
        // each get their own sprite and every other index gets "tank".
        if (SceneManager.GetActiveScene().buildIndex == 4)
        {
            shadyCarSprite.spriteName = "jeep";
        }
        else if (SceneManager.GetActiveScene().buildIndex == 5)
        {
            shadyCarSprite.spriteName = "pimp";
        }
        else if (SceneManager.GetActiveScene().buildIndex == 6)
        {
            shadyCarSprite.spriteName = "snowplow";
        }
        else
        {
            shadyCarSprite.spriteName = "tank";
        }
        // Base positions must be captured before RefreshSafeArea, because ApplySafeArea adds the
        // safe-area x to these stored values rather than to the current ones. This keeps the
        // offset from piling up on repeated calls.
        originalScoreboardPosition = scoreBoardSafeArea.transform.localPosition;
        originalMultiplierPosition = MultiplierSafeArea.transform.localPosition;

        RefreshSafeArea();
    }

    /// <summary>
    /// Called from Awake and at the end of every Update. It reapplies offsets only when the safe
    /// area changes, for example on rotation.
    /// </summary>
    void RefreshSafeArea()
    {
        Rect safeArea = GetSafeArea();

        if (safeArea != LastSafeArea)
        {
            ApplySafeArea(safeArea);
        }
    }

    /// <summary>
    /// Only the horizontal inset is used. With a safe area starting at x = 44, both anchors sit 44
    /// units right of their original x, while y and z keep their current values.
    /// </summary>
    void ApplySafeArea(Rect r)
    {
        scoreBoardSafeArea.transform.localPosition = new Vector3(originalScoreboardPosition.x + r.x, scoreBoardSafeArea.transform.localPosition.y, scoreBoardSafeArea.transform.localPosition.z);
        MultiplierSafeArea.transform.localPosition = new Vector3(originalMultiplierPosition.x + r.x, MultiplierSafeArea.transform.localPosition.y, MultiplierSafeArea.transform.localPosition.z);
        LastSafeArea = r;
    }

    Rect GetSafeArea()
    {
        return Screen.safeArea;
    }

    /// <summary>
    /// Fills the pause menu's completion panel for the current level. If the level is complete or
    /// curLevel is -1, the whole panel is hidden instead.
    /// </summary>
    void SetLevelProgress()
    {
        int curLevel = LevelManager.SP.currentLevel;
        if (LevelManager.SP.GetLevelProgress(curLevel) < 1.0f && curLevel != -1) //level not completed yet
        {
            int maxValue = 0;
            int curValue = 0;

            maxValue = LevelManager.SP.totalGapsPerLevel[curLevel];
            curValue = LevelManager.SP.gapsHitPerLevel[curLevel];
            completionRingsFound.text = curValue + "/" + maxValue;
            // Each of the three rows uses the same colour ramp, but it is only applied above half
            // progress: red falls from 255 to 0 while green stays 255. For example, 3/4 gives
            // progress 0.75, so red = (int)(255 * 0.25 * 2) = 127 and the colour is (0.498, 1, 0).
            // At or below 0.5 the label keeps its existing colour.
            float progress = (float)curValue / (float)maxValue;
            int redValue = (progress <= 0.5f) ? 255 : (int)(255 * (1.0f - progress) * 2);
            int greenValue = (progress <= 0.5f) ? (int)(progress * 2 * 255) : 255;
            if (progress > 0.5f)
            {
                completionRingsFound.color = new Color(redValue / 255f, greenValue / 255f, 0);
            }


            maxValue = LevelManager.SP.GetLevelTargetEventsWon(curLevel);
            curValue = LevelManager.SP.eventsWon[curLevel];
            completionEvents.text = curValue + "/" + maxValue;
            progress = (float)curValue / (float)maxValue;
            redValue = (progress <= 0.5f) ? 255 : (int)(255 * (1.0f - progress) * 2);
            greenValue = (progress <= 0.5f) ? (int)(progress * 2 * 255) : 255;
            if (progress > 0.5f)
            {
                completionEvents.color = new Color(redValue / 255f, greenValue / 255f, 0);
            }


            maxValue = LevelManager.SP.GetLevelTargetScore(curLevel);
            curValue = LevelManager.SP.totalScore[curLevel];
            // Score values use "N0", so they show thousand separators and no decimals, unlike the
            // plain ring and event counts.
            completionScore.text = curValue.ToString("N0") + "/" + maxValue.ToString("N0");
            progress = (float)curValue / (float)maxValue;
            redValue = (progress <= 0.5f) ? 255 : (int)(255 * (1.0f - progress) * 2);
            greenValue = (progress <= 0.5f) ? (int)(progress * 2 * 255) : 255;
            if (progress > 0.5f)
            {
                completionScore.color = new Color(redValue / 255f, greenValue / 255f, 0);
            }



            // The "complete this" hint appears only while curLevel is 0 to 2. Demo builds get a
            // single space instead of the localized text, and later levels get an empty string.
            if (curLevel + 1 < 4)
            {
                completeThis.text = GameUtils.buildSettings.demoVersion ? " " : Language.Get("LEVEL_COMPLETETHIS", "MainMenu");
            }
            else
            {
                completeThis.text = "";
            }
        }
        else
        {
            levelProgress.SetActive(false);
        }
    }

    /// <summary>
    /// Runs as a coroutine, yielding one frame at a time until player data has loaded. It then
    /// counts cars that are both just unlocked and new, and shows the garage button only if there
    /// is at least one.
    /// </summary>
    IEnumerator Start()
    {
        while (!PlayerManager.SP.hasLoadedInfo)
            yield return 0;

        int numNewCars = 0;
        foreach (CarInfo info in PlayerManager.SP.cars)
        {
            if (info.wasJustUnlocked && info.isNew)
                numNewCars++;
        }

        if (numNewCars > 0)
            SP.ShowGarageButton(numNewCars);
    }

    /// <summary>
    /// Every HUD value here is polled from PlayerManager each frame rather than pushed. Nothing
    /// except the safe-area refresh runs until player info has loaded.
    /// </summary>
    void Update()
    {
        if (PlayerManager.SP.hasLoadedInfo)
        {
            cashText.text = PlayerManager.SP.GetCash().ToString("N0");

            int playerLevel = PlayerManager.SP.GetPlayerLevel();
            if (!GameUtils.IsInTankMode()) //car mode
            {
                // Past level 39 this calls DebugUI.LocalStopSpelen every frame that the condition
                // holds.
                if (playerLevel > 39)
                {
                    DebugUI.LocalStopSpelen();
                }

                if (playerLevel > prevPlayerLevel && prevPlayerLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_UP", "Game") + " " + playerLevel, new Color(1.0f, 0.9f, 0.0f), 5.0f);
                    // The level-up sound's pitch rises slightly with level: at level 20 it plays
                    // at 1.0 + 20 * 0.005 = 1.1.
                    AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1.0f, true, 1.0f + playerLevel * 0.005f);

                    //Save new level to photonNetwork
                    if (PhotonNetwork.room != null)
                    {
                        Hashtable customProperties = new Hashtable();
                        customProperties["plevel"] = PlayerManager.SP.GetPlayerLevel();
                        if (PhotonNetwork.connected)
                        {
                            PhotonNetwork.SetPlayerCustomProperties(customProperties);
                        }
                    }

                    // After a player level-up, the car unlock and purchase checks run again,
                    // because these may depend on the new level.
                    PlayerManager.SP.CheckIfWeUnlockedNewCars();
                    PlayerManager.SP.CheckIfWeCanBuyNewCars();
                }
                prevPlayerLevel = playerLevel;
                // GetCarLevel is scaled to tenths and truncated, so 0.37 becomes car level 3. A
                // rise from 2 to 3 triggers the feedback. Reaching exactly 1.0 gives level 10 and
                // plays the "maxed" message and sound instead of the normal level-up.
                int carLevel = (int)(GameUtils.GetCarLevel() * 10.0f);
                if (carLevel > prevCarLevel && prevCarLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("LEVEL_UP_CAR", "Game") + " " + carLevel, new Color(1.0f, 0.9f, 0.0f), 5.0f);

                    if (GameUtils.GetCarLevel() == 1f)
                    {
                        EventGUI.SP.ShowFeedback(Language.Get("CAR_MAXED", "Game"), Color.white, 5.0f);
                        AudioManager.SP.PlaySound("lvl-max");
                    }
                    else
                    {
                        AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1.0f, true, 1.0f + carLevel * 0.005f);
                    }
                }
                prevCarLevel = carLevel;

                playerLevelText.text = Language.Get("PLAYER_LEVEL", "Game") + ": " + PlayerManager.SP.GetPlayerLevel();
                carProgressText.text = Language.Get("CAR_PROGRESS", "Game") + ": " + carLevel;
                GameObject player = GameManager.SP.GetPlayer();
                if (player)
                {
                    // The bar shows progress within the current tenth: 0.37 * 10 % 1 gives about
                    // 0.7. At exactly 1.0 the modulo would give 0, so level 10 forces a full bar.
                    float targetLevel = (GameUtils.GetCarLevel() * 10.0f) % 1.0f;
                    if (carLevel == 10)
                    {
                        targetLevel = 1.0f;
                    }
                    carProgressBar.sliderValue = targetLevel;
                }
                // The player bar shows the fractional part of the level. For example, 7.4 - 7
                // fills it to 0.4.
                playerLevelProgressBar.sliderValue = PlayerManager.SP.GetPlayerLevelFloat() - PlayerManager.SP.GetPlayerLevel();
            }
            else //tank mode
            {
                // Tank mode follows the same first-read and level-up pattern for the battle level,
                // publishing it as "blevel". It makes no car unlock checks.
                int battlelevel = PlayerManager.SP.GetPlayerBattleLevel();
                if (battlelevel > prevBattleLevel && prevBattleLevel != -1)
                {
                    EventGUI.SP.ShowFeedback(Language.Get("TANKBATTLE_LEVEL_UP", "TankBattle") + " " + battlelevel, new Color(1.0f, 0.9f, 0.0f), 5.0f);
                    AudioManager.SP.PlaySound("lvl-up", Camera.main.transform, false, 1.0f, true, 1.0f + battlelevel * 0.005f);

                    //Save new level to photonNetwork
                    if (PhotonNetwork.room != null)
                    {
                        Hashtable customProperties = new Hashtable();
                        customProperties["blevel"] = battlelevel;
                        if (PhotonNetwork.connected)
                        {
                            PhotonNetwork.SetPlayerCustomProperties(customProperties);
                        }
                    }
                }
                prevBattleLevel = battlelevel;

                playerLevelText.text = Language.Get("TANKBATTLE_WINPROGRESS_NO1", "TankBattle");
                playerLevelProgressBar.sliderValue = 0.0f;

                carProgressText.text = Language.Get("TANKBATTLE_WINPROGRESS", "TankBattle");
                carProgressBar.sliderValue = 0.0f;

                // While a tank battle event is active and enabled, both bars are reused as score
                // meters. The top bar shows the first ranked player's "score" property and the
                // other shows the event's currentScore, each divided by scoreToWin. With
                // scoreToWin 10 and a score of 4, the bar fills to 0.4. If the "score" property is
                // missing, the top bar stays at 0.
                if (EventManager.SP.currentEvent && EventManager.SP.currentEvent.GetType() == typeof(Event_TankBattle) && EventManager.SP.currentEvent.enabled)
                {
                    float maxScore = ((Event_TankBattle)EventManager.SP.currentEvent).scoreToWin;
                    float player2Score = ((Event_TankBattle)EventManager.SP.currentEvent).currentScore;
                    float playerScore = 0;
                    if (EventManager.SP.rankedPlayers[0].customProperties["score"] != null)
                    {
                        playerScore = (float)EventManager.SP.rankedPlayers[0].customProperties["score"];
                    }
                    playerLevelProgressBar.sliderValue = playerScore / maxScore;
                    carProgressBar.sliderValue = player2Score / maxScore;
                }
            }
        }
        RefreshSafeArea();
    }

    /// <summary>
    /// Used on non-mobile platforms. It turns off the touch controls, then moves the multiplier and
    /// nitro gauges to fixed positions that do not leave room for touch buttons.
    /// </summary>
    public void DisableMobileButtons()
    {
        if (MobileGUI.SP != null)
        {
            MobileGUI.SP.OnDisable();
        }
        mobileButtons.gameObject.SetActive(false);
        multiplierObject.transform.localPosition = new Vector3(multiplierObject.transform.localPosition.x, 175.3572f, multiplierObject.transform.localPosition.z);
        nitroObject.transform.localPosition = new Vector3(-85f, 54f, nitroObject.transform.localPosition.z);
    }

    public void SetIntroText(string text_key)
    {
        IntroText.text = Language.Get(text_key, "Game");
    }

    /// <summary>
    /// Coroutine. After a 2 second pause it starts a 3 second ease-in-out fade of the fade panel to
    /// transparent, and schedules the panel's deactivation 2.1 seconds later through GUIUtils. The
    /// tutorial calls below run right after the tween starts, not after it ends.
    /// </summary>
    public IEnumerator FadeToGame()
    {
        yield return new WaitForSeconds(2.0f);
        TweenAlpha tween = TweenAlpha.Begin(FadePanel.gameObject, 3.0f, 0.0f);
        tween.method = UITweener.Method.EaseInOut;
        GUIUtils.SP.Deactivate(FadePanel.gameObject, 2.1f);
        //Start tutorial after fading screen;

        if (GameUtils.IsInTankMode())
        {
            if (!Tutorial.DoneTankTutorial())
                TutorialGUI.SP.InvokeTankTutorial();
        }
        else
        {
            if (Tutorial.DoingTutorial())
            {
                TutorialGUI.SP.InvokeEnd();
            }
        }
    }

    public void StartFadeOut()
    {
        fadeOut.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called with the current nitro amount. The flame's alpha moves 30% of the way toward 1 while
    /// the amount drops, and toward 0 otherwise. Starting from 0 while draining, alpha goes 0.3,
    /// then 0.51, and so on.
    /// </summary>
    public void SetBoostBar(float amount)
    {
        if (amount < prevNitro)
        {
            nitroFire.alpha -= (nitroFire.alpha - 1.0f) * 0.3f;
        }
        else
        {
            nitroFire.alpha -= (nitroFire.alpha - 0.0f) * 0.3f;
        }
        // A 0.01 margin is added to the fill before it is used to place the flame.
        nitroBar.fillAmount = amount + 0.01f;


        Vector3 pos = nitroBar.transform.localPosition;
        Vector3 scale = nitroBar.transform.localScale;
        // The flame is placed at the top of the visible fill. With a fill of 0.51 and a bar
        // y-scale of 200, it sits at the bar's y + (0.01 * 200) + 100 = y + 102.
        float currentFillMaxPos = pos.y + (nitroBar.fillAmount - 0.5f) * scale.y + 100.0f;


        Vector3 firePos = nitroFire.transform.localPosition;
        firePos.y = currentFillMaxPos;
        nitroFire.transform.localPosition = firePos;

        prevNitro = amount;
    }

    /// <summary>
    /// Reuses the multiplier gauge as a weapon cooldown meter. A negative value means the weapon is
    /// ready: the bar is full and the bullet icon is shown. Otherwise the bar fills as 1 - value,
    /// so 0.25 of cooldown left shows 0.75. The rapid-fire flag shows or hides the background and
    /// "x" sprites.
    /// </summary>
    public void SetFirecooldown(float value, bool rapidFire)
    {
        multiplierBar.enabled = true;
        float fillAmount = 1.0f - value;

        if (value < 0)
        {
            multiplierBar.fillAmount = 1.0f;
            bulletIcon.enabled = true;
        }
        else
        {
            multiplierBar.fillAmount = fillAmount;
            bulletIcon.enabled = false;
        }

        if (rapidFire)
        {
            multiplierBackground.enabled = true;
            multiplierX.enabled = true;
        }
        else
        {
            multiplierBackground.enabled = false;
            multiplierX.enabled = false;
        }
    }

    public void SetMultiplier(float multiplier)
    {
        // In tank mode the gauge belongs to SetFirecooldown, so multiplier updates are ignored.
        if (GameUtils.IsInTankMode())
            return;

        if (multiplier < 2) // hide text
        {
            // The fade-out starts only while the background is fully opaque. Once a tween has
            // begun, alpha is below 1, so later calls do not restart it.
            if (multiplierBackground.alpha == 1.0f)
            {
                multiplierBar.fillAmount = 0.0f;
                GUIUtils.AlphaTween(multiplierBar, 0.0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(multiplierX, 0.0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(multiplierBackground, 0.0f, 0.5f, UITweener.Method.EaseOut);
                for (int i = 0; i < multiplierTexts.Length; i++)
                {
                    GUIUtils.AlphaTween(multiplierTexts[i], 0.0f, 0.5f, UITweener.Method.EaseOut);
                }
            }
        }
        else
        {
            // The fade-in only starts while the background sprite is disabled, which is the case
            // after SetFirecooldown without rapid fire. The enable flags are then set on every
            // call.
            if (!multiplierBackground.enabled)
            {
                GUIUtils.AlphaTween(multiplierBar, 1.0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(multiplierX, 1.0f, 0.5f, UITweener.Method.EaseOut);
                GUIUtils.AlphaTween(multiplierBackground, 1.0f, 0.5f, UITweener.Method.EaseOut);
                for (int i = 0; i < multiplierTexts.Length; i++)
                {
                    GUIUtils.AlphaTween(multiplierTexts[i], 1.0f, 0.5f, UITweener.Method.EaseOut);
                }
            }

            multiplierX.enabled = true;
            multiplierBackground.enabled = true;
            multiplierBar.enabled = true;
            // The integer part picks which digit sprite is shown: element i is shown when i + 1
            // equals the digit. For example, 3.6 shows multiplierTexts[2]. The fractional part
            // becomes the bar target, so 3.6 makes the bar move 25% of the way toward 0.6 each
            // call.
            int digit = (int)multiplier;

            for (int i = 0; i < multiplierTexts.Length; i++)
            {
                multiplierTexts[i].enabled = false;
                if (i + 1 == digit)
                {
                    multiplierTexts[i].enabled = true;
                }
            }

            float fillAmount = (multiplier - digit);
            // At digit 5 the bar moves toward full instead of toward the fraction.
            if (digit != 5)
            {
                multiplierBar.fillAmount -= (multiplierBar.fillAmount - fillAmount) * 0.25f;
            }
            else
            {
                multiplierBar.fillAmount -= (multiplierBar.fillAmount - 1.0f) * 0.25f;
            }
        }
    }

    /// <summary>
    /// Zero scores are shown as empty strings rather than "0", so an idle combo leaves no number on
    /// screen.
    /// </summary>
    public void UpdateStuntText(int comboScore, int sequenceScore, string firstLine, string otherLines)
    {
        stuntComboScore.text = comboScore == 0 ? "" : comboScore.ToString("N0");
        stuntSequenceScore.text = sequenceScore == 0 ? "" : sequenceScore.ToString("N0");
        stuntText.text = firstLine;
        stuntTextSmall.text = otherLines;
    }
    public void PopStuntText()
    {
        // Resetting before Play restarts the scale "pop" from its beginning, even if a previous
        // pop is still running.
        stuntText.GetComponent<TweenScale>().Reset();
        stuntText.GetComponent<TweenScale>().Play(true);
    }

    /// <summary>
    /// The only place the Rewired map category changes in this class. Setting true limits input to
    /// the UI-only maps, and false restores the default gameplay maps.
    /// </summary>
    public static bool showingMenu { 
        get { return m_showingMenu; }
        set
        {
            m_showingMenu = value;
            RewiredCD3.SwitchToMapCategory(value ? RewiredCD3.CD3_RewiredCategoryMaps.UIOnly : RewiredCD3.CD3_RewiredCategoryMaps.Default);
        }
    }

    private static bool m_showingMenu = false;

    /// <summary>
    /// Switches input to the UI map, hides the HUD and touch controls, and shows the menu. It fills
    /// the level progress panel and sets the connection status line.
    /// </summary>
    public void OpenMenu()
    {
        GameGUI.showingMenu = true;
        ingamePanel.gameObject.SetActive(false);
        MobileGUI.SP.OnDisable();
        mobileButtons.gameObject.SetActive(false);
        menuBG.gameObject.SetActive(true);
        menu.gameObject.SetActive(true);
        SetLevelProgress();

        if (!GameUtils.IsMobile())
        {
            Cursor.visible = true;
        }

        if (GameUtils.IsInTankMode())
        {
            // don't show shop button in option menu. As it doesn't seem to work in tank-multiplayer and will give an error
            garageButton_Menu.gameObject.SetActive(false);
            optionsKeys.selectOnDown = quitKeys;
            quitKeys.selectOnUp = optionsKeys;
        }

        // The status line follows the first case that matches: connected online shows the ping; a
        // blocked connection; connecting not allowed, which shows nothing in tank battle builds;
        // otherwise disconnected.
        if (PhotonNetwork.connected && !PhotonNetwork.offlineMode)
        {
            menuPingText.text = Language.Get("MENU_CONNECT_CON", "Game") + " " + PhotonNetwork.GetPing();
        }
        else if (PlatformQualitySettings.connectBlocked)
        {
            menuPingText.text = Language.Get("MENU_CONNECT_BLOCK", "Game");
        }
        else if (!PlatformQualitySettings.mayConnect)
        {
            if (GameUtils.buildSettings.tankBattle)
            {
                menuPingText.text = "";
            }
            else
            {
                menuPingText.text = Language.Get("MENU_CONNECT_NOT", "Game");
            }
        }
        else
        {
            menuPingText.text = Language.Get("MENU_CONNECT_DISC", "Game");
        }

        if (GameUtils.HasJoystick())
        {
            //select button that nav to / from.
            UICamera.selectedObject = resumeButton;
        }
    }

    /// <summary>
    /// Closes the options menu first if it is open, then restores the HUD. On standalone builds the
    /// cursor and UI-only input stay on only while the shady dealer popup is still showing. Other
    /// non-mobile platforms always return to gameplay input.
    /// </summary>
    public void CloseMenu()
    {
        if (OptionsGUI.SP.optionsOpen)
        {
            OptionsGUI.SP.OnPress_CloseOptions();
        }
        menuBG.gameObject.SetActive(false);
        menu.gameObject.SetActive(false);
        ingamePanel.gameObject.SetActive(true);

        if (GameUtils.IsMobile())
        {
            mobileButtons.gameObject.SetActive(true);
            GameGUI.showingMenu = false;
        }
        else
        {
            DisableMobileButtons();
            if (GameUtils.IsStandalone())
            {
                Cursor.visible = shadyDealerPanel.gameObject.activeInHierarchy;
                GameGUI.showingMenu = Cursor.visible;
            }
            else
            {
                GameGUI.showingMenu = false;
            }
        }
    }

    /// <summary>
    /// Returns from options to the pause menu and saves player info. If the saved name differs from
    /// the Photon player name, it copies the saved name to Photon.
    /// </summary>
    public void CloseOptions()
    {
        menu.gameObject.SetActive(true);
        options.gameObject.SetActive(false);
        PlayerManager.SP.SaveInfo(false);
        if (PhotonNetwork.playerName != PlayerManager.SP.playerName)
        {
            PhotonNetwork.playerName = PlayerManager.SP.playerName;
        }

        if (GameUtils.HasJoystick())
        {
            //select button that nav to / from.
            UICamera.selectedObject = resumeButton;
        }
    }
    /// <summary>
    /// Spawns a new "+amount" label under the container for each call, with reset local position
    /// and rotation and a scale of 50. Nothing here removes it.
    /// </summary>
    public void AddCashFeedback(int amount)
    {
        Transform cashAdded = Instantiate(cashAddedPrefab) as Transform;
        cashAdded.parent = cashAddedContainer;
        cashAdded.transform.localPosition = Vector3.zero;
        cashAdded.transform.localRotation = Quaternion.identity;
        cashAdded.transform.localScale = Vector3.one * 50.0f;
        cashAdded.GetComponent<UILabel>().text = "+" + amount.ToString("N0");
    }

    public void ShowNextLevelButton()
    {
        if (GameUtils.buildSettings.demoVersion)
        {
            Debug.Log("demo version");
            return;
        }
        Cursor.visible = true;
        nextLevelButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignored in demo builds and in tank mode. The badge count keeps the highest value seen, so
    /// calling with 2 and then 1 still shows 2.
    /// </summary>
    public void ShowGarageButton(int numNewCars)
    {
        if (!GameUtils.buildSettings.demoVersion)
        {
            if (GameUtils.IsInTankMode())
            {
                return;
            }

            Cursor.visible = true;
            garageButton.gameObject.SetActive(true);

            garageNewCarsToUnlock = (numNewCars > garageNewCarsToUnlock) ? numNewCars : garageNewCarsToUnlock;
            garageNewCarsText.text = garageNewCarsToUnlock.ToString();
        }
    }

    /// <summary>
    /// Toggles the shady dealer popup against the in-game panel, and on mobile against the touch
    /// buttons too. On standalone builds the cursor and UI-only input follow the popup's state. On
    /// other platforms the cursor stays hidden while showingMenu follows the popup.
    /// </summary>
    public void SetShadyDealerPopup(bool active)
    {
        Debug.Log("OPEN POPUP");
        shadyDealerPanel.gameObject.SetActive(active);
        ingamePanel.gameObject.SetActive(!active);
        if (GameUtils.IsMobile())
        {
            mobileButtons.gameObject.SetActive(!active);
        }
        if (!active)
        {
            MobileGUI.SP.OnDisable();
        }

        if (GameUtils.IsStandalone())
        {
            Cursor.visible = active;
            GameGUI.showingMenu = Cursor.visible;
        }
        else
        {
            GameGUI.showingMenu = active;
            Cursor.visible = false;
        }
    }
    void ShadyNoPressed()
    {
        SetShadyDealerPopup(false);
    }
    /// <summary>
    /// Closes the popup, then starts the race directly if ShadyDealerStart.shouldWinShadyDealer is
    /// set. Otherwise it opens a yes/no popup whose answer goes to
    /// ShadyDealerStart.SP.ShadyButtonClicked.
    /// </summary>
    void ShadyYesPressed()
    {
        SetShadyDealerPopup(false);
        if (ShadyDealerStart.shouldWinShadyDealer)
        {
            ShadyDealerStart.SP.StartRace();
        }
        else
        {
            GUIUtils.SP.ShowPopupYesNo(Language.Get("SHADY_EVENT_TEXT", "Game"), Language.Get("SHADY_IAP", "Game"), Language.Get("SHADY_YES", "Game"), Language.Get("SHADY_NO", "Game"), ShadyDealerStart.SP.ShadyButtonClicked);
        }
    }

    public void OnPress_FreeCash()
    {
        FreeCreditsGUI.SP.OpenFreeCredits();
    }
}
