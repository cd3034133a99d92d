// Stand-in for Com.Google.Android.Gms.Common.Api: declarations the game's interfaces name (nothing calls them).
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }

    public class Status
    {
    }
}
