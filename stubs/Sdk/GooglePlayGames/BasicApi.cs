// Stand-in for Google Play Games' BasicApi (GooglePlayGames.BasicApi): the client configuration and the leaderboard query types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork = 1
    }

    public enum LeaderboardStart
    {
        TopScores = 1
    }

    public enum LeaderboardCollection
    {
        Public = 1
    }

    public enum LeaderboardTimeSpan
    {
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        public IScore[] Scores { get; private set; }

        internal LeaderboardScoreData(IScore[] scores)
        {
            Scores = scores;
        }
    }

    public struct PlayGamesClientConfiguration
    {
        internal bool savedGamesEnabled;

        /// <summary>
        /// The SDK builder has many more settings; this one keeps only the saved-games switch.
        /// </summary>
        public class Builder
        {
            bool savedGamesEnabled;

            public Builder EnableSavedGames()
            {
                savedGamesEnabled = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGamesEnabled = savedGamesEnabled };
            }
        }
    }
}
