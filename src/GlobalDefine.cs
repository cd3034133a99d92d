using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tuning values of the game. Per-level tables are indexed by WindmillLevel - 1 and hold 10 entries.
/// The scene fills _River1/_River2 from the map, each starting with its lake tile.
/// </summary>
public class GlobalDefine : Singleton<GlobalDefine>
{
    // Energy
    public int MaxEnergy = 99999;
    // Below the cheapest first rain (64 on a dry tile), so the tutorial's windmill step has a goal.
    public int EnergyInitNewPlayer = 50;
    public int EnergyConsumeRainingPerWater = 1;
    public int EnergyConsumeSunPerWater = 2;
    public int[] EnergyGainPerTick = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
    public int[] EnergyGainPerClickWindmill = { 5, 6, 7, 8, 9, 10, 12, 14, 16, 20 };
    public int[] EnergyPerADReward = { 100, 150, 200, 250, 300, 350, 400, 450, 500, 600 };
    public int[] EnergyPerSuperGoodShip = { 500, 600, 700, 800, 900, 1000, 1200, 1400, 1600, 2000 };
    public int BoostEnergyCostPerDiamond = 100;

    // Diamonds
    public int[] DiamondOfWindmillLevel = { 10, 20, 30, 40, 60, 80, 100, 130, 160, 200 };
    public int DiamondOfSmallEnergy = 5;
    public int DiamondOfMediumEnergy = 20;
    public int DiamondOfLargeEnergy = 50;
    public int DiamondOfMeteor = 30;
    public int DiamondOfCleaner = 30;
    public int DiamondOfStoreDNA = 20;
    public int DiamondOfRecover = 40;
    public int DiamondOfPoison = 30;
    public int DiamondOfLandContract = 20;
    public int DiamondPerADReward = 2;
    public int DiamondPerTourGroupShip = 5;
    public int DiamondPerLakeExperiment = 10;
    public int DiamondPerDayByHotel = 8;
    public int SecondsPerDiamond = 60;

    // Water and toxicity
    public int MaxWater = 2500;
    public int ConsumeTicks = 40;
    public int ToxicConsumeTick = 40;
    public float WaterConsumeMultiplierRiverEffect = 0.5f;
    public int WaterConsumeSubtractionRiverEffect = 2;
    public float WaterConsumeMultiplierDesertEffect = 1.5f;
    public int WaterConsumeAddendDesertEffect = 2;

    // Births: by rank (index Rank - 1) and by distance to the same species (index distance - 1)
    public List<float> BornRateOnRankEffect = new List<float> { 1f, 0.8f, 0.6f, 0.4f, 0.2f };
    public List<float> BornRateOnGroupEffect = new List<float> { 1.5f, 1.3f, 1.1f };

    // Cloud lines: localization ids start .. start + count - 1
    public int cloudTipsStart = 7000;
    public int cloudTipsCount = 10;
    public int cloudReactionStart = 7100;
    public int cloudReactionCount = 5;

    public string CloudSaveFileName = "SaveData";

    public List<TileGround> _River1 = new List<TileGround>();
    public List<TileGround> _River2 = new List<TileGround>();

    /// <summary>
    /// Hex steps between two tiles. Odd columns sit half a row higher, so (x, y) touches
    /// (x, y±1), and (x±1, y-1), (x±1, y) for even x or (x±1, y), (x±1, y+1) for odd x.
    /// </summary>
    public int DistanceOfTile(int x1, int y1, int x2, int y2)
    {
        int dq = x2 - x1;
        int dr = (y2 - (x2 >> 1)) - (y1 - (x1 >> 1));
        return (System.Math.Abs(dq) + System.Math.Abs(dr) + System.Math.Abs(dq + dr)) / 2;
    }

    /// <summary>
    /// Returns a new list with the items in random order (UnityEngine.Random, so seeded runs repeat).
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        List<T> result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; --i)
        {
            int j = Random.Range(0, i + 1);
            T temp = result[i];
            result[i] = result[j];
            result[j] = temp;
        }
        return result;
    }

    public string GetAchievementID(AchievementCounter counter)
    {
        if (counter == AchievementCounter.Geologist)
            return GPGSIds.achievement_geologist;
        return "achievement_" + counter.ToString().ToLower();
    }
}
