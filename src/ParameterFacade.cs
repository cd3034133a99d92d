using UnityEngine;

/// <summary>
/// Entry points of the debug and balancing tools (SimulationManager, SimulationUIEvents).
/// </summary>
public class ParameterFacade : Singleton<ParameterFacade>
{
    // Same length of a tick as Player's.
    private const float SecondPerTick = 1.5f;

    /// <summary>
    /// Credits the ticks to the player's update timer; Player runs them, at most 100 a frame.
    /// </summary>
    public void GameUpdate(int ticks)
    {
        Singleton<Player>.Instance._playerData.GameUpdateTimer += ticks * SecondPerTick;
    }

    public ERROR_CODE RainByCoordinate(int x, int y)
    {
        return Singleton<Player>.Instance.RainByCoordinate(x, y);
    }

    /// <summary>
    /// True when the tile's water rank is its top one (rain would be refused with UPPERBOUND).
    /// </summary>
    public bool IsTileReachTopState(int x, int y)
    {
        TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(x, y);
        return tile != null && tile.IsTopWaterRank();
    }

    public bool IsTileValid(int x, int y)
    {
        return Singleton<Player>.Instance.GetTileByCoordinate(x, y) != null;
    }
}
