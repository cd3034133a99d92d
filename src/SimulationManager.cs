/*
 * Spends the player's energy automatically while isAutoSimulate is on. Every 1.5 seconds it rains
 * on map tiles until IsEnergeEnough fails, choosing the tiles by the strategy that CheckRecipe
 * derived from the selected recipe. Tiles are (x, y) pairs on a 17 by 11 grid checked through
 * ParameterFacade.IsTileValid, and neighbours come from a six-direction layout in
 * GetLinkedCoordinate. The focus coordinates persist between ticks, so a strategy continues where
 * the last tick stopped.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SimulationManager : Singleton<SimulationManager>
{

    /// <summary>
    /// 選擇 model 方式
    /// </summary>
    private SimulationManager.Strategy selectedStrategy;

    float _GameUpdateTimer = 0f;
    int focusX = -1;
    int focusY = -1;

    public bool isAutoSimulate = false;
    public TextAsset recipefile;
    public SimulationProperty simprop;
    const float SecondPerTick = 1.5f;

    /// <summary>
    /// model type
    /// </summary>
    private enum Strategy 
    {
        AllRandom,
        NearbyToTop,
        AroundToTop,
        NearbyToUpgrade
    };

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // While auto-simulating, the selected recipe's strategy spends the energy once per tick.
        if (!isAutoSimulate)
            return;
        _GameUpdateTimer += Time.deltaTime;
        if (_GameUpdateTimer >= SecondPerTick)
        {
            // Subtracting keeps the overshoot for the next tick, so 1.6 s accumulated leaves 0.1
            // s; at most one tick runs per frame.
            _GameUpdateTimer -= SecondPerTick;
            GameUpdate(selectedStrategy);
        }
    }

    void GameUpdate(SimulationManager.Strategy strategy)
    {
        // The focus starts off the map at (-1,-1); each strategy starts from a random valid tile.
        while (!Singleton<ParameterFacade>.Instance.IsTileValid(focusX, focusY))
        {
            // Random.Range with ints excludes the maximum, so x runs from 0 to 16 and y from 0 to
            // 10.
            focusX = Random.Range(0, 17);
            focusY = Random.Range(0, 11);
        }
        switch (selectedStrategy)
        {
            case SimulationManager.Strategy.NearbyToTop:
                // Rains on the focus tile until it reaches its top state, then steps to a random
                // valid neighbour and carries on there.
                while (IsEnergeEnough())
                {
                    if (Singleton<ParameterFacade>.Instance.IsTileReachTopState(focusX, focusY))
                    {
                        List<int> c = RandomNextCoordinate(focusX, focusY);
                        focusX = c[0];
                        focusY = c[1];
                    }
                    Singleton<ParameterFacade>.Instance.RainByCoordinate(focusX, focusY);
                }
                break;
            case SimulationManager.Strategy.AroundToTop:
                int tempX = -1;
                int tempY = -1;
                // The walk starts at the focus unless that tile is already at top state, in which
                // case the focus itself first moves to a random neighbour.
                if (!Singleton<ParameterFacade>.Instance.IsTileReachTopState(focusX, focusY))
                {
                    tempX = focusX;
                    tempY = focusY;
                }
                else
                {
                    List<int> c = RandomNextCoordinate(focusX, focusY);
                    focusX = c[0];
                    focusY = c[1];
                    tempX = focusX;
                    tempY = focusY;
                }
                // Each step rains once and moves the temporary position to a random neighbour, so
                // the walk wanders while the focus stays at its start.
                while (IsEnergeEnough())
                {
                    Singleton<ParameterFacade>.Instance.RainByCoordinate(tempX, tempY);
                    List<int> c = RandomNextCoordinate(tempX, tempY);
                    tempX = c[0];
                    tempY = c[1];
                }
                break;
            case SimulationManager.Strategy.AllRandom:
            // NearbyToUpgrade has no case of its own and runs this loop.
            default:
                while (IsEnergeEnough())
                {
                    Singleton<ParameterFacade>.Instance.RainByCoordinate(focusX, focusY);
                    //取得一組「有效」的亂數座標
                    do
                    {
                        focusX = Random.Range(0, 17);
                        focusY = Random.Range(0, 11);
                    }
                    while (!Singleton<ParameterFacade>.Instance.IsTileValid(focusX, focusY));
                }
                break;
        }
        
    }

    private bool IsEnergeEnough()
    {
        // The test is strictly greater, so with energy 10 and a cost of 10 no more rain happens.
        // Every strategy loop ends only when this turns false, so each one depends on
        // RainByCoordinate lowering Energy.
        return Singleton<Player>.Instance._playerData.Energy > simprop.recipe[simprop.selected_recipe].energy_cost_water;
    }

    private List<int> RandomNextCoordinate(int curX , int curY)
    {
        List<int> neartbyCoordinate = new List<int>();
        do
        {
            // Range(0, 6) yields 0 to 5, one value per Direction member. The loop ends only if the
            // tile has at least one valid neighbour.
            int direction = Random.Range(0, 6);
            neartbyCoordinate = GetLinkedCoordinate(curX, curY, (SimulationManager.Direction)direction);
        }
        while (!Singleton<ParameterFacade>.Instance.IsTileValid(neartbyCoordinate[0], neartbyCoordinate[1]));

        return neartbyCoordinate;
    }

    public void CheckRecipe()
    {
        // An unknown or empty model_type falls back to AllRandom. This must run after
        // selected_recipe changes, or the strategy is not updated.
        switch (simprop.recipe[simprop.selected_recipe].model_type)
        {
            case "NearbyToTop":
                selectedStrategy = SimulationManager.Strategy.NearbyToTop;
                break;
            case "AroundToTop":
                selectedStrategy = SimulationManager.Strategy.AroundToTop;
                break;
            case "NearbyToUpgrade":
                selectedStrategy = SimulationManager.Strategy.NearbyToUpgrade;
                break;
            default:
                selectedStrategy = SimulationManager.Strategy.AllRandom;
                break;
        }
    }

    /// <summary>
    /// 取得連接座標
    /// </summary>
    private List<int> GetLinkedCoordinate(int x, int y, SimulationManager.Direction dir)
    {
        switch (dir)
        {
            case Direction.Up:
                return new List<int>() { x, y + 1 };
            case Direction.Down:
                return new List<int>() { x, y - 1 };
            case Direction.LeftUp:
                // Columns alternate in height: on even columns the diagonal neighbours sit at y
                // and y-1, and on odd columns at y+1 and y. From (2,5) LeftUp is (1,5); from (3,5)
                // it is (2,6).
                if (x % 2 == 0)
                {
                    return new List<int>() { x - 1, y };
                }
                else
                {
                    return new List<int>() { x - 1, y + 1 };
                }
            case Direction.LeftDown:
                if (x % 2 == 0)
                {
                    return new List<int>() { x - 1, y - 1 };
                }
                else
                {
                    return new List<int>() { x - 1, y };
                }

            case Direction.RightUp:
                if (x % 2 == 0)
                {
                    return new List<int>() { x + 1, y };
                }
                else
                {
                    return new List<int>() { x + 1, y + 1 };
                }

            case Direction.RightDown:
                if (x % 2 == 0)
                {
                    return new List<int>() { x + 1, y - 1 };
                }
                else
                {
                    return new List<int>() { x + 1, y };
                }
            default:
                // Unreachable for the six defined directions.
                return null;
        }
    }

    private enum Direction
    {
        Up,
        Down,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown
    };

}
[System.Serializable]
public class SimulationProperty
{
    /// <summary>
    /// Index into recipe. It must be in range, since IsEnergeEnough, CheckRecipe and
    /// SimulationUIEvents index recipe with it directly.
    /// </summary>
    public int selected_recipe;
    public List<RecipeItem> recipe;
}

[System.Serializable]
public class RecipeItem
{
    public int rid;
    public string model_type;
    public string memo;

    public int energy_bound;
    public int energy_inc_auto;
    public int energy_inc_windmill;
    public int energy_cost_water;

    public int water_inc_skill_water;
    public int water_inc_const_river;
    public float water_inc_rate_river;
    public int water_dec_const_desert;
    public float water_dec_rate_desert;
}
