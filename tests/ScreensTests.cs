// Tests of the screens and the stage flow, run through the example's scene setups as a player runs them.
using System.Linq;
using Example;
using Example.Scenes;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Tests that boot scenes through Host, send keys, taps and pad buttons, and check the active scene
/// name, dumped text lines and provider state.
/// </summary>
public class ScreensTests
{
    /// <summary>
    /// ScreensRoom is registered before any test runs, built by Play.Room(20), so tests can start
    /// in play without going through the title flow.
    /// </summary>
    static ScreensTests() => Engine.RegisterScene("ScreensRoom", () => Play.Room(20));

    static string Scene => SceneManager.GetActiveScene().name;
    static AttributeProvider Attrs => StateDispatcher.playerUpgradeProvider.attributeProvider;
    static HighScoreManager Hsm => Object.FindObjectOfType<HighScoreManager>();

    /// <summary>
    /// Each tap holds a key for two frames and then waits two, so repeated taps register as
    /// separate presses.
    /// </summary>
    static void Tap(KeyCode key, int times = 1)
    {
        for (int i = 0; i < times; i++) { Host.Press(key); Host.Run(2); Host.Release(key); Host.Run(2); }
    }

    static void Pad(InputControlType button) { Host.Pad(button); Host.Run(2); }

    /// <summary>
    /// Single throws when the name is missing or duplicated, which fails the test.
    /// </summary>
    static Color TextColor(string name) => Object.FindObjectsOfType<tk2dTextMesh>().Single(t => t.gameObject.name == name).color;

    [Fact]
    public void MobileTitleShowsBestScoreSlidesOffTheCardThenStarts()
    {
        // With PlayerPrefs cleared, the stored best is 0, shown as seven digits.
        PlayerPrefs.DeleteAll();
        Host.Boot("Mobile_TitleScreen");
        Host.Run(2);
        Assert.Contains("text HighScore: High Score\\n0000000", Host.Dump());
        Assert.Contains("music TitleScreen", Host.Dump());
        // One SettingsAdapter exists after boot, and the check after the reload shows that a
        // second one is not added.
        Assert.Single(Object.FindObjectsOfType<SettingsAdapter>());
        var cam = Object.FindObjectOfType<tk2dCamera>().transform;
        // A click slides the camera off the card to (0, 0, -10) within 50 frames without leaving
        // the scene; Start then goes to the intro.
        Host.Click();
        Host.Run(50);
        Assert.Equal(new Vector3(0f, 0f, -10f), cam.position);
        Assert.Equal("Mobile_TitleScreen", Scene);
        Pad(InputControlType.Start);
        Assert.Equal("Mobile_IntroScene", Scene);
        // Back at the title the data scene is not loaded again.
        SceneManager.LoadScene("Mobile_TitleScreen");
        Host.Run(3);
        Assert.Single(Object.FindObjectsOfType<SettingsAdapter>());
    }

    [Theory]
    [InlineData(0, "IntroScene")]
    [InlineData(4, "TitleScreen")]
    [InlineData(5, "IntroScene")]
    public void DesktopTitleMenuWrapsAndRunsTheItemState(int ups, string scene)
    {
        Host.Boot("TitleScreen");
        Assert.Equal(Color.red, TextColor("PressStart"));
        Tap(KeyCode.Return);
        Assert.Contains("text StartGame: Start Game", Host.Dump());
        Assert.DoesNotContain("PressStart", Host.Dump());
        Tap(KeyCode.UpArrow, ups);
        // Up from the first of three items lands on the last: 4 ups is Quit, 5 is Easy.
        string current = new[] { "StartGame", "Quit", "Easy" }[ups % 3];
        Assert.Equal(Color.red, TextColor(current));
        // The two items that are not selected must be white.
        Assert.Equal(2, new[] { "StartGame", "Easy", "Quit" }.Count(n => TextColor(n) == Color.white));
        Assert.Equal(GameObject.Find(current).transform.position, Object.FindObjectOfType<TitleScreenRoot>().selector.transform.position);
        // M mutes the music and the dump reports it.
        Tap(KeyCode.M);
        Assert.True(StateDispatcher.audioManager.music.mute);
        Assert.Contains("sound muted", Host.Dump());
        // Z chooses the selected item: Quit sets hasQuit and stays on the title, while the other
        // items load IntroScene.
        Tap(KeyCode.Z);
        Host.Run(1);
        Assert.Equal(scene, Scene);
        Assert.Equal(current == "Quit", Application.hasQuit);
    }

