// Stand-in for Google Play Games (GooglePlayGames): sign-in gives a local player, leaderboards keep the best score per player, showing a UI is written to the console log.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The Social platform of Google Play Games. Activate() makes it Social.Active.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;

        class Player : ILocalUser
        {
            /// <summary>
            /// The name and id are fixed here, while the SDK gives those of the signed-in account.
            /// </summary>
            public string userName { get { return "Player"; } }
            public string id { get { return "player_1"; } }
            public bool authenticated { get; private set; }

            /// <summary>
            /// Sign-in always succeeds here, at once, while the SDK's sign-in can fail and answers
            /// later.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("[PlayGames] Authenticate: signed in as " + userName);
                authenticated = true;
                callback(true);
            }
        }

        class Score : IScore
        {
            public string board;
            public long value;
            public string userID { get; set; }
            public DateTime date { get; set; }
            public string formattedValue { get { return value.ToString(); } }
        }

        readonly Player player = new Player();
        readonly List<Score> scores = new List<Score>();
        readonly SavedGameClient savedGameClient = new SavedGameClient();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayGamesPlatform();
                return instance;
            }
        }

        /// <summary>
        /// Only the first call counts, as in the SDK.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null)
                return;
            PlayGamesPlatform.configuration = configuration;
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return player; }
        }

        /// <summary>
        /// Null unless the configuration enabled saved games.
        /// </summary>
        public ISavedGameClient SavedGame
        {
            get { return configuration.savedGamesEnabled ? savedGameClient : null; }
        }

        internal bool SignedIn
        {
            get { return player.authenticated; }
        }

        /// <summary>
        /// Keeps the player's best score on the board.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("[PlayGames] ReportScore " + board + " " + score);
            if (!player.authenticated)
            {
                callback(false);
                return;
            }
            // The scores live only in this object's list, so they are gone when the app quits,
            // unlike SDK leaderboards.
            Score best = scores.Find(s => s.board == board && s.userID == player.id);
            if (best == null)
                scores.Add(best = new Score { board = board, userID = player.id, value = score, date = DateTime.Now });
            else if (score > best.value)
            {
                best.value = score;
                best.date = DateTime.Now;
            }
            callback(true);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            callback(Top(leaderboardID, int.MaxValue));
        }

        /// <summary>
        /// start, collection and timeSpan are ignored here, while the SDK uses them to choose the
        /// rows it returns.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            callback(new LeaderboardScoreData(Top(leaderboardId, rowCount)));
        }

        IScore[] Top(string board, int count)
        {
            return scores.Where(s => s.board == board).OrderByDescending(s => s.value).Take(count).ToArray<IScore>();
        }

        /// <summary>
        /// The only player known here is the local one.
        /// </summary>
        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            callback(userIds.Where(id => id == player.id).Select(id => (IUserProfile)player).ToArray());
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[PlayGames] ShowLeaderboardUI");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("[PlayGames] ShowLeaderboardUI " + leaderboardId);
        }
    }
}
