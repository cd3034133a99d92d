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

    /// <summary>
    /// The tile's own rain (its cost and refusals). A refused rain still uses up the selected
    /// recipe's energy_cost_water, so the strategies' loops (while the energy is above it) end.
    /// </summary>
    public ERROR_CODE RainByCoordinate(int x, int y)
    {
        ERROR_CODE result = Singleton<Player>.Instance.RainByCoordinate(x, y);
        SimulationProperty prop = Singleton<SimulationManager>.Instance.simprop;
        if (result != ERROR_CODE.SUCCESS)
            Singleton<Player>.Instance.gainEnergy(-prop.recipe[prop.selected_recipe].energy_cost_water);
        return result;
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
