// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): Social.Active is
// the platform in use (the Google Play Games stand-in sets itself there); by default a local platform
// whose player signs in at once and whose leaderboards keep the best score reported per player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        DateTime date { get; }
        string formattedValue { get; }
    }

    // What Social forwards to.
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public string userName => "Local Player";
            public string id => "0";
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
        }

        class Score : IScore
        {
            public string board;
            public long value;
            public string userID { get; set; }
            public DateTime date { get; set; }
            public string formattedValue => value.ToString();
        }

        readonly User user = new User();
        readonly List<Score> scores = new List<Score>();

        public ILocalUser localUser => user;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            Score s = scores.Find(x => x.board == board && x.userID == user.id);
            if (s == null) scores.Add(s = new Score { board = board, userID = user.id });
            if (score >= s.value) { s.value = score; s.date = DateTime.Now; }
            callback?.Invoke(true);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            callback?.Invoke(scores.Where(s => s.board == leaderboardID).OrderByDescending(s => s.value).ToArray<IScore>());
        }

        public void ShowLeaderboardUI() { Debug.Log("[Social] ShowLeaderboardUI"); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;

        static Social() { EngineLoop.Resetting += () => active = null; }

        public static ISocialPlatform Active
        {
            get => active ??= new Local();
            set => active = value;
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
