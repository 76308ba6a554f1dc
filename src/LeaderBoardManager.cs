/*
 * Keeps one persistent Unity component that signs the player in to Google Play Games, caches their
 * leaderboard and achievement state, and reports new times and achievement unlocks. A successful
 * sign-in triggers getScores and getAchievements. Their asynchronous callbacks fill playerScore,
 * topTenScoreTable and achievementsHT, which ReportScore, GetCurrentRank and ReportAchievement
 * then read. Incoming scores are multiplied by 1000 before they are compared or uploaded, and a
 * lower value ranks better. Achievements are sent only after achievementsHT has loaded, so calls
 * made before then do nothing.
 */
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class LeaderBoardManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by initSingelton so that other scripts can reach the manager without a
    /// scene reference.
    /// </summary>
    public static LeaderBoardManager instance = null;

    /// <summary>
    /// The player's own leaderboard value from the last score load, already scaled by 1000; while
    /// it is 0, ReportScore treats the player as having no score yet.
    /// </summary>
    private float playerScore;

    private LeaderboardScoreData scoreData;

    /// <summary>
    /// GetCurrentRank expects this to run from lowest to highest, as copied from the top-scores
    /// query; slots that were never filled keep the placeholder from Start.
    /// </summary>
    private float[] topTenScoreTable;

    /// <summary>
    /// Maps achievement ID to its completed flag; stays null until the first achievement load
    /// succeeds.
    /// </summary>
    private Hashtable achievementsHT;

    /// <summary>
    /// Used as a set of distinct recording filenames, so only its count matters.
    /// </summary>
    private Hashtable sfxAchievementHT;

    /// <summary>
    /// previousTime and currentTime limit Update's achievement check to at most once every two
    /// seconds of level time.
    /// </summary>
    private float previousTime;

    private float currentTime;

    private void Awake()
    {
        initSingelton();
    }

    private void Start()
    {
        // Config the Google play service and do all the initialization
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration.Builder()
            .Build();

        // InitializeInstance must run before Activate so the configuration applies; Activate makes
        // the Social API route calls to Play Games.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        // Initialize table
        topTenScoreTable = new float[10];
        for (int i = 0; i < topTenScoreTable.Length; i++)
        {
            // Larger than any real scaled time, so an unfilled slot never outranks a real score.
            topTenScoreTable[i] = 100000000000; // initial "MAX"
        }

        // Sign in to Google Play
        LoginInLogOut();

        // Init sfx hash
        sfxAchievementHT = new Hashtable();
    }

    /// <summary>
    /// Retries the four-recording achievement with its toast suppressed, in case the fourth
    /// recording arrived before sign-in or before achievements loaded.
    /// </summary>
    private void Update()
    {
        currentTime = Time.timeSinceLevelLoad;
        if (currentTime - previousTime > 2)
        {
            // Fires only at exactly four distinct filenames, not at five or more.
            if (sfxAchievementHT.Count == 4)
            {
                ReportAchievement("ACHIEVEMENT_ID_WOW_4_SFX_RECORDING", true);
            }
            previousTime = currentTime;
        }
    }

    // Sign in to or out of Google Play
    public void LoginInLogOut()
    {
        // Acts as a toggle: signed-in players are signed out, everyone else is prompted to sign
        // in.
        try
        {
            // Sign out
            if (Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.SignOut();
            }
            // Sign in
            else
            {
                ToastManager.instance.ShortToast("Connecting to Google Play...");
                // The callback runs later; scores and achievements are loaded only when sign-in
                // succeeds.
                Social.localUser.Authenticate((bool success) =>
                {
                    if (success)
                    {
                        ToastManager.instance.ShortToast("Sign in to Google Play successfull!");
                        getScores();
                        getAchievements();
                    }
                    else
                    {
                        ToastManager.instance.ShortToast("Sign in to Google Play failed!");
                    }
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("LoginInLogOut {0}", e.Message);
        }
    }

    // Check if the user is sign-in
    public bool IsSignIn()
    {
        try
        {
            return Social.localUser.authenticated;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("isSignIn {0}", e.Message);
            return false;
        }
    }

    // Top ten scores
    public void OpenLeaderboardScore()
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                ToastManager.instance.ShortToast("Please wait..");
                // The refresh is asynchronous, so the leaderboard UI opens without waiting for the
                // new cache.
                getScores();
                PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_TOP_10_LOWEST_TIME");
            }
            else
            {
                ToastManager.instance.ShortToast("Please sign in to Google Play and try again.");
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("OpenLeaderboardScore {0}", e.Message);
        }
    }

    // Achievements
    public void OpenAchievementsPanel()
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                ToastManager.instance.ShortToast("Please wait..");
                getAchievements();
                PlayGamesPlatform.Instance.ShowAchievementsUI();
            }
            else
            {
                ToastManager.instance.ShortToast("Please sign in to Google Play and try again.");
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("OpenAchievementsPanel {0}", e.Message);
        }
    }

    // Report best time of the level
    public void ReportScore(float score, bool playerNotTouched, bool suppressToast = false)
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                // Add achievements
                ReportAchievement("ACHIEVEMENT_ID_FIRST_TRY", false);

                // The rank comes from the cached table. For example, if every cached entry is
                // above score * 1000, the result is 1.
                if (GetCurrentRank(score) == 1 && playerNotTouched)
                {
                    ReportAchievement("ACHIEVEMENT_ID_PERFECT_LEVEL_HIGH_SCORE", false);
                }
                if (GetCurrentRank(score) == 1)
                {
                     ReportAchievement("ACHIEVEMENT_ID_TOP_LEADER", false);   
                }
                if (playerNotTouched)
                {
                     ReportAchievement("ACHIEVEMENT_ID_PROFESSIONAL_DESIGNER", false);
                }

                // Upload new high score
                if ((int)playerScore == 0 || (long)(score*1000f) < playerScore)
                {
                    // Reached when no score is cached or the new scaled time is lower: 12.345
                    // becomes 12345, which uploads against a cached 13000. playerScore is not
                    // updated here and changes only on the next getScores.
                    PlayGamesPlatform.Instance.ReportScore((long)(score * 1000f), "LEADERBOARD_ID_TOP_10_LOWEST_TIME", (bool success) =>
                    {
                        if (success)
                        {
                            ToastManager.instance.ShortToast("New high score reported!");
                        }
                    });
                }
            }
            else if (suppressToast == false)
            {
                ToastManager.instance.ShortToast("Score cannot be reported! Please sign in.");
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("reportScore {0}", e.Message);
        }
    }

    /// <summary>
    /// Converts to scaled units and returns the 1-based position the score would take. With a table
    /// of [5000, 8000, placeholders], a score of 6 (6000) gives rank 2, 4 gives rank 1, and a tie
    /// with the leader also gives 1 because the comparison is strict. It returns -1 before Start
    /// creates the table.
    /// </summary>
    public int GetCurrentRank(float score)
    {
        score = score * 1000;

        if (topTenScoreTable == null)
        {
            return -1;
        }

        int index = Array.FindLastIndex(topTenScoreTable, x => x < score);

        if (index == -1)
        {
            return 1;
        }

        return index + 2;
    }

    // Report existing achievement
    public void ReportAchievement(string achievementID, bool suppressToast = false)
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                // IDs that are unknown, already completed, or checked before achievements have
                // loaded are skipped without any message.
                if (achievementsHT != null && achievementsHT.ContainsKey(achievementID) && ((bool)achievementsHT[achievementID] == false))
                {
                    PlayGamesPlatform.Instance.ReportProgress(achievementID, 100.0f, (bool success) =>
                    {
                        if (success)
                        {
                            // Marking the ID complete here means repeated calls, such as those
                            // from Update, do not send it again.
                            achievementsHT[achievementID] = true;
                            ToastManager.instance.ShortToast("Achievement unlocked.");
                        }
                    });
                }

            }
            else
            {
                if (suppressToast == false)
                {
                    ToastManager.instance.ShortToast("Achievement cannot be reported! Please sign in.");
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("ReportAchievement {0}", e.Message);
        }
    }

    // Keep track of the customised sfx recordings
    public void ReportSfxRecording(string filename)
    {
        // A repeated filename is ignored, so the count tracks distinct recordings.
        if (sfxAchievementHT != null && filename != null)
        {
            if (!sfxAchievementHT.ContainsKey(filename))
            {
                sfxAchievementHT.Add(filename, 1);
            }

        }

        if (sfxAchievementHT.Count == 4)
        {
            ReportAchievement("ACHIEVEMENT_ID_WOW_4_SFX_RECORDING", false);
        }
    }

    // Query top scores
    void getScores()
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                // Requests the best ten public all-time entries, which matches the table's ten
                // slots.
                PlayGamesPlatform.Instance.LoadScores(
                    "LEADERBOARD_ID_TOP_10_LOWEST_TIME",
                    LeaderboardStart.TopScores,
                    10,
                    LeaderboardCollection.Public,
                    LeaderboardTimeSpan.AllTime,
                    (LeaderboardScoreData data) => {
                        if (data != null)
                        {
                            scoreData = data;
                            // This is the signed-in player's own entry, not part of the top ten.
                            playerScore = data.PlayerScore.value;
                            getTopTenScores();
                        }
                        else
                        {
                            Debug.LogErrorFormat("getScores data == null");
                            ToastManager.instance.ShortToast("Unable to retrive top scores, please check leaderboard!");
                        }
                    });
            }
            else
            {
                // When not signed in, it only starts an authentication with an empty callback, so
                // nothing is loaded on this call.
                Social.localUser.Authenticate((bool success) => {});
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("getScores {0}", e.Message);
        }
    }

    // Query user achievements
    void getAchievements()
    {
        try
        {
            if (Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.LoadAchievements((IAchievement[] data) => {
                        if (data != null)
                        {
                            // The whole table is rebuilt on each load, so completion states from
                            // the server replace the local ones.
                            achievementsHT = new Hashtable();
                            foreach(IAchievement achievement in data)
                            {
                                achievementsHT.Add(achievement.id, achievement.completed);
                            }
                        }

                });
            }
            else
            {
                Social.localUser.Authenticate((bool success) => {});
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("getAchievements {0}", e.Message);
        }
    }

    // Copy the top scores into the score table
    void getTopTenScores()
    {
        float[] scores = null;
        // Scores are copied in the order returned; if fewer than ten come back, the remaining
        // slots keep their earlier values.
        if (scoreData != null && scoreData.Scores.Length > 0)
        {
            scores = new float[scoreData.Scores.Length];

            int count = 0;
            foreach (IScore score in scoreData.Scores)
            {
                scores[count] = score.value;
                count++;
            }
        }

        if (scores != null)
        {
            Array.Copy(scores, 0, topTenScoreTable, 0, scores.Length);
        }

    }

    // Singleton
    void initSingelton() 
    {
        // if the singleton hasn't been initialized yet
        if (instance == null)
        {
            // The first instance becomes the shared one; any later copy in a newly loaded scene
            // destroys its own GameObject.
            instance = this;
        }
        // Destroy any duplicate instance
        else if (instance != this)
        {
            Destroy(gameObject);
        } 

        // Keeps the manager across scene loads so the cached scores, achievements and recording
        // set survive level changes.
        DontDestroyOnLoad(gameObject);
    }
}
