// Stand-in for GooglePlayGames.Native.PInvoke.PlatformConfiguration (named only as a type by the game).
namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
