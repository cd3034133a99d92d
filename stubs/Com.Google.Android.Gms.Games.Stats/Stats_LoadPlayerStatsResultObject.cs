// Stand-in for Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject (named only as a type by the game).
namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
