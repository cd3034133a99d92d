// Stand-in for GooglePlayGames.BasicApi: client configuration and the enums/types the game names.
namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
    }

    public enum Gravity
    {
    }

    public enum DataSource
    {
        ReadCacheOrNetwork = 0
    }

    public class PlayerStats
    {
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                // Gives an empty configuration in this stub; the real Build carries the builder's
                // settings, such as saved games.
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
