/*
 * Central game-state and UI controller that other scripts reach through its singleton Instance.
 * Each Open method sets gameState, Time.timeScale and which panels are visible. Update turns the
 * Escape key into a back action based on gameState and advances timeGame only while Playing. Level
 * loading, stars and unlocks go through LevelManager, while the chosen level index, controller
 * type and rate-us choices are kept in PlayerPrefsX keys. Pause, rate-us and config set timeScale
 * to 0, and the play, main menu and select-level screens restore it to 1.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using CnControls;
using CyneVik;
using CyneVik.Labirinth;
using CyneVik.GameConstructor;
using CyneVik.Utils;

public class GameplayManager : Singleton<GameplayManager>
{
    #region VARIABLES_UI
    /// <summary>
    /// The obstacle scripts read this and act only while it is Playing, and Update uses it to pick
    /// the Escape action.
    /// </summary>
    public GameState gameState;

    //GUI-WINDOWS
    [Header("GUI-Windows")]
    public GameObject backgroundCanvas;
    public GameObject mainMenuPanel;
    public GameObject selectLevelPanel;
    public GameObject inGamePanel;

    //GUI-DIALOGS
    [Header("GUI-Dialogs")]
    public GameObject pausePanel;
    public GameObject finishPanel;
    public GameObject completeGamePanel;
    public GameObject rateUsPanel;
    public GameObject configPanel;

    //GUI-ADDITIONAL
    [Header("GUI-Additional")]
    public GameObject rateUsButtonSelectLevel;

    public Button closeRateUsButton;

    /// <summary>
    /// Star objects on the finish dialog; OpenFinishDialog uses the first three.
    /// </summary>
    public GameObject[] starsFinish;
    public Text[] targetStarTimeTexts;
    public Text levelNumberTextInLevel;
    public Text totalTimeText;

    #endregion

    #region VARIABLES_CONTROLLER
    //CONTROLLER-TYPE
    [Header("Controller config")]
    [HideInInspector]
    public ControllerType controllType;
    public SimpleJoystick joystickVisual;
    public GameObject joysticGameObject;
    public GameObject accelerometrGameObject;
    #endregion

    #region VARIABLES_GAMEPLAY
    [HideInInspector]
    public float timeGame = 0;
    /// <summary>
    /// Count of Player-tagged objects. UpdateCountPlayer sets it from a scene search, and each
    /// spawned clone raises it by one.
    /// </summary>
    [HideInInspector]
    public int totalPlayerOnField = 0;
    /// <summary>
    /// A rate-us prompt is offered on level indices that are nonzero multiples of this value, for
    /// example 10, 20 and 30 with the default of 10.
    /// </summary>
    public int eachLevelRateUs = 10;
    #endregion

    #region MENU_ACTIONS
    void Start()
    {
        ConfigGame();
        OpenMainMenu();
        // In test mode the in-game panel opens straight after the menu, and OpenInGamePanel then
        // skips LoadLevel.
        if(SingletonPrefab<GameConstructor>.Instance.testMode)
            OpenInGamePanel();
    }
    void ConfigGame()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Restores the saved controller choice, using 0 when nothing has been stored.
        controllType = (ControllerType)PlayerPrefsX.GetInt("controllerTypePlayer", 0);
        LevelManager.Instance.UpdateSelectLevelItems();
    }

    // Update is called once per frame
    void Update()
    {
        // Escape works as a back key; in MainMenu it does nothing.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (gameState)
            {
                case GameState.MainMenu:
                    break;
                case GameState.SelectLevel:
                    OpenMainMenu();
                    break;
                case GameState.Playing:
                    OpenPausePanel();
                    break;
                case GameState.Pause:
                    ResumeGameButton();
                    break;
                case GameState.RateUs:
                    // A rate-us panel opened from level select is closed through its button
                    // listener, which returns to SelectLevel; one opened during play is dismissed
                    // by resuming.
                    if (selectLevelPanel.activeSelf)
                        closeRateUsButton.onClick.Invoke();
                    else
                        ResumeGameButton();
                    break;
            }
        }

        // Stops the level timer in every state except Playing, including Finish, which leaves
        // timeScale at 1.
        if (gameState != GameState.Playing)
            return;
        timeGame += Time.deltaTime;
    }

    void OpenMainMenu()
    {
        Time.timeScale = 1;
        gameState = GameState.MainMenu;
        mainMenuPanel.SetActive(true);
        backgroundCanvas.SetActive(true);
        selectLevelPanel.SetActive(false);
        inGamePanel.SetActive(false);
        pausePanel.SetActive(false);
        finishPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        configPanel.SetActive(false);
        rateUsPanel.SetActive(false);
    }

    public void OpenPausePanel()
    {
        Time.timeScale = 0;
        gameState = GameState.Pause;
        pausePanel.SetActive(true);

        // Mutes every player's sounds while paused; ResumeGameButton unmutes them.
        PlayerSoundController[] allSounds = FindObjectsOfType<PlayerSoundController>();
        for (int i = 0; i < allSounds.Length; i++)
        {
            allSounds[i].MuteAll();
        }
        backgroundCanvas.SetActive(false);
        configPanel.SetActive(false);
        finishPanel.SetActive(false);
        completeGamePanel.SetActive(false);
    }

    public void OpenSelectLevelPanel()
    {
        Time.timeScale = 1;
        gameState = GameState.SelectLevel;
        selectLevelPanel.SetActive(true);
        backgroundCanvas.SetActive(true);
        // Unloads the current level before the level list is shown.
        LevelManager.Instance.ClearLevel();
        // The rate-us button is hidden once the player has chosen to rate.
        rateUsButtonSelectLevel.SetActive(!PlayerPrefsX.GetBool("rateUsLater",false));
        mainMenuPanel.SetActive(false);
        inGamePanel.SetActive(false);
        pausePanel.SetActive(false);
        finishPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        configPanel.SetActive(false);
        LevelManager.Instance.UpdateSelectLevelItems();
    }

    public void OpenFinishDialog()
    {
        gameState = GameState.Finish;
        int selectedLevelIndex = PlayerPrefsX.GetInt("selectedLevel");
        int countStars = LevelManager.Instance.GetCountStarsByTime(timeGame);
        GameAnalytics.OnLevelFinish();
        Click4OfferEventTracker.SendEvent("level" + selectedLevelIndex);
        // Example: with 30 levels, finishing index 29 for the first time shows the complete-game
        // panel once. Later finishes of that level fall through to the normal finish dialog.
        if (selectedLevelIndex + 1 == LevelManager.Instance.levelDatas.Length && !PlayerPrefsX.GetBool("finishGameLater", false))
        {
            PlayerPrefsX.SetBool("finishGameLater", true);
            LevelManager.Instance.UnlockLevel(selectedLevelIndex);
            completeGamePanel.SetActive(true);
            finishPanel.SetActive(false);
        }
        else
        {
            totalTimeText.text = CyneVik.Labirinth.Utils.FormatTime(timeGame, true);
            for (int i = 0; i < targetStarTimeTexts.Length; i++)
            {
                targetStarTimeTexts[i].text = LevelManager.Instance.GetTargetStarText(i);
            }
            // Hides all three stars, then shows and replays the animation of the first countStars,
            // so countStars must be between 0 and 3.
            for (int i = 0; i < 3; i++)
            {
                starsFinish[i].SetActive(false);
            }
            for (int i = 0; i < countStars; i++)
            {
                starsFinish[i].SetActive(true);
                starsFinish[i].GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
            }

            finishPanel.SetActive(true);
            completeGamePanel.SetActive(false);
        }
        // Stars are saved and the next level is unlocked in both branches.
        LevelManager.Instance.SetCountStars(selectedLevelIndex, countStars);
        LevelManager.Instance.UnlockNextLevel(true);
        SoundManager.Instance.PlayFinishSound();
    }

    public void OpenInGamePanel()
    {
        Time.timeScale = 1;
        gameState = GameState.Playing;
        int selectedLevelIndex = PlayerPrefsX.GetInt("selectedLevel");

        levelNumberTextInLevel.text = (selectedLevelIndex + 1).ToString();
        joystickVisual.gameObject.SetActive(controllType == ControllerType.Joystick);
        timeGame = 0;
        // Example: with eachLevelRateUs 10, index 10 (shown as level 11) opens the prompt unless
        // the player has rated or already dismissed it on that level; index 0 never does.
        // OpenRateUsPanel then switches gameState to RateUs and timeScale to 0 after this method
        // set Playing, so the timer waits until the prompt is closed.
        if (selectedLevelIndex != 0 && selectedLevelIndex % eachLevelRateUs == 0 && !PlayerPrefsX.GetBool("rateUsLater", false) && !PlayerPrefsX.GetBool("rateUsLaterInThisLevel_" + selectedLevelIndex, false))
            OpenRateUsPanel(true);
        else
            rateUsPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        selectLevelPanel.SetActive(false);
        pausePanel.SetActive(false);
        finishPanel.SetActive(false);
        backgroundCanvas.SetActive(false);
        completeGamePanel.SetActive(false);
        if(!SingletonPrefab<GameConstructor>.Instance.testMode)
            LevelManager.Instance.LoadLevel(selectedLevelIndex);
        // Recounts Player-tagged objects after the level load call.
        UpdateCountPlayer();
        inGamePanel.SetActive(true);

    }

    public void UpdateCountPlayer()
    {
        GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
        totalPlayerOnField = playerObjects.Length;
    }

    public void OpenRateUsPanel(bool fromGame = false)
    {
        Time.timeScale = 0;
        gameState = GameState.RateUs;
        rateUsPanel.SetActive(true);

        pausePanel.SetActive(false);
        completeGamePanel.SetActive(false);
        finishPanel.SetActive(false);
        // Clears listeners left by earlier openings, so closing uses only the current fromGame
        // value.
        closeRateUsButton.onClick.RemoveAllListeners();
        closeRateUsButton.onClick.AddListener(delegate
        {
            rateUsPanel.SetActive(false);
            Time.timeScale = 1;
            // Closing from play resumes the level and marks it so the prompt is not shown for it
            // again; otherwise it returns to level select.
            if (fromGame)
            {
                gameState = GameState.Playing;
                int selectedLevelIndex = PlayerPrefsX.GetInt("selectedLevel");
                PlayerPrefsX.SetBool("rateUsLaterInThisLevel_" + selectedLevelIndex, true);
            }
            else
            {
                gameState = GameState.SelectLevel;
            }

            SoundManager.Instance.PlayClickSound();
        });
    }

    public void OpenConfigMenu()
    {
        Time.timeScale = 0;
        gameState = GameState.Config;
        configPanel.SetActive(true);
        // Removing old listeners first keeps repeated openings from stacking duplicate handlers.
        joysticGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        accelerometrGameObject.GetComponent<Button>().onClick.RemoveAllListeners();

        // The visible button names the current mode, so clicking the joystick button switches to
        // the accelerometer and shows the other button; the handler below does the reverse.
        joysticGameObject.GetComponent<Button>().onClick.AddListener(delegate
            {
                controllType = ControllerType.Acceleromter;
                PlayerPrefsX.SetInt("controllerTypePlayer", (int)controllType);
                accelerometrGameObject.SetActive(true);
                joysticGameObject.SetActive(false);
                joystickVisual.gameObject.SetActive(false);
                SoundManager.Instance.PlayClickSound();
            }
            );

        accelerometrGameObject.GetComponent<Button>().onClick.AddListener(delegate
            {
                controllType = ControllerType.Joystick;
                PlayerPrefsX.SetInt("controllerTypePlayer", (int)controllType);
                joysticGameObject.SetActive(true);
                joystickVisual.gameObject.SetActive(true);
                accelerometrGameObject.SetActive(false);
                SoundManager.Instance.PlayClickSound();
            }
            );

        // Shows the button and joystick visual that match the saved mode.
        controllType = (ControllerType)PlayerPrefsX.GetInt("controllerTypePlayer", 0);
        if (controllType == ControllerType.Joystick)
        {
            joystickVisual.gameObject.SetActive(true);
            joysticGameObject.SetActive(true);
            accelerometrGameObject.SetActive(false);
        }
        else
        {
            joystickVisual.gameObject.SetActive(false);
            joysticGameObject.SetActive(false);
            accelerometrGameObject.SetActive(true);
        }
    }

    public void MoreGames()
    {
        // Opens the app's store page, built from its bundle identifier.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }

    public void RateUs()
    {
        // Marks the player as having rated, which hides later rate-us prompts and the select-level
        // button.
        PlayerPrefsX.SetBool("rateUsLater", true);
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }
    #endregion

    #region ACTIONS_BUTTONS

    public void RestartGame()
    {
        // On the finish screen, the stored index is lowered by one unless it is the last level,
        // and OpenInGamePanel then reloads from it. For example, with 30 levels a stored 5 becomes
        // 4, while a stored 29 stays 29.
        if(gameState == GameState.Finish)
        {
            int selectedLevelIndex = PlayerPrefsX.GetInt("selectedLevel");
            if (selectedLevelIndex != LevelManager.Instance.levelDatas.Length - 1)
            {
                selectedLevelIndex--;
                PlayerPrefsX.SetInt("selectedLevel", selectedLevelIndex);
            }
        }
        Time.timeScale = 1;
        gameState = GameState.Playing;
        timeGame = 0;
        GameAnalytics.OnLevelRestart();
        OpenInGamePanel();

    }

    public void ResumeGameButton()
    {
        Time.timeScale = 1;
        PlayerSoundController[] allSounds = FindObjectsOfType<PlayerSoundController>();
        for (int i = 0; i < allSounds.Length; i++)
        {
            allSounds[i].UnmuteAll();
        }
        pausePanel.SetActive(false);
        rateUsPanel.SetActive(false);
        gameState = GameState.Playing;
    }

    public void NextLevelButton()
    {
        Time.timeScale = 1;
        gameState = GameState.Playing;
        timeGame = 0;
        pausePanel.SetActive(false);
        finishPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        SoundManager.Instance.PlayClickSound();
        // Hides the pause and finish dialogs and calls LevelManager's LoadLevel with no index,
        // resetting the timer but leaving the other panels as they are.
        LevelManager.Instance.LoadLevel();
    }

    public void RestartLevel()
    {
        // Resets the timer and reloads without changing gameState, timeScale or any panel.
        timeGame = 0;
        LevelManager.Instance.LoadLevel();
    }
    #endregion
}
