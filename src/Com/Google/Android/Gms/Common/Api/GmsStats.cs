/*
 * Declares C# interfaces that mirror part of the Google Play services API for loading player
 * statistics. Stats.loadPlayerStats takes an API client and a forceReload flag and returns a
 * pending result. Stats_LoadPlayerStatsResult is a Result, so it carries a Status alongside
 * PlayerStats, whose getters report session, spending and churn figures.
 */
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }

    /// <summary>
    /// The constraint lets a callback be typed to a specific Result, such as a player stats result,
    /// which onResult then receives.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R result);
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
        float getAverageSessionLength();
        float getChurnProbability();
        int getDaysSinceLastPlayed();
        int getNumberOfPurchases();
        int getNumberOfSessions();
        float getSessionPercentile();
        float getSpendPercentile();
        float getSpendProbability();
        float getHighSpenderProbability();
        float getTotalSpendNext28Days();
    }

    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
    }

    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        PlayerStats getPlayerStats();
    }
}
