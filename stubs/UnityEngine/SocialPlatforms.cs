// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): Social.Active is
// the platform in use, which the Google Play Games stand-in sets when it is activated.
using System;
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
}

namespace UnityEngine
{
    public static class Social
    {
        static Social() { EngineLoop.Resetting += () => Active = null; }

        /// <summary>
        /// After each engine reset Active is null, so the Social calls below throw until a platform
        /// sets it; Unity instead supplies a default platform when none is set.
        /// </summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
