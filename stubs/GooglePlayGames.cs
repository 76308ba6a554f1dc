// Stand-in for the Play Games sign-in service (GooglePlayGames, GooglePlayGames.BasicApi): sign-in,
// one local player, leaderboards and achievements, all in memory. Every answer comes from what was
// reported; the host sets the boards and achievements up, as the service's console would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public enum LeaderboardStart { TopScores, PlayerCentered }

    public enum LeaderboardCollection { Public, Social }

    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

    public class LeaderboardScoreData
    {
        public IScore[] Scores { get; internal set; }
        public IScore PlayerScore { get; internal set; }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        class Score : IScore
        {
            public long value { get; set; }
        }

        class Achievement : IAchievement
        {
            public string id { get; set; }
            public bool completed { get; set; }
        }

        class Board
        {
            internal bool lowerIsBetter;
            internal Dictionary<string, long> best = new Dictionary<string, long>();
        }

        const string Me = "you";
        static Dictionary<string, Board> boards = new Dictionary<string, Board>();
        static Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        static PlayGamesPlatform instance;
        bool signedIn;

        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get { return instance; } }

        /// <summary>The service's console: forgets everything, then sets up these boards and achievements.</summary>
        public static void SetUpService(Dictionary<string, bool> lowerIsBetterByBoard, params string[] achievementIds)
        {
            instance = null;
            boards = lowerIsBetterByBoard.ToDictionary(b => b.Key, b => new Board { lowerIsBetter = b.Value });
            achievements = achievementIds.ToDictionary(a => a, a => false);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
                instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return signedIn; } }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in here succeeds at once with no screen and always calls back true, unlike Play
            // Games, which shows its sign-in flow and can fail.
            signedIn = true;
            Engine.Log("play games", "signed in");
            callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            Engine.Log("play games", "signed out");
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Board b = null;
            bool ok = signedIn && boards.TryGetValue(board, out b);
            if (ok)
            {
                long old;
                if (!b.best.TryGetValue(Me, out old) || (b.lowerIsBetter ? score < old : score > old))
                    b.best[Me] = score;
            }
            callback(ok);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            bool ok = signedIn && achievements.ContainsKey(achievementId);
            if (ok && progress >= 100.0)
                achievements[achievementId] = true;
            callback(ok);
        }

        List<KeyValuePair<string, long>> Rows(Board b)
        {
            return (b.lowerIsBetter ? b.best.OrderBy(s => s.Value) : b.best.OrderByDescending(s => s.Value)).ToList();
        }

        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            Board b;
            if (!signedIn || !boards.TryGetValue(board, out b))
            {
                callback(null);
                return;
            }
            long own;
            b.best.TryGetValue(Me, out own);
            callback(new LeaderboardScoreData {
                Scores = Rows(b).Take(rowCount).Select(s => (IScore)new Score { value = s.Value }).ToArray(),
                PlayerScore = new Score { value = own } });
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(signedIn ? achievements.Select(a => (IAchievement)new Achievement { id = a.Key, completed = a.Value }).ToArray() : null);
        }

        public void ShowLeaderboardUI(string board)
        {
            Board b;
            // The stub writes the board to the log instead of opening the service's leaderboard
            // screen. An unknown board id logs nothing.
            if (!boards.TryGetValue(board, out b))
                return;
            List<KeyValuePair<string, long>> rows = Rows(b);
            Engine.Log("play games", "leaderboard " + board + (rows.Count == 0 ? ": no scores" : ""));
            for (int i = 0; i < rows.Count; i++)
                Engine.Log("play games", "  " + (i + 1) + ". " + rows[i].Key + " " + rows[i].Value);
        }

        public void ShowAchievementsUI()
        {
            // The achievements screen is a list in the log here, not the service's own screen.
            Engine.Log("play games", "achievements");
            foreach (KeyValuePair<string, bool> a in achievements)
                Engine.Log("play games", "  " + (a.Value ? "[x] " : "[ ] ") + a.Key);
        }
    }
}
