/*
 * Turns one row of a string grid into a typed record. Each subclass overrides loadTable to parse
 * the cells of one row, and column 0 holds the integer id. The grid is indexed [column, row], so
 * each call reads only the given row. Every numeric cell goes through int.Parse, so a blank or
 * non-numeric cell throws instead of defaulting.
 */
using System.Collections.Generic;
using UnityEngine;

public class baseTable
{
    /// <summary>
    /// The base version reads nothing and leaves id at 0.
    /// </summary>
    public virtual void loadTable(string[,] grid, int row)
    {
    }

    public int id
    {
        get; protected set;
    }
}

public class MonsterTableData : baseTable
{
    public string Name { get; private set; }
    public int Rank { get; private set; }
    public int Food { get; private set; }
    public int SpecialCondition { get; private set; }
    public int HeightLowerBound { get; private set; }
    public int HeightUpperBound { get; private set; }
    public int Rate { get; private set; }
    public bool Group { get; private set; }
    public List<int> Skin { get; private set; }
    public List<int> SkinCondition { get; private set; }

    public bool[] GroundCondition { get; private set; }

    public override void loadTable(string[,] grid, int row)
    {
        // New lists are made on every call, so reloading the same instance replaces the two skin
        // entries instead of appending to them.
        Skin = new List<int>();
        SkinCondition = new List<int>();

        id = int.Parse(grid[0, row]); //ID
        Name = grid[1, row]; //FishName
        Rank = int.Parse(grid[2, row]);
        Food = int.Parse(grid[3, row]);
        SpecialCondition = int.Parse(grid[4, row]);
        HeightLowerBound = int.Parse(grid[5, row]);
        HeightUpperBound = int.Parse(grid[6, row]);
        Rate = int.Parse(grid[7, row]);
        Group = (int.Parse(grid[8, row]) == 1) ? true : false; //Group, need convert to bool;
        // Columns 9 to 12 alternate skin and condition, which gives two skin/condition pairs at
        // matching list indices.
        Skin.Add(int.Parse(grid[9, row])); //Skin
        SkinCondition.Add(int.Parse(grid[10, row])); //SkinCondition 
        Skin.Add(int.Parse(grid[11, row])); //Skin
        SkinCondition.Add(int.Parse(grid[12, row])); //SkinCondition

        // Index 0 is forced to false and indices 1 to 41 come from columns 13 to 53 (i + 12), so a
        // row needs at least 54 columns. For example, GroundCondition[5] reads column 17, and any
        // value other than 1 gives false.
        GroundCondition = new bool[42];
        GroundCondition[0] = false;

        for (int i = 1; i < 42; ++i)
        {
            GroundCondition[i] = int.Parse(grid[i + 12, row]) == 1;
        }

    }
}

public class GroundTableData : baseTable
{
    private const int GROUND_COUNT = 25;

    public int[] grounds { get; private set; }

    public override void loadTable(string[,] grid, int row)
    {
        id = int.Parse(grid[0, row]);

        grounds = new int[GROUND_COUNT];
        // Columns 1 to 25 fill grounds[0] to grounds[24].
        for (int i = 0; i < GROUND_COUNT; ++i)
        {
            grounds[i] = int.Parse(grid[i + 1, row]);
        }
    }
}

public class GroundInfoTableData : baseTable
{
    public int Water { get; private set; }
    public int SelfFood { get; private set; }
    public int NearFood { get; private set; }

    public override void loadTable(string[,] grid, int row)
    {
        id = int.Parse(grid[0, row]);

        Water = int.Parse(grid[1, row]);
        SelfFood = int.Parse(grid[2, row]);
        NearFood = int.Parse(grid[3, row]);
    }
}

public class WaterRankData : baseTable
{
    private const int GROUND_COUNT = 25;

    public int[] WaterRank { get; private set; }

    public override void loadTable(string[,] grid, int row)
    {
        id = int.Parse(grid[0, row]);

        WaterRank = new int[GROUND_COUNT];
        for (int i = 0; i < GROUND_COUNT; ++i)
        {
            WaterRank[i] = int.Parse(grid[i + 1, row]);
        }
    }
}

public class LocalizationText : baseTable
{
    public Dictionary<SystemLanguage, string> textDic = new Dictionary<SystemLanguage, string>();

    public override void loadTable(string[,] grid, int row)
    {
        // A row whose id cell is null is skipped, which leaves id at 0 and textDic empty.
        if(grid[0,row] != null)
        {
            id = int.Parse(grid[0, row]);

            // Column order fixes the language: 1 Chinese, 2 English, 3 ChineseSimplified, 4
            // Japanese, 5 Korean. Dictionary.Add throws if the same instance is loaded twice.
            textDic.Add(SystemLanguage.Chinese, grid[1, row]);
            textDic.Add(SystemLanguage.English, grid[2, row]);
            textDic.Add(SystemLanguage.ChineseSimplified, grid[3, row]);
            textDic.Add(SystemLanguage.Japanese, grid[4, row]);
            textDic.Add(SystemLanguage.Korean, grid[5, row]);
        }
        
    }
}