    [Theory]
    [InlineData("Mobile_IntroScene")]
    [InlineData("IntroScene")]
    public void IntroWaitsThenStartsTheFirstStage(string scene)
    {
        Host.Boot(scene);
        // After 60 frames, Start is ignored: the scene stays and no Continue prompt shows. Seventy
        // more frames bring the prompt, and a click moves to the announcer for the first area.
        Host.Run(60);
        Pad(InputControlType.Start);
        Assert.Equal(scene, Scene);
        Assert.DoesNotContain("text Continue", Host.Dump());
        Host.Run(70);
        Assert.Contains("text Continue:", Host.Dump());
        Host.Click();
        Host.Run(2);
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
        Assert.Contains("text AreaName: NegaJailAreaOne", Host.Dump());
    }

    [Theory]
    [InlineData(0, "NegaJailAreaOne", "FullAreaGenerator", "NegaJailTheme")]
    [InlineData(7, "BirdroBossScene", "BirdroBossScene", "BossTheme")]
    [InlineData(15, "FinalArea", "FinalArea", "FinalArea")]
    public void AreaAnnouncerNamesTheStageThenLoadsIt(int stage, string name, string scene, string music)
    {
        Host.Boot("HallAnnouncer");
        StateDispatcher.gameModeProvider.currentStage = stage;
        // nextScene is taken from the stage just set, so the announcer names stage 0, 7 or 15.
        StateDispatcher.gameModeProvider.nextScene = StateDispatcher.gameModeProvider.GetCurrentStage();
        SceneManager.LoadScene("Mobile_AreaAnnouncer");
        // For the first 100 frames the announcer shows the name and a tip with no music. Six
        // frames later the stage scene is loaded with its theme.
        Host.Run(100);
        Assert.Contains("text AreaName: " + name, Host.Dump());
        Assert.Matches("text Tip:  .+ ", Host.Dump());
        Assert.DoesNotContain("music ", Host.Dump());
        Host.Run(6);
        Assert.Equal(scene, Scene);
        Assert.Contains("music " + music, Host.Dump());
    }

    [Fact]
    public void ClearingAStageReachesTheHallAnnouncerWhichAddsTheBonusAndMovesOn()
    {
        Host.Boot("ScreensRoom");
        // ClearArea reaches HallAnnouncer on the next frame and counts one cleared stage. After 80
        // more frames it is in MidHall, the stage index is 1, and the bonus is 65 times the
        // cleared stage's score.
        StateDispatcher.ClearArea();
        Host.Run(1);
        Assert.Equal("HallAnnouncer", Scene);
        Assert.Equal(1, Hsm.stagesCleared);
        Host.Run(80);
        Assert.Equal("MidHall", Scene);
        Assert.Equal(1, StateDispatcher.gameModeProvider.currentStage);
        Assert.Equal(GameStatsProvider.stagesScores["NegaJailAreaOne"] * 65f, StateDispatcher.resultsProvider.scoreCategories[ResultsProvider.STAGE_BONUS]);
        Assert.Contains("music MidHall", Host.Dump());
    }

