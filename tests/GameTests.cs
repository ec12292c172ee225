/*
 * Exercises the maze game end to end through Host: every test begins with Host.Build, advances the
 * scene with text commands given to Host.Run, then asserts on GameplayManager fields, PlayerPrefs
 * keys and objects found in the scene. Start and Play set up the main menu or a running level.
 * Output captures what commands print to Console, so sound, analytics and gizmo messages can be
 * checked. PlayerPrefs and the GameplayManager singleton are shared between tests, which is why
 * the assembly attribute turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CyneVik.Labirinth;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the game through the example's scene and commands, on the stand-in player loop.
public class GameTests
{
    /// <summary>
    /// These properties are evaluated on every access, so they reflect the scene after the latest
    /// command rather than a value cached earlier in the test.
    /// </summary>
    static GameplayManager Gm => GameplayManager.Instance;
    static PlayerController[] Balls => UnityEngine.Object.FindObjectsOfType<PlayerController>();
    /// <summary>
    /// Indexes the first ball, so it throws while no ball exists, as in the level select panel
    /// where Balls is empty.
    /// </summary>
    static Rigidbody Ball => Balls[0].GetComponent<Rigidbody>();
    /// <summary>
    /// Null when the current level has no door; RestartNextLevelAndRestartLevel relies on this for
    /// level index 1.
    /// </summary>
    static Door Door => UnityEngine.Object.FindObjectOfType<Door>();

    static void Start(bool testMode = false)
    {
        Host.Build(testMode);
        // A zero-length wait lets the scene's startup run before any assertion.
        // StartShowsMainMenuWithSavedSettings sets PlayerPrefs between Build and this wait so the
        // game reads them on startup.
        Host.Run("wait 0");
    }

    static void Play(int level = 0)
    {
        Start();
        // Level indices are zero-based: Play(2) shows "3" as the level number.
        PlayerPrefs.SetInt("selectedLevel", level);
        Host.Run("OpenInGamePanel");
    }

    static void Run(params string[] commands)
    {
        foreach (var command in commands) Host.Run(command);
    }

    static string Output(params string[] commands)
    {
        var console = Console.Out;
        var output = new StringWriter();
        // Output from every command in the batch is collected; the finally block restores the old
        // writer even when a command throws.
        Console.SetOut(output);
        try { Run(commands); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// First throws when no object has this name; the search covers all Transforms, including
    /// inactive panels only if FindObjectsOfType returns them.
    /// </summary>
    static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject;

    [Fact]
    public void StartShowsMainMenuWithSavedSettings()
    {
        // Both values are zeroed first, so the later checks for 60 and NeverSleep prove that the
        // game set them.
        Application.targetFrameRate = Screen.sleepTimeout = 0;
        Host.Build(false);
        PlayerPrefs.SetInt("controllerTypePlayer", 1);
        Run("wait 0");
        Assert.Equal(GameState.MainMenu, Gm.gameState);
        Assert.True(Gm.mainMenuPanel.activeSelf && !Gm.inGamePanel.activeSelf);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(ControllerType.Acceleromter, Gm.controllType);
        // Item text is the level number, a space, then one asterisk per saved star: no stars gives
        // "1 ", two gives "1 **".
        Assert.Equal("1 ", LevelManager.Instance.selectLevelItems[0].GetComponent<Text>().text);

        // In test mode the build goes straight to Playing with one ball.
        Start(testMode: true);
        Assert.Equal(GameState.Playing, Gm.gameState);
        Assert.Single(Balls);
    }

    [Fact]
    public void EscapeGoesBack()
    {
        Start();
        // Escape steps back one screen. In play it toggles pause, and with the rate-us panel open
        // it returns to whichever state that panel was opened from.
        Run("OpenSelectLevelPanel", "Escape");
        Assert.Equal(GameState.MainMenu, Gm.gameState);
        Play();
        Run("Escape");
        Assert.Equal(GameState.Pause, Gm.gameState);
        Run("Escape");
        Assert.Equal(GameState.Playing, Gm.gameState);
        Run("OpenRateUsPanel", "Escape");
        Assert.Equal(GameState.Playing, Gm.gameState);
        Run("OpenSelectLevelPanel", "OpenRateUsPanel", "Escape");
        Assert.Equal(GameState.SelectLevel, Gm.gameState);
    }

    [Fact]
    public void LevelTimerRunsOnlyWhilePlaying()
    {
        Play();
        Run("wait 1");
        // Allows a few hundredths around one second. The identical range after the paused wait
        // shows the timer did not advance while paused.
        Assert.InRange(Gm.timeGame, 0.99f, 1.03f);
        Run("OpenPausePanel", "wait 1");
        Assert.InRange(Gm.timeGame, 0.99f, 1.03f);
    }

    [Fact]
    public void LevelSelectShowsLocksStarsAndPlaysOpenLevels()
    {
        Play();
        // Set after Play, so the star count is read when the panel is opened.
        PlayerPrefs.SetInt("levelStars_0", 2);
        Run("OpenSelectLevelPanel");
        Assert.Empty(Balls);
        Assert.True(Gm.rateUsButtonSelectLevel.activeSelf);
        Assert.Equal("1 **", Find("Item1").GetComponent<Text>().text);
        // Item2 is level index 1, still locked, so the click leaves the state unchanged.
        Run("click Item2");
        Assert.Equal(GameState.SelectLevel, Gm.gameState);
        // RateUs sets rateUsLater to 1, which hides the rate-us button the next time the panel
        // opens.
        Run("RateUs", "OpenSelectLevelPanel");
        Assert.False(Gm.rateUsButtonSelectLevel.activeSelf);
        Run("click Item1");
        Assert.Equal(GameState.Playing, Gm.gameState);
        Assert.Single(Balls);
    }

    [Fact]
    public void InGamePanelShowsLevelJoystickAndRateUsPrompt()
    {
        Play();
        Assert.Equal("1", Gm.levelNumberTextInLevel.text);
        Assert.True(Gm.joystickVisual.gameObject.activeSelf);
        Assert.Equal(1, Gm.totalPlayerOnField);
        Assert.False(Gm.rateUsPanel.activeSelf);
        // Rebuilds with controller type 1 and level index 2: the joystick is hidden and the
        // rate-us prompt appears.
        Host.Build(false);
        PlayerPrefs.SetInt("controllerTypePlayer", 1);
        PlayerPrefs.SetInt("selectedLevel", 2);
        Run("wait 0", "OpenInGamePanel");
        Assert.Equal("3", Gm.levelNumberTextInLevel.text);
        Assert.False(Gm.joystickVisual.gameObject.activeSelf);
        Assert.True(Gm.rateUsPanel.activeSelf);
    }

    [Fact]
    public void RateUsPromptConditions()
    {
        Play(1);
        Assert.False(Gm.rateUsPanel.activeSelf);
        // Levels 1 and 0 do not prompt. At level 2, once the prompt has been closed or RateUs
        // used, reopening the level shows no prompt.
        Play(0);
        Assert.False(Gm.rateUsPanel.activeSelf);
        Play(2);
        Run("click CloseRateUs", "OpenInGamePanel");
        Assert.False(Gm.rateUsPanel.activeSelf);
        Play(2);
        Run("RateUs", "OpenInGamePanel");
        Assert.False(Gm.rateUsPanel.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndMutesBalls()
    {
        Play();
        // With timeScale at 0 the push does not move the ball. After resuming it takes effect and
        // x becomes positive.
        Run("OpenPausePanel", "push 1 0", "wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Ball.GetComponent<AudioSource>().mute);
        Assert.Equal(0, Ball.transform.position.x);
        Run("ResumeGameButton");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Ball.GetComponent<AudioSource>().mute);
        Assert.True(Ball.transform.position.x > 0);
    }

    [Fact]
    public void FinishDialogCountsAndSavesStars()
    {
        Play();
        // Twelve seconds lies between the 10 and 20 second thresholds, so finishing gives 2 stars.
        // It saves them, unlocks level 1, selects it, and shows "0:20" as the two-star target.
        Run("wait 12");
        var output = Output("K");
        Assert.Equal(2, Gm.starsFinish.Count(s => s.activeSelf));
        Assert.StartsWith("0:12.", Gm.totalTimeText.text);
        Assert.Equal("0:20", Gm.targetStarTimeTexts[1].text);
        Assert.Equal(2, PlayerPrefs.GetInt("levelStars_0"));
        Assert.Equal(1, PlayerPrefs.GetInt("levelUnlocked_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedLevel"));
        foreach (var line in new[] { "Star2 restarts", "level finished", "event level0", "plays finish" })
            Assert.Contains(line, output);
        Assert.DoesNotContain("Star3", output);
    }

    [Fact]
    public void StarsByTimeAtEachThreshold()
    {
        Start();
        // Each threshold is inclusive: 10 gives 3 stars, 10.01 and 20 give 2, 30 gives 1, 30.01
        // gives 0.
        Assert.Equal(new[] { 3, 2, 2, 1, 0 }, new[] { 10, 10.01f, 20, 30, 30.01f }.Select(LevelManager.Instance.GetCountStarsByTime));
    }

    [Fact]
    public void UnlockNextLevelStopsAtTheLast()
    {
        Start();
        // With false the next level is unlocked but selectedLevel stays put. With true the
        // selection also advances, except at index 2, where it stays 2 and levelUnlocked_3 is
        // never set.
        LevelManager.Instance.UnlockNextLevel(false);
        Assert.Equal(1, PlayerPrefs.GetInt("levelUnlocked_1"));
        Assert.Equal(0, PlayerPrefs.GetInt("selectedLevel"));
        LevelManager.Instance.UnlockNextLevel(true);
        Assert.Equal(1, PlayerPrefs.GetInt("selectedLevel"));
        PlayerPrefs.SetInt("selectedLevel", 2);
        LevelManager.Instance.UnlockNextLevel(true);
        Assert.Equal(2, PlayerPrefs.GetInt("selectedLevel"));
        Assert.Equal(0, PlayerPrefs.GetInt("levelUnlocked_3"));
    }

    [Fact]
    public void CompleteGamePanelOnlyOnFirstFinishOfLastLevel()
    {
        Play(2);
        // The first finish of level index 2 shows the complete-game panel. After a restart the
        // same finish shows the ordinary finish panel.
        Run("K");
        Assert.True(Gm.completeGamePanel.activeSelf && !Gm.finishPanel.activeSelf);
        Run("RestartGame", "K");
        Assert.True(!Gm.completeGamePanel.activeSelf && Gm.finishPanel.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("selectedLevel"));
    }

    [Fact]
    public void RateUsAndMoreGamesOpenTheStore()
    {
        Start();
        Run("OpenSelectLevelPanel", "OpenRateUsPanel");
        // The rate-us panel freezes time; closing it restores timeScale 1 and returns to
        // SelectLevel.
        Assert.Equal(0, Time.timeScale);
        Run("click CloseRateUs");
        Assert.Equal(GameState.SelectLevel, Gm.gameState);
        Assert.Equal(1, Time.timeScale);
        const string store = "[url] opens http://play.google.com/store/apps/details?id=com.example.maze";
        // MoreGames and RateUs print the same store link, but only RateUs sets rateUsLater.
        Assert.Contains(store, Output("MoreGames"));
        Assert.Equal(0, PlayerPrefs.GetInt("rateUsLater"));
        Assert.Contains(store, Output("RateUs"));
        Assert.Equal(1, PlayerPrefs.GetInt("rateUsLater"));
    }

    [Fact]
    public void ConfigMenuSwitchesAndSavesControls()
    {
        Start();
        // JoystickButton stores 1 and leaves accelerometrGameObject active; AccelerometerButton
        // stores 0 and swaps which object is active.
        Run("OpenConfigMenu", "click JoystickButton");
        Assert.Equal(1, PlayerPrefs.GetInt("controllerTypePlayer"));
        Assert.True(Gm.accelerometrGameObject.activeSelf && !Gm.joysticGameObject.activeSelf);
        Run("click AccelerometerButton");
        Assert.Equal(0, PlayerPrefs.GetInt("controllerTypePlayer"));
        Assert.True(!Gm.accelerometrGameObject.activeSelf && Gm.joysticGameObject.activeSelf);
    }

    [Fact]
    public void RestartNextLevelAndRestartLevel()
    {
        Play();
        // RestartGame replays level 1, which has a door. NextLevelButton moves on to level index
        // 1, which has none.
        Run("K", "RestartGame");
        Assert.Equal("1", Gm.levelNumberTextInLevel.text);
        Assert.NotNull(Door);
        Run("K", "NextLevelButton");
        Assert.Equal(GameState.Playing, Gm.gameState);
        Assert.Null(Door);
        // RestartLevel returns the ball to x 0 and resets the level timer to near zero.
        Run("move 1 1", "wait 1", "RestartLevel");
        Assert.Equal(0, Ball.transform.position.x);
        Assert.InRange(Gm.timeGame, 0, 0.03f);
    }

    [Fact]
    public void CheatKeyOpensFinishDialog()
    {
        Start();
        // The K command opens the finish dialog even straight from the main menu.
        Run("K");
        Assert.Equal(GameState.Finish, Gm.gameState);
        Assert.True(Gm.finishPanel.activeSelf);
    }

    [Fact]
    public void AccelerationArrowsPushDown()
    {
        Play();
        // Entering the arrows at (3, 0) plays their sound. After 0.2 s the ball moves downward
        // along y only.
        Assert.Contains("Arrows plays accelerate", Output("move 3 0"));
        Run("wait 0.2");
        Assert.True(Ball.velocity.y < -1 && Ball.velocity.x == 0);
    }

    [Fact]
    public void BlackAreaPullsAndKills()
    {
        Play();
        // Just beside the black area the ball is pulled toward negative x. Inside it, at (-6,
        // 0.2), the ball dies and one second later respawns at x 0.
        Run("move -5.45 0");
        Assert.True(Ball.velocity.x < 0);
        Run("move -6 0.2");
        Assert.False(Balls[0].isAlive);
        Run("wait 1");
        Assert.True(Balls[0].isAlive);
        Assert.Equal(0, Ball.transform.position.x);
    }

    [Fact]
    public void BouncerLightsForTimeActiveAndPushesAway()
    {
        Play();
        // The light object is fetched before contact so its visibility can be checked at 0.2 s
        // (on) and 0.3 s (off).
        var light = UnityEngine.Object.FindObjectOfType<Bouncer>().active;
        Assert.Contains("Bouncer plays bounce", Output("move 5.7 0"));
        Assert.True(Ball.velocity.x < 0);
        Run("wait 0.2");
        Assert.True(light.activeSelf);
        Run("wait 0.1");
        Assert.False(light.activeSelf);
    }

    [Fact]
    public void ButtonDoorOpensBlueDoorWhilePressed()
    {
        Play();
        // Colours are compared as strings. Standing on the button at (0, 3) disables the door
        // collider and makes its colour fully transparent, and the ButtonDoor gizmo draws a line
        // from button to door.
        Assert.Equal(Color.blue.ToString(), Door.mainDoor.color.ToString());
        Run("move 0 3");
        Assert.False(Door.GetComponent<Collider>().enabled);
        Assert.Equal(0, Door.mainDoor.color.a);
        Assert.Contains("line (0.00, 3.00, 0.00) to (2.00, 3.00, 0.00)", Output("select ButtonDoor"));
        Run("move 0 0");
        Assert.True(Door.GetComponent<Collider>().enabled);
    }

    [Theory]
    [InlineData(ColorDoor.Green, true, false, false)]
    [InlineData(ColorDoor.Red, false, true, true)]
    public void ButtonDoorColours(ColorDoor colour, bool startClosed, bool closedAfterEntry, bool closedAfterExit)
    {
        // Green starts closed, opens on entry and stays open after exit. Red starts open, closes
        // on entry and stays closed after exit.
        Play();
        UnityEngine.Object.FindObjectOfType<ButtonDoor>().colorDoor = colour;
        Door.GetComponent<Collider>().enabled = startClosed;
        Run("move 0 3");
        Assert.Equal(closedAfterEntry, Door.GetComponent<Collider>().enabled);
        Run("move 0 0");
        Assert.Equal(closedAfterExit, Door.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void ClonePadClonesTheBallThenLocks()
    {
        Play();
        // Stepping onto the pad at (1, -3) and back adds a second ball whose checkpoint x is 0. A
        // second pass adds none, and the ready marker stays hidden until 10 s have passed.
        Run("move 1 -3", "move 0 -3");
        Assert.Equal(2, Balls.Length);
        Assert.Equal(2, Gm.totalPlayerOnField);
        Assert.Equal(0, Balls[1].checkpointPos.x);
        Run("move 1 -3", "move 0 -3");
        Assert.Equal(2, Balls.Length);
        var ready = UnityEngine.Object.FindObjectOfType<ClonePlayer>().passive;
        Assert.False(ready.activeSelf);
        Run("wait 10");
        Assert.True(ready.activeSelf);
    }

    [Fact]
    public void DentPullsTowardItsCentre()
    {
        Play();
        // At -2.6 the dent pulls the ball toward negative x. Its gizmos print two circles, of
        // radius 0.65 and 0.4.
        Run("move -2.6 0");
        Assert.True(Ball.velocity.x < 0);
        var gizmos = Output("select Dent");
        Assert.Contains("radius 0.65", gizmos);
        Assert.Contains("radius 0.4", gizmos);
    }

    [Fact]
    public void GradientBlendsBottomToTop()
    {
        Start();
        var vertices = Host.Mesh(Find("Title"));
        // Vertices at y 0 get red 0 and all others get 255. Flattening every vertex to one height
        // still leaves alpha at 255.
        Assert.All(vertices, v => Assert.Equal(v.position.y == 0 ? 0 : 255, v.color.r));
        var flat = vertices.Select(v => new UIVertex { position = new Vector3(v.position.x, 0), color = Color.white }).ToList();
        Find("Title").GetComponent<Gradient>().ModifyVertices(flat);
        Assert.All(flat, v => Assert.Equal(255, v.color.a));
    }

    [Fact]
    public void NicerOutlineAddsEightShiftedCopies()
    {
        Start();
        var outline = Find("Subtitle").GetComponent<NicerOutline>();
        var vertices = Host.Mesh(outline.gameObject);
        // 54 vertices are eight outline copies of the 6-vertex quad (48) followed by the original
        // 6. The copies sit at distinct offsets, drawn with red 0 and alpha 128.
        Assert.Equal(54, vertices.Count);
        Assert.Equal(8, vertices.Take(48).Chunk(6).Select(q => (q[0].position.x, q[0].position.y)).Distinct().Count());
        Assert.All(vertices.Take(48), v => Assert.Equal((0, 128), (v.color.r, v.color.a)));
        Assert.All(vertices.Skip(48), v => Assert.Equal(255, v.color.r));
        // Each component is clamped to ±600, so (1000, -700) becomes (600, -600).
        outline.effectDistance = new Vector2(1000, -700);
        Assert.True(outline.effectDistance == new Vector2(600, -600));
    }
}
