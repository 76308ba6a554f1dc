/*
 * Drives the whole game through typed host commands: menu, sign-in, tutorial, play, sharks, win
 * and lose, pause, sound options and quitting. Each test starts from the menu in a fresh world
 * made by the GameTest base class. It then checks scene indexes, UI texts, settings values and log
 * lines. The tests rely on timing: each "wait" advances game time, so thresholds like 6.5 s or 7 s
 * are chosen to fall on either side of a scheduled change.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each thing the game offers, through the scenes as the host builds them.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Menu_MakesTheManagersOnce_ShowsTheBanner_LabelsSignIn_AndPatrols()
    {
        // The Decor object patrols, so after 1.5 s its x must have grown; at start the label reads
        // "Sign out", showing the user is already signed in.
        float decorStart = GameObject.Find("Decor").transform.position.x;
        Run("wait 1.5");
        Assert.True(GameObject.Find("Decor").transform.position.x > decorStart);
        Assert.Equal("Sign out", Find<Text>("Text").text);
        OpenGame();
        // Returning to the menu loads scene 0 a second time. Each manager must still exist once,
        // which shows the managers are not made again on each load. The banner log appears twice,
        // once per menu load.
        Run("click MainCamera RestartApp", "wait 1.5");
        Assert.Equal(0, Application.loadedLevel);
        foreach (string manager in new[] { "AddManager", "IniFileManager", "ScoreManager", "LeaderBoardManager", "ToastManager" })
            Assert.Single(Engine.Objects().FindAll(go => go.name == manager + "(Clone)"));
        Assert.Equal(2, Count("banner at the bottom shown"));
    }

    [Fact]
    public void SignInOut_TogglesWithToasts()
    {
        // Signing out and back in takes a wait after each click. The toasts are read from the log,
        // and the label flips between "Sign in" and "Sign out".
        Run("wait 1.5", "click Menu LoginLogout", "wait 1.5");
        Assert.Equal("Sign in", Find<Text>("Text").text);
        Run("click Menu LoginLogout", "wait 1.5");
        Assert.True(Logged("callshortToast(\"Connecting to Google Play...\")"));
        Assert.True(Logged("callshortToast(\"Sign in to Google Play successfull!\")"));
        Assert.Equal("Sign out", Find<Text>("Text").text);
    }

    [Fact]
    public void LeaderboardAndAchievements_ShowWhenSignedIn_AskToSignInOtherwise()
    {
        // While signed in, the leaderboard and an unticked achievement are logged. After signing
        // out, each of the two buttons logs the sign-in request once, giving a count of 2.
        Run("wait 0.1", "click Menu openLeaderboard", "click Menu openAchievements");
        Assert.True(Logged("[play games] leaderboard LEADERBOARD_ID_TOP_10_LOWEST_TIME"));
        Assert.True(Logged("[ ] ACHIEVEMENT_ID_FIRST_TRY"));
        Run("click Menu LoginLogout", "click Menu openLeaderboard", "click Menu openAchievements");
        Assert.Equal(2, Count("Please sign in to Google Play and try again."));
    }

    [Fact]
    public void Tutorial_TipsFollowEverySevenSeconds_WithFliesAndAShark_ThenSkips()
    {
        // Tips change every 7 seconds. One fly at the first tip, two at the second, and no shark
        // until the third tip; the fourth tip must come without any logged exception.
        Run("click Menu startGame", "wait 1");
        Text tip = Find<Text>("GameOverTxt");
        Assert.Equal("C A T C H  A  F L Y!", tip.text);
        Assert.Single(GameObject.FindGameObjectsWithTag("Fly"));
        Run("wait 7");
        Assert.Equal("T R Y  L O O P  A R O U N D  A  S C R E E N!", tip.text);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Fly").Length);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Shark"));
        Run("wait 7");
        Assert.Equal("S H A R K  A T A C K!", tip.text);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Shark"));
        Run("wait 7");
        Assert.Equal("G R E E N   F L Y  =  E N E R G Y!", tip.text);
        Assert.False(Logged("[exception]"));
        Run("click MainCamera skipTutorial", "wait 0.1");
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void Play_TapJumpsTowardThePoint_AndTheSpiderHangsOnTheStrandItReaches()
    {
        OpenGame();
        Run("wait 1");
        // 38 strands show and 48 are hidden, 86 in all; with none revealed yet the net text reads
        // 0%. The energy bar starts near a third and the music at 0.7.
        Assert.Equal(38, Net.activeSegments.Count);
        Assert.Equal(48, Net.NumberOfInactiveSegments);
        Assert.Equal("0%", Find<Text>("NetTxt").text);
        Assert.Equal(0.33f, Find<Image>("EnergyBar").fillAmount, 2);
        Assert.Equal(0.7f, Camera.main.GetComponent<AudioSource>().volume, 3);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Clouds"));
        Vector3 start = Player.transform.position;
        // A tap above the spider gives it an upward speed over 2.9. Half a second later it hangs
        // on a strand: it has a parent, is more than 0.5 higher and has zero velocity.
        Run("tap 40 10");
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y > 2.9f);
        Run("wait 0.5");
        Assert.NotNull(Player.transform.parent);
        Assert.True(Player.transform.position.y > start.y + 0.5f);
        Assert.Equal(Vector2.zero, Player.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void Flies_ANormalFlyRevealsTwoStrands_AGreenOneAddsEnergy()
    {
        OpenGame();
        Run("wait 2");
        float moveTime = Spawner.SharkMoveTime;
        // The first catch only settles the count. The second must reveal exactly two strands and
        // shorten the shark move time.
        CatchFly(false);
        int hidden = Net.NumberOfInactiveSegments;
        CatchFly(false);
        Assert.Equal(hidden - 2, Net.NumberOfInactiveSegments);
        Assert.True(Spawner.SharkMoveTime < moveTime);
        // One fly is turned green first so that CatchFly(true) can find one.
        GameObject.FindGameObjectWithTag("Fly").GetComponent<FlyScript>().setHealthFly();
        CatchFly(true);
        Assert.Equal(27f, Spawner.Energy);

        // A scene without the energy particle still starts its flies.
        Engine.LoadLevelNow(2);
        UnityEngine.Object.Destroy(GameObject.Find("EnergyBarParticle"));
        Run("wait 2");
        Assert.False(Logged("[exception]"));
    }

    [Fact]
    public void Sharks_ComeFromFifteenPercent_AndAHitCostsEnergy()
    {
        OpenGame();
        Run("wait 2");
        // Normal flies are caught until 42 or fewer strands are hidden. No shark may be present
        // then, and the very next catch must bring one, the point the test name calls fifteen
        // percent.
        while (Net.NumberOfInactiveSegments > 42)
            CatchFly(false);
        Run("wait 1");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Shark"));
        CatchFly(false);
        Run("wait 1");
        GameObject shark = GameObject.FindGameObjectWithTag("Shark");
        Assert.NotNull(shark);
        // Once a shark is out, every remaining fly is green.
        Assert.All(GameObject.FindGameObjectsWithTag("Fly"), f => Assert.True(f.GetComponent<FlyScript>().isHealthFly));
        // Energy is set to 60 and the spider is placed on the shark. The drop to 40 shows a hit
        // costs 20, and the spider no longer counts as untouched.
        Spawner.Energy = 60;
        Player.transform.parent = null;
        Player.transform.position = shark.transform.position;
        Run("wait 0.1");
        Assert.Equal(40f, Spawner.Energy);
        Assert.False(Spawner.PlayerUntouched);
    }

    [Fact]
    public void Lose_EmptyEnergyShowsGameOverWithTheNet_ThenTheMenu()
    {
        OpenGame();
        Spawner.Energy = 0;
        Run("wait 0.1");
        // Zero energy ends the game at once, and the game-over text reports how much net is
        // completed. The scene still shows after 6.5 s, and the menu is loaded within a further
        // second.
        Assert.Equal("GAME OVER :(\n\n0% net completed", Find<Text>("GameOverTxt").text);
        Run("wait 6.5");
        Assert.Equal(2, Application.loadedLevel);
        Run("wait 1");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void Win_FullNetPostsTheTime_UnlocksAchievements_KeepsItLocally_ThenTheMenu()
    {
        OpenGame();
        // Waiting 30 s fixes the finishing time that later appears as "1. you 30".
        Run("wait 30");
        // The shark is spawned at (-9.5, 4.5). Its z rotation must read 180 once the net is full.
        SharkAI shark = UnityEngine.Object.Instantiate(Spawner.Shark, new Vector3(-9.5f, 4.5f, 0), Quaternion.identity) as SharkAI;
        // Every hidden strand is revealed directly rather than by catching flies, which fills the
        // net and wins.
        while (Net.NumberOfInactiveSegments > 0)
            Net.ActivateNetSegment();
        Run("wait 0.1");
        Assert.StartsWith("GAME OVER :)\n\nCongratulations!\n\nWorld rank: 1", Find<Text>("GameOverTxt").text);
        Assert.True(Logged("New high score reported!"));
        Assert.Equal(180f, shark.transform.rotation.eulerAngles.z, 1);
        Run("click MainCamera RestartApp", "click Menu openLeaderboard", "click Menu openAchievements");
        Assert.True(Logged("1. you 30"));
        Assert.True(Logged("[x] ACHIEVEMENT_ID_FIRST_TRY"));
        Assert.True(Logged("[x] ACHIEVEMENT_ID_PERFECT_LEVEL_HIGH_SCORE"));
        // The score is also written to settings.ini under scoreTable. Because the board keeps the
        // lowest times, 31 s ranks second behind 30 s.
        Assert.Contains("scoreTable=", File.ReadAllText(Path.Combine(DataPath, "settings.ini")));
        Assert.Equal(2, ScoreManager.instance.GetCurrentRank(31f));
    }

    [Fact]
    public void Pause_EscapeStopsTimeAndMusic_ContinueResumes_RestartRunsTheMenu_ExitQuits()
    {
        OpenGame();
        // Escape opens PauseMeni, sets the time scale to 0 and stops the music. While paused, a 1
        // s wait leaves timeSinceLevelLoad unchanged.
        Run("key escape", "wait 0.1");
        Assert.NotNull(GameObject.Find("PauseMeni"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Camera.main.GetComponent<BGMusicPlayer>().Running);
        float time = Time.timeSinceLevelLoad;
        Run("wait 1");
        Assert.Equal(time, Time.timeSinceLevelLoad);
        Run("click MainCamera ContinueApp", "wait 0.1");
        Assert.Null(GameObject.Find("PauseMeni"));
        Assert.Equal(1f, Time.timeScale);
        // Restarting from pause must also restore time. Otherwise timeSinceLevelLoad would not
        // pass 1 s in the menu.
        Run("key escape", "click MainCamera RestartApp", "wait 1.5");
        Assert.Equal(0, Application.loadedLevel);
        Assert.True(Time.timeSinceLevelLoad > 1f);
        Assert.Equal("Sign out", Find<Text>("Text").text);
        OpenGame();
        Run("click MainCamera ExitApp");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void CustomSfx_RatioSlider_Buttons_Toast_RecordingsAndTheirAchievement()
    {
        Run("wait 0.1", "click Menu sfxOptions", "wait 0.1");
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(1f, Find<Slider>("customDefaultBar").value);
        // The custom button sets the sound ratio to 0 and shows one long toast asking to move the
        // slider left.
        Run("click Options handleCustomButton", "wait 1");
        Assert.Equal(0f, IniFileManager.instance.getCustomSfxRatio());
        Assert.Equal(1, Count("callLongToast(\"Move slider more to the left"));
        // Three different sounds plus a repeat of SpiderMoveSfx do not unlock the achievement.
        // Only recording the fourth kind, SharkGrowlSfx, does.
        foreach (string sfx in new[] { "SpiderMoveSfx", "SpiderHitSfx", "SharkAttackSfx", "SpiderMoveSfx" })
            Run("click " + sfx + " recSfx");
        Run("click SpiderMoveSfx playRecordedSfx");
        Assert.True(Logged("SfxRecorder.recSfx(\"spiderSFX_move.3gp\")"));
        Assert.True(Logged("SfxRecorder.playRecordedSfx(\"spiderSFX_move.3gp\")"));
        Assert.False(Logged("Achievement unlocked."));
        Run("click SharkGrowlSfx recSfx");
        Assert.True(Logged("Achievement unlocked."));
        Run("click Options soundVolume", "wait 0.1");
        Assert.Equal(4, Application.loadedLevel);
    }

    [Fact]
    public void Volume_SlidersSaveAndPlayASample_EscapeGoesToTheMenu()
    {
        Run("wait 0.1", "click Menu sfxOptions", "click Options soundVolume", "wait 0.1");
        Assert.Equal(0.7f, Find<Slider>("musicVolumeBar").value, 3);
        // Each slider saves its value straight into the settings. The sfx slider also plays a
        // sample at the new volume, logged with two decimals.
        Run("slide sfxVolumeBar 0.3", "slide musicVolumeBar 0.4");
        Assert.Equal(0.3f, IniFileManager.instance.getSfxVolume(), 3);
        Assert.Equal(0.4f, IniFileManager.instance.getMusicVolume(), 3);
        Assert.True(Logged("Options plays sfx_sample at volume 0.30"));
        Run("click Options customSfx", "wait 0.1");
        Assert.Equal(3, Application.loadedLevel);
        Run("key escape", "wait 0.1");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void Settings_AreKeptBetweenRuns()
    {
        Run("wait 0.1", "click Menu sfxOptions", "click Options soundVolume", "wait 0.1", "slide musicVolumeBar 0.25");
        // A second start on the same DataPath reads back the saved volume. The slider and the
        // in-game music both show it, instead of the 0.7 default.
        GameHost.Start(DataPath, 8);
        Run("wait 0.1", "click Menu sfxOptions", "click Options soundVolume", "wait 0.1");
        Assert.Equal(0.25f, Find<Slider>("musicVolumeBar").value, 3);
        Run("key escape");
        OpenGame();
        Run("wait 1");
        Assert.Equal(0.25f, Camera.main.GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void Sounds_TheRatioPicksTheRecordedSounds_AndAHitVibrates()
    {
        Run("wait 0.1");
        // A ratio of 0 makes the game use the recorded sounds. So a jump plays spiderSFX_move.3gp
        // and never spider_jump.
        IniFileManager.instance.setCustomSfxRatio(0f);
        OpenGame();
        Run("wait 1", "tap 40 10");
        Assert.True(Logged("SfxRecorder.playSfx(\"spiderSFX_move.3gp\")"));
        Assert.False(Logged("plays spider_jump"));
        // A shark spawned on the spider forces a hit, which must play the recorded hit sound and
        // vibrate.
        SharkAI shark = UnityEngine.Object.Instantiate(Spawner.Shark, Player.transform.position, Quaternion.identity) as SharkAI;
        Run("wait 0.1");
        Assert.True(Logged("SfxRecorder.playSfx(\"spiderSFX_hit.3gp\")"));
        Assert.True(Logged("SfxRecorder.vibrate()"));
    }

    [Fact]
    public void Exit_TheMenuButtonAndEscapeQuit()
    {
        Run("click Menu exitGame");
        Assert.True(Engine.QuitRequested);
        // QuitRequested stays set after the exit button, so the world is started again before
        // checking that Escape in the menu also quits.
        GameHost.Start(DataPath, 7);
        Run("key escape");
        Assert.True(Engine.QuitRequested);
    }
}
