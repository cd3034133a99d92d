/*
 * Loads the game's CSV data tables once, in Awake, into int-keyed dictionaries that the rest of
 * the game reads through this singleton. Each TextAsset goes through a CSVReader of the matching
 * row type. Monsters, ground, ground info, water rank and achievements then have ID lookups and
 * size getters, while the localization table is read directly through its public field.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableManager : Singleton<TableManager>
{

    public TextAsset MonsterCSVFile;

    public TextAsset GroundTableCSVFile;
    public TextAsset GroundInfoTableCSVFile;
    public TextAsset WaterRankTableCSVFile;
    public TextAsset LocalizationTextCSVFile;
    public TextAsset AchievementTextCSVFile;


    public Dictionary<int, MonsterTableData> _MonsterTable;
    public Dictionary<int, GroundTableData> _GroundTable;
    public Dictionary<int, GroundInfoTableData> _GroundInfoTable;
    public Dictionary<int, WaterRankData> _WaterRankTable;
    public Dictionary<int, LocalizationText> _LocalizationTextTable;
    public Dictionary<int, AchievementTableData> _AchievementTable;


    /// <summary>
    /// Awake runs before any Start, so code that reads the tables from Start sees them loaded;
    /// reads from another object's Awake depend on script order.
    /// </summary>
    void Awake()
    {
        CSVReader<MonsterTableData> monsterReader = new CSVReader<MonsterTableData>();
        _MonsterTable = monsterReader.loadTable(MonsterCSVFile);

        CSVReader<GroundTableData> groundReader = new CSVReader<GroundTableData>();
        _GroundTable = groundReader.loadTable(GroundTableCSVFile);

        CSVReader<GroundInfoTableData> groundInfoReader = new CSVReader<GroundInfoTableData>();
        _GroundInfoTable = groundInfoReader.loadTable(GroundInfoTableCSVFile);

        CSVReader<WaterRankData> waterRankReader = new CSVReader<WaterRankData>();
        _WaterRankTable = waterRankReader.loadTable(WaterRankTableCSVFile);

        CSVReader<LocalizationText> localizationReader = new CSVReader<LocalizationText>();
        _LocalizationTextTable = localizationReader.loadTable(LocalizationTextCSVFile);

        CSVReader<AchievementTableData> achievementReader = new CSVReader<AchievementTableData>();
        _AchievementTable = achievementReader.loadTable(AchievementTextCSVFile);
    }

    void Update()
    {

    }

    public MonsterTableData GetMonsterTableByID(int ID)
    {
        // Dictionary indexing throws KeyNotFoundException for an ID with no row, and the other
        // ByID getters behave the same way.
        return _MonsterTable[ID];
    }

    public int GetMonsterTableSize()
    {
        // Count is the number of loaded rows; it equals the largest ID plus one only if IDs run
        // contiguously from 0.
        return _MonsterTable.Count;
    }

    public GroundTableData GetGroundTableByID(int ID)
    {
        return _GroundTable[ID];
    }

    public int GetGroundTableSize()
    {
        return _GroundTable.Count;
    }

    public GroundInfoTableData GetGroundInfoTableByID(int ID)
    {
        return _GroundInfoTable[ID];
    }

    public int GetGroundInfoTableSize()
    {
        return _GroundInfoTable.Count;
    }

    public WaterRankData GetWaterRankTableByID(int ID)
    {
        return _WaterRankTable[ID];
    }

    public int GetWaterRankTableSize()
    {
        return _WaterRankTable.Count;
    }

    public AchievementTableData GetAchievementTableByID(int ID)
    {
        return _AchievementTable[ID];
    }

    public int GetAchievementTableSize()
    {
        return _AchievementTable.Count;
    }
}