    [Theory]
    [InlineData(2, "Mobile_PowerUpScene")]
    [InlineData(1, "Mobile_AreaAnnouncer")]
    public void LeavingTheMidHallGoesToThePowerUpsWithTwoGems(int gems, string scene)
    {
        // Two gems lead to the power-up scene, and one gem skips it.
        Host.Boot("MidHall");
        Attrs.Gems = gems;
        Host.Run(40);
        Tap(KeyCode.X);
        Host.Run(8);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void AfterTheLastStageTheScoreIsKeptAndTheOutroSingsWithNoPrompt()
    {
        Host.Boot("HallAnnouncer");
        // Starting on the last stage makes the hall announcer end the game: the outro plays, the
        // stage index resets to 0 and the final score is BEAT_GAME_POINTS.
        StateDispatcher.gameModeProvider.currentStage = StateDispatcher.gameModeProvider.stagesLayoutData.stageLayout.Length - 1;
        Host.Run(80);
        Assert.Equal("OutroScene", Scene);
        Assert.Equal(0, StateDispatcher.gameModeProvider.currentStage);
        Assert.Equal(HighScoreManager.BEAT_GAME_POINTS, Hsm.finalScore);
        // Even after 200 frames, Start does not leave the outro and no prompt shows.
        Host.Run(200);
        Pad(InputControlType.Start);
        Assert.Equal("OutroScene", Scene);
        Assert.DoesNotContain("text Continue", Host.Dump());
        Assert.Contains("music SayByeLullaby", Host.Dump());
    }

    [Fact]
    public void MobilePowerUpTappedOfferIsTakenAndPlayGoesOn()
    {
        Host.Boot("Mobile_PowerUpScene");
        Attrs.Gems = 3;
        Host.Run(1);
        var ui = Object.FindObjectOfType<Mobile_PowerUpUI>();
        string first = Host.Dump();
        // Left at the first offer changes no dump line except the first.
        Tap(KeyCode.LeftArrow);
        Assert.Equal(first.Split('\n').Skip(1), Host.Dump().Split('\n').Skip(1));
        // Five Rights stop at the last offer, index 3, instead of wrapping.
        Tap(KeyCode.RightArrow, 5);
        Assert.Equal(Color.white, ui.buyButtons[3].buttonAdapter.buttonSprite.color);
        // A tap on the second offer selects it.
        Host.Click(new Vector2(-30f, 30f));
        Host.Run(2);
        Assert.Equal(Color.white, ui.buyButtons[1].buttonAdapter.buttonSprite.color);
        Assert.Equal(Color.gray, ui.buyButtons[3].buttonAdapter.buttonSprite.color);
        string name = ui.CurrentVRI.name;
        Assert.Contains("text PowerName: " + name, Host.Dump());
        Assert.Contains("text PowerDescription: " + ui.CurrentVRI.description, Host.Dump());
        // Z takes the selected offer: the power is gained, gems go from 3 to 1, one power-up is
        // counted, and 50 frames later the next area is announced.
        Tap(KeyCode.Z);
        Assert.Contains("text GotItem: You Got " + name, Host.Dump());
        Assert.True(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp(name));
        Assert.Equal(1, Attrs.Gems);
        Assert.Equal(1, Hsm.powerUpCollected);
        Host.Run(50);
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
    }

    [Fact]
    public void DesktopPowerUpPickWrapsAndBackBuys()
    {
        Host.Boot("PowerUpScene");
        // Four offer names are filled in as soon as the scene boots.
        Assert.Equal(4, Object.FindObjectsOfType<tk2dTextMesh>().Count(t => t.gameObject.name.StartsWith("PowerName") && t.text.Length > 0));
        Host.Run(50);
        // Up from the first offer wraps to Offer3, and X buys it; the next frame is the announcer.
        Tap(KeyCode.UpArrow);
        var ui = Object.FindObjectOfType<PowerUpUI>();
        Assert.Equal(GameObject.Find("Offer3").transform.position, ui.selectSquare.transform.position);
        string name = ui.CurrentVRI.name;
        Tap(KeyCode.X);
        Host.Run(1);
        Assert.True(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp(name));
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
    }

    [Fact]
    public void LosingALifeCountsDownThenPlayGoesOnWithOneLifeLess()
    {
        Host.Boot("ScreensRoom");
        Host.Run(2);
        float lives = Attrs.GetRuntimeValue(AttributeProvider.LIVES);
        // With lives left, GameOver goes to LifeLossScene and shows the current count. After 75
        // frames the count is one lower and Continue shows.
        StateDispatcher.GameOver();
        Host.Run(2);
        Assert.Equal("LifeLossScene", Scene);
        Assert.Contains("text LivesLeft: Lives x " + lives, Host.Dump());
        Assert.DoesNotContain("ContinueLabel", Host.Dump());
        Host.Run(75);
        Assert.Contains("text LivesLeft: Lives x " + (lives - 1), Host.Dump());
        Assert.Contains("text ContinueLabel: Continue", Host.Dump());
        // A tap on Continue.
        Host.Click(new Vector2(0f, -60f));
        Host.Run(3);
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
        // Back in play, the lost life stays lost and one death is counted.
        SceneManager.LoadScene("ScreensRoom");
        Host.Run(2);
        Assert.Equal(lives - 1, Attrs.GetRuntimeValue(AttributeProvider.LIVES));
        Assert.Equal(1, Hsm.deathCount);
    }

    [Fact]
    public void GameOverTalliesTheRunThenAcceptStartsAFreshOne()
    {
        Host.Boot("ScreensRoom");
        Host.Run(2);
        Attrs.SetIn(AttributeProvider.LIVES, 0);
        Attrs.SetIn(AttributeProvider.CASH, 250);
        Attrs.IncreaseRValue(AttributeProvider.TOTAL_CASH, 250);
        for (int i = 0; i < 3; i++) StateDispatcher.gameLoop.AddToEnemyToll();
        StateDispatcher.GameOver();
        Host.Run(3);
        Assert.Equal("Mobile_GameOverScene", Scene);
        // These values total a final score of 550.
        Assert.Equal(550, Hsm.finalScore);
        // The board counts up: at first it shows leading zeros, not 550, and no Kills line. After
        // 150 frames every tally line is shown.
        Assert.Contains("text FinalScore: 0000", Host.Dump());
        Assert.DoesNotContain("text FinalScore: 0000550", Host.Dump());
        Assert.DoesNotContain("text Kills", Host.Dump());
        Host.Run(150);
        string dump = Host.Dump();
        foreach (var line in new[] { "Coins: 000250", "Kills: 000003", "PowerUps: 000000", "ClearBonus: 000000", "Stages: 000000", "Time: 00:00", "FinalScore: 0000550" })
            Assert.Contains("text " + line, dump);
        // Z starts a fresh run: cash is 0 and, back in play, the kill toll is 0.
        Tap(KeyCode.Z);
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
        Assert.Equal(0f, Attrs.Cash);
        SceneManager.LoadScene("ScreensRoom");
        Host.Run(2);
        Assert.Equal(0, Hsm.enemyToll);
    }

    [Fact]
    public void GameOverIsLoadedOnce()
    {
        Host.Boot("ScreensRoom");
        Host.Run(2);
        Attrs.SetIn(AttributeProvider.LIVES, 0);
        StateDispatcher.GameOver();
        // Exactly one scene load is queued for the game-over scene.
        Assert.Equal(1, Setup.PendingLoads.Count);
    }

    [Fact]
    public void GameOverBackReturnsToTheTitle()
    {
        Host.Boot("Mobile_GameOverScene");
        // Backspace on the game-over screen returns to the title.
        Tap(KeyCode.Backspace);
        Host.Run(1);
        Assert.Equal("Mobile_TitleScreen", Scene);
    }

    [Fact]
    public void ResultsShowTheBonusesThenBankTheSkillPoints()
    {
        Host.Boot("HallAnnouncer");
        StateDispatcher.resultsProvider.AddCashBonus(40);
        StateDispatcher.resultsProvider.AddRegularBonus(7);
        float banked = Attrs.SkillPoints;
        SceneManager.LoadScene("Results");
        Host.Run(2);
        // The skill total is between 1.1 and 1.4 times 107, the sum of the row's 0, 7 and 100. Its
        // ceiling is banked as soon as the results load.
        float total = StateDispatcher.resultsProvider.scoreCategories[ResultsProvider.SKILL_TOTAL];
        Assert.InRange(total, 107f * 1.1f, 107f * 1.4f);
        Assert.Contains("text ResultsNumbers: 0\\n7\\n100\\n \\n \\n \\n" + Mathf.Ceil(total), Host.Dump());
        Assert.Equal(banked + Mathf.Ceil(total), Attrs.SkillPoints);
        // Z before the prompt is ignored. After 140 frames the prompt shows, and X leaves without
        // banking the total a second time.
        Tap(KeyCode.Z);
        Assert.Equal("Results", Scene);
        Assert.DoesNotContain("PressContinue", Host.Dump());
        Host.Run(140);
        Assert.Contains("text PressContinue:", Host.Dump());
        Tap(KeyCode.X);
        Host.Run(1);
        Assert.Equal(banked + Mathf.Ceil(total), Attrs.SkillPoints);
        Assert.Equal("Mobile_AreaAnnouncer", Scene);
    }

    [Fact]
    public void TappedPauseButtonStopsPlayAndTheMenuBrowsesPowersShowsSettingsAndClosesOnStart()
    {
        Host.Boot("ScreensRoom");
        var powers = StateDispatcher.playerUpgradeProvider.powerUpsProvider;
        powers.GetPowerUp(PowerUpProvider.IRON_FIST);
        powers.GetPowerUp(PowerUpProvider.SPEED_CHARM);
        Host.Run(2);
        // A click at (140, 100) hits the pause button.
        Host.Click(new Vector2(140f, 100f));
        Host.Run(2);
        Assert.True(StateDispatcher.gameLoop.gamePaused);
        Assert.Contains("text PauseCash: $" + Attrs.Cash.ToString("000000"), Host.Dump());
        Assert.Contains("text PauseItemName: No Item", Host.Dump());
        float time = Hsm.totalTime;
        var player = Object.FindObjectOfType<PlayerController>().transform;
        Vector3 at = player.position;
        // While paused, Right does not move the player and the total time does not advance.
        Host.Press(KeyCode.RightArrow);
        Host.Run(20);
        Host.Release(KeyCode.RightArrow);
        Assert.Equal(at, player.position);
        Assert.Equal(time, Hsm.totalTime);
        var pause = StateDispatcher.mobilePauseUI;
        // Z opens the powers page, where Right and Left step through the powers in the order they
        // were gained; X returns to the main page.
        Tap(KeyCode.Z);
        Assert.Equal(new Vector3(0, 0, 20), pause.powerScreen.transform.localPosition);
        Assert.Contains("text PausePowerName: IronFist", Host.Dump());
        Tap(KeyCode.RightArrow);
        Assert.Contains("text PausePowerName: SpeedCharm", Host.Dump());
        Assert.Equal(1, pause.powerViewIndex);
        Tap(KeyCode.LeftArrow);
        Assert.Contains("text PausePowerName: IronFist", Host.Dump());
        Tap(KeyCode.X);
        Assert.Equal(new Vector3(0, 0, 20), pause.mainScreen.transform.localPosition);
        // Settings is reached only by a tap; a tap beside a button does nothing.
        Host.Click(new Vector2(0f, -60f));
        Host.Run(2);
        Assert.DoesNotContain("Border:", Host.Dump());
        Host.Click(new Vector2(0f, -40f));
        Host.Run(2);
        Assert.Contains("text BorderedText: Border: Off", Host.Dump());
        // Start closes the menu from the settings page, moves that page to y -5000, and play
        // resumes.
        Pad(InputControlType.Start);
        Assert.False(StateDispatcher.gameLoop.gamePaused);
        Assert.Equal(-5000f, pause.settingsScreen.transform.localPosition.y);
        Host.Press(KeyCode.RightArrow);
        Host.Run(20);
        Assert.True(player.position.x > at.x);
    }

    [Fact]
    public void BestFinalScoreIsKeptAndShownOnTheTitle()
    {
        // With prefs cleared, beating the game stores 50000 as the best score. A later run that
        // ends at 0 does not replace it, so the title shows 0050000.
        PlayerPrefs.DeleteAll();
        Host.Boot("HallAnnouncer");
        StateDispatcher.gameModeProvider.currentStage = StateDispatcher.gameModeProvider.stagesLayoutData.stageLayout.Length - 1;
        Host.Run(80);
        Assert.Equal("OutroScene", Scene);
        Host.Boot("ScreensRoom");
        Attrs.SetIn(AttributeProvider.LIVES, 0);
        StateDispatcher.GameOver();
        Host.Run(2);
        Assert.Equal(0, Hsm.finalScore);
        Host.Boot("Mobile_TitleScreen");
        Host.Run(1);
        Assert.Contains("text HighScore: High Score\\n0050000", Host.Dump());
    }
}
