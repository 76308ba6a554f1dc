/*
 * Checks the game's rules as xUnit tests that each drive a running game through the inherited
 * helpers: OpenGame or a menu click starts play, Run feeds timed steps such as waits, taps and
 * clicks, and Logged, Count and Find read the log and the UI. The asserts then read state exposed
 * by Net, Spawner, Player, the sharks and the score, leaderboard and settings singletons. Reveal
 * and SharkOnPlayer set up net segments and sharks for several tests. SavedTable reads the score
 * table back as floats through the settings byte array. Each test depends on the order of its Run
 * steps, because waits let frames pass before state is read.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the game rests on, grouped by the script that holds them.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Shows count more net segments with one ActivateNetSegment call each; the tests rely on each
    /// call showing one segment while any stay inactive.
    /// </summary>
    static void Reveal(int count)
    {
        for (int i = 0; i < count; i++)
            Net.ActivateNetSegment();
    }

    [Fact]
    public void NetLayouter_LevelsCornersCountsAndRevealing()
    {
        OpenGame();
        // Three levels, each stored as a top-left and bottom-right corner pair, shrinking by one
        // unit per side per level.
        Assert.Equal(new[] { new Vector3(-5, 3, 0), new Vector3(5, -3, 0), new Vector3(-4, 2, 0), new Vector3(4, -2, 0),
            new Vector3(-3, 1, 0), new Vector3(3, -1, 0) }, Net.levelPoints);
        // Each pair matches the width and height of its level: level one spans -5..5 and 3..-3,
        // giving 10 by 6.
        Assert.Equal(new[] { new Vector2(10, 6), new Vector2(8, 4), new Vector2(6, 2) }, Net.nbOfSegsPerLevel);
        Assert.All(Net.activeSegments, s => Assert.True(s.gameObject.activeInHierarchy));
        Assert.All(Net.inactiveSegments, s => Assert.False(s.gameObject.activeInHierarchy));
        // Eight of the hidden segments sit on the layer named NetLayer45 or a later one.
        Assert.Equal(8, Net.inactiveSegments.FindAll(s => s.gameObject.layer >= LayerMask.NameToLayer("NetLayer45")).Count);
        RopeSegment next = Net.inactiveSegments[0];
        // 48 reveals empty the inactive list, so the first hidden segment must be shown by then.
        Reveal(48);
        Assert.True(next.gameObject.activeInHierarchy);
        Assert.Equal(0, Net.NumberOfInactiveSegments);
        // An extra call with nothing left changes nothing: the total stays at 86, which is the 48
        // revealed segments plus 38 shown from the start.
        Net.ActivateNetSegment();
        Assert.Equal(86, Net.activeSegments.Count);
    }

    [Fact]
    public void SharkSapwner_SpeedTableClampsAndEnergyIsCapped()
    {
        OpenGame();
        // Move time after 0 to 9 catches: 0.675 at the start, 0.6 from the first catch through the
        // eighth, then 0.525 at the ninth.
        float[] expected = { 0.675f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f, 0.525f };
        Assert.Equal(expected[0], Spawner.SharkMoveTime, 3);
        for (int catches = 1; catches < expected.Length; catches++)
        {
            Spawner.IncreaseDifficulty();
            Assert.Equal(expected[catches], Spawner.SharkMoveTime, 3);
        }
        // By 59 catches the time has reached its floor of 0.3.
        for (int catches = 10; catches < 60; catches++)
            Spawner.IncreaseDifficulty();
        Assert.Equal(0.3f, Spawner.SharkMoveTime, 3);
        // 55 plus one IncreaseEnergy would pass 60, so the result is held at 60.
        Spawner.Energy = 55;
        Spawner.IncreaseEnergy();
        Assert.Equal(60f, Spawner.Energy);
    }

    [Fact]
    public void SharkSapwner_SmartSharkChanceFollowsTheShownNet()
    {
        OpenGame();
        Reveal(10);
        Run("wait 0.1");
        // Three sharks placed bottom left, so the spawner has sharks in play while the chance is
        // read.
        for (int i = 0; i < 3; i++)
            UnityEngine.Object.Instantiate(Spawner.Shark, new Vector3(-9.5f, -4.5f, 0), Quaternion.identity);
        int[] shown = { 10, 15, 20, 29, 34, 39 };
        float[] chance = { 0.3f, 0.4f, 0.5f, 1.3f, 1.7f, 4.0f };
        for (int i = 0; i < shown.Length; i++)
        {
            // Shown so far is 48 minus the hidden count, so each pass reveals only the difference:
            // after 10, the second pass reveals 5 more to reach 15.
            Reveal(shown[i] - (48 - Net.NumberOfInactiveSegments));
            // Clears every shark's SmartShark flag before the frame in which the chance is read.
            Spawner.SharksList.ForEach(s => s.SmartShark = false);
            Run("wait 0.03");
            Assert.Equal(chance[i], Spawner.ChanceToSpawnSmartShark);
        }
        // 39 of 48 segments shown is 81.25 percent, displayed as 81%.
        Assert.Equal("81%", Find<Text>("NetTxt").text);
    }

    [Fact]
    public void PlayerControl_AJumpIsCappedAtMaxSpeedTowardTheTap()
    {
        OpenGame();
        // The tap lies far to the right and slightly up, so the jump goes mostly along x, and its
        // speed is held at MaxSpeed.
        Run("wait 1", "tap 79 0");
        Vector2 v = Player.GetComponent<Rigidbody2D>().velocity;
        Assert.Equal(Player.MaxSpeed, v.magnitude, 3);
        Assert.True(v.x > 0 && v.y > 0 && v.x > v.y);
    }

    [Theory]
    [InlineData("LeftMarker", "RightMarker", true, false)]
    [InlineData("RightMarker", "LeftMarker", true, false)]
    [InlineData("UpMarker", "DownMarker", false, true)]
    [InlineData("DownMarker", "UpMarker", false, true)]
    [InlineData("DLMarker", "URMarker", true, true)]
    [InlineData("DRMarker", "ULMarker", true, true)]
    [InlineData("ULMarker", "DRMarker", true, true)]
    [InlineData("URMarker", "DLMarker", true, true)]
    public void PlayerControl_WrapsToTheOppositeMarker(string entered, string target, bool xWraps, bool yWraps)
    {
        OpenGame();
        Run("wait 1");
        Vector3 from = GameObject.Find(entered).transform.position, to = GameObject.Find(target).transform.position;
        // The player goes onto the entered marker only along the wrapping axes; any other axis
        // keeps 6.5 or 4, so the test can check it stays put.
        Player.transform.position = new Vector3(xWraps ? from.x : 6.5f, yWraps ? from.y : 4f, 0);
        Run("wait 0.03");
        Vector3 at = Player.transform.position;
        // Zero digits of precision, so the wrapped position only needs to round to the marker's.
        Assert.Equal(xWraps ? to.x : 6.5f, at.x, 0);
        Assert.Equal(yWraps ? to.y : 4f, at.y, 0);
    }

    [Fact]
    public void PlayerControl_IsPutBackAtTheStartWhenStuckInTheAir()
    {
        OpenGame();
        Run("wait 1");
        // A point in the air on the left, away from where the game starts the player.
        Player.transform.position = new Vector3(-6.5f, 2f, 0);
        Run("wait 5");
        // Five seconds on, the spider has not yet been moved back.
        Assert.True(Player.transform.position.x < -6f);
        Run("wait 3");
        // Three more seconds and it has been put back at the start point (0, -3).
        Assert.True((Player.transform.position - new Vector3(0, -3, 0)).magnitude < 0.01f);
        Console.WriteLine("POS " + Player.transform.position + " " + Spawner.AntiStuckTime);
    }

    /// <summary>A shark beside the spider: 0.6 away its nose and body touch it, 1 away only its nose.</summary>
    static SharkAI SharkOnPlayer(bool mega, float distance = 0.6f)
    {
        // Placed to the right of the player at the given distance, so the touch depends only on
        // how far away the shark is.
        SharkAI shark = UnityEngine.Object.Instantiate(Spawner.Shark, Player.transform.position + new Vector3(distance, 0, 0), Quaternion.identity) as SharkAI;
        shark.IsMegaShark = mega;
        return shark;
    }

    [Fact]
    public void PlayerControl_HitsCostEnergyWithASecondOfImmunity_MegaCostsMore_TheNoseGrowls()
    {
        OpenGame();
        Run("wait 1");
        Spawner.Energy = 60;
        // One unit away only the nose touches: a growl plays, no energy is lost, and the shark is
        // removed at once.
        UnityEngine.Object.Destroy(SharkOnPlayer(false, 1f).gameObject);
        Run("wait 0.1");
        Assert.True(Logged("plays shark_growl"));
        Assert.Equal(60f, Spawner.Energy);
        SharkAI first = SharkOnPlayer(false);
        Run("wait 0.1");
        // A body hit from a normal shark costs 20, taking 60 to 40.
        Assert.Equal(40f, Spawner.Energy);
        UnityEngine.Object.Destroy(first.gameObject);
        // A mega shark within the second after a hit costs nothing.
        SharkAI immune = SharkOnPlayer(true);
        Run("wait 0.1");
        Assert.Equal(40f, Spawner.Energy);
        UnityEngine.Object.Destroy(immune.gameObject);
        // Waiting out the immunity lets the mega hit take the whole 60, which ends the game.
        Run("wait 1");
        Spawner.Energy = 60;
        SharkOnPlayer(true);
        Run("wait 0.1");
        Assert.Equal(0f, Spawner.Energy);
        Assert.True(Player.GmOver);
    }

    [Fact]
    public void PlayerControl_InTheTutorialTheFirstEmptyingRefillsOnce()
    {
        // Starts through the menu rather than OpenGame, so the tutorial is still running.
        Run("click Menu startGame", "wait 1");
        SharkOnPlayer(false);
        Run("wait 0.1");
        // After this first emptying the energy reads 50 and the intro has ended.
        Assert.Equal(50f, Spawner.Energy);
        Assert.False(Player.InIntro);
        Spawner.Energy = 20;
        // Waits past the second of immunity so the next hit counts.
        Run("wait 1.1");
        SharkOnPlayer(false);
        Run("wait 0.1");
        // A second emptying is not refilled; it ends the game, with 0% of the net done.
        Assert.Equal("GAME OVER :(\n\n0% net completed", Find<Text>("GameOverTxt").text);
        Run("wait 7");
        // Seven seconds after game over, level 0 is loaded again.
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void SharkAI_ASmartSharkBlinksAndChasesForItsTime()
    {
        OpenGame();
        Run("wait 1");
        SharkAI shark = UnityEngine.Object.Instantiate(Spawner.Shark, new Vector3(-6, -3, 0), Quaternion.identity) as SharkAI;
        shark.MoveTime = 1f;
        shark.EndPosition = new Vector3(-6, 4, 0);
        // The shark is sent straight up over one second but told to chase the player for one
        // second.
        shark.startChasePlayer(1f);
        Run("wait 0.5");
        // Halfway through, it has moved right toward the player instead of up, and it shows red.
        Assert.True(shark.transform.position.x > -5.6f && shark.transform.position.y < -2.9f);
        Assert.Equal(Color.red, shark.GetComponent<SpriteRenderer>().color);
        Run("wait 0.6");
        // Once the chase time ends, the shark is no longer smart.
        Assert.False(shark.SmartShark);
        Run("wait 0.5");
        // It then moves on upward toward its end position.
        Assert.True(shark.transform.position.y > -2.9f);
    }

    [Fact]
    public void BGGraphicsManager_AtMostThreeCloudsDriftRightAndGo()
    {
        OpenGame();
        GameObject first = null;
        for (int i = 0; i < 60; i++)
        {
            Run("wait 1");
            GameObject[] clouds = GameObject.FindGameObjectsWithTag("Clouds");
            Assert.InRange(clouds.Length, 1, 3);
            // The ?? operator ignores Unity's null override, so this keeps the first cloud's
            // reference even after that cloud is destroyed.
            first = first ?? clouds[0];
            // Unity's == reports a destroyed cloud as null, so the position check runs only while
            // the first cloud still exists.
            Assert.True(first == null || first.transform.position.x <= 7.9f);
        }
        Assert.True(first == null);
    }

    static float[] SavedTable()
    {
        ScoreManager.instance.SaveScoreData();
        byte[] bytes = IniFileManager.instance.getByteArray();
        // Four bytes per float; BlockCopy copies the raw bytes back into floats.
        float[] table = new float[bytes.Length / 4];
        Buffer.BlockCopy(bytes, 0, table, 0, bytes.Length);
        return table;
    }

    [Fact]
    public void ScoreManager_InsertsInOrder_RanksAndShiftsTheLastOut()
    {
        Run("wait 0.1");
        ScoreManager scores = ScoreManager.instance;
        foreach (float time in new[] { 50f, 40f, 60f })
            scores.AddScoreToTable(time);
        // Times are kept in ascending order, and empty slots hold 999999.
        Assert.Equal(new[] { 40f, 50f, 60f, 999999f }, SavedTable()[0..4]);
        Assert.Equal(1, scores.GetCurrentRank(35f));
        Assert.Equal(2, scores.GetCurrentRank(45f));
        for (int i = 0; i < 8; i++)
            scores.AddScoreToTable(100f + i);
        // Eleven times were added but the table holds ten, so 107 is dropped and 106 is last.
        Assert.Equal(106f, SavedTable()[9]);
        // 500 is slower than every kept time, so it is not stored; 45 then pushes 106 out.
        scores.AddScoreToTable(500f);
        scores.AddScoreToTable(45f);
        Assert.Equal(new[] { 40f, 45f, 50f, 60f, 100f, 101f, 102f, 103f, 104f, 105f }, SavedTable());
    }

    [Fact]
    public void ScoreManager_LoadsTheSavedTable_TimesUnder30AreEmpty()
    {
        Run("wait 0.1");
        // 20 is under 30, so after reloading it counts as an empty slot.
        ScoreManager.instance.AddScoreToTable(20f);
        ScoreManager.instance.AddScoreToTable(45f);
        ScoreManager.instance.SaveScoreData();
        // Starts the game again with the same data path, so the saved table is read back from
        // disk.
        GameHost.Start(DataPath, 8);
        Run("wait 0.1");
        Assert.Equal(new[] { 45f, 999999f }, SavedTable()[0..2]);
    }

    [Fact]
    public void LeaderBoardManager_RanksUploadsOnlyANewBest_AndReportsAnAchievementOnce()
    {
        Run("wait 0.1");
        LeaderBoardManager board = LeaderBoardManager.instance;
        board.ReportScore(40f, false);
        Run("click Menu openLeaderboard");
        // The 40-second time is listed at rank 1 as 40000.
        Assert.True(Logged("1. you 40000"));
        Assert.Equal(1, board.GetCurrentRank(30f));
        Assert.Equal(1, board.GetCurrentRank(40f));
        Assert.Equal(2, board.GetCurrentRank(50f));
        // The first report unlocks two achievements.
        Assert.Equal(2, Count("Achievement unlocked."));
        // 50 is slower than the best of 40, so no new high score is reported; 35 is faster, so it
        // is.
        board.ReportScore(50f, false);
        Assert.Equal(1, Count("New high score reported!"));
        board.ReportScore(35f, false);
        Assert.Equal(2, Count("New high score reported!"));
        // An achievement that is not set up adds no unlock message.
        board.ReportAchievement("ACHIEVEMENT_ID_NOT_SET_UP");
        Assert.Equal(2, Count("Achievement unlocked."));
        Run("click Menu LoginLogout");
        board.ReportScore(30f, true, true);
        // After logging out, these calls with the extra true argument log no sign-in warning.
        board.ReportAchievement("ACHIEVEMENT_ID_TOP_LEADER", true);
        Assert.False(Logged("cannot be reported"));
        // Without that argument, the same achievement logs the sign-in warning.
        board.ReportAchievement("ACHIEVEMENT_ID_TOP_LEADER");
        Assert.True(Logged("Achievement cannot be reported! Please sign in."));
    }

    [Fact]
    public void IniFileManager_DefaultsWithoutAFile_AndARoundTripThroughIt()
    {
        Run("wait 0.1");
        IniFileManager ini = IniFileManager.instance;
        // Without a settings file, the volumes default to 0.7 and 0.7, the ratio to 1, and the
        // byte array is null.
        Assert.Equal(new[] { 0.7f, 0.7f, 1f }, new[] { ini.getMusicVolume(), ini.getSfxVolume(), ini.getCustomSfxRatio() });
        Assert.Null(ini.getByteArray());
        Assert.False(File.Exists(Path.Combine(DataPath, "settings.ini")));
        ini.setMusicVolume(0.1f);
        ini.setSfxVolume(0.2f);
        ini.setCustomSfxRatio(0.3f);
        ini.setByteArray(new byte[] { 1, 2, 255 });
        // Starts the game again so the values are read back from the saved file.
        GameHost.Start(DataPath, 8);
        Run("wait 0.1");
        ini = IniFileManager.instance;
        Assert.Equal(new[] { 0.1f, 0.2f, 0.3f }, new[] { ini.getMusicVolume(), ini.getSfxVolume(), ini.getCustomSfxRatio() });
        Assert.Equal(new byte[] { 1, 2, 255 }, ini.getByteArray());
    }
}
