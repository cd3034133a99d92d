/*
 * Gathers the enums the game shares: control and game states, ground tile types, UI tags and
 * display kinds, timeline and island events, analytics categories, cloud poses, monster locations,
 * error codes and tile effects. Several members carry explicit values, and those must stay fixed
 * wherever an enum is stored or compared as a number. The rest take their values from declaration
 * order, so inserting a member in the middle shifts every value after it.
 */
using UnityEngine;

/// <summary>
/// Explicit values 0 to 11; the Christmas event code sets ECS_XmasObject before placing a Christmas
/// object.
/// </summary>
public enum ControlState
{
    ECS_None                    = 0,
    ECS_ControlRain             = 1,
    ECS_ControlMeteor           = 2,
    ECS_ControlCleaner          = 3,
    ECS_CoverNormalUI           = 4,
    EGS_Opening                 = 5,
    ECS_Snapshot                = 6,
    ECS_ControlStoreDNA         = 7,
    ECS_Poison                  = 8,
    ECS_Snowman                 = 9,
    ECS_XmasObject              = 10,
    ECS_Snowman_Revive          = 11
}

/// <summary>
/// Apart from the single-value kinds (Ocean, Lake, River, Snow, Rock), each biome takes a run of
/// four consecutive values, such as Seaside 4 to 7 and Desert 8 to 11, so a range check picks out a
/// biome.
/// </summary>
public enum GroundType
{
    EGT_None                    = 0,
    EGT_Ocean                   = 1,    //海
    EGT_Lake                    = 2,    //湖泊
    EGT_River                   = 3,    //河川
    EGT_Seaside_1               = 4,    //海岸1
    EGT_Seaside_2               = 5,    //海岸2
    EGT_Seaside_3               = 6,    //海岸3
    EGT_Seaside_4               = 7,    //海岸4
    EGT_Desert_1                = 8,    //沙漠1  
    EGT_Desert_2                = 9,    //沙漠2
    EGT_Desert_3                = 10,   //沙漠3
    EGT_Desert_4                = 11,   //沙漠4
    EGT_Rainforest_1            = 12,   //雨林1
    EGT_Rainforest_2            = 13,   //雨林2
    EGT_Rainforest_3            = 14,   //雨林3
    EGT_Rainforest_4            = 15,   //雨林4
    EGT_Grassland_1             = 16,   //草原1
    EGT_Grassland_2             = 17,   //草原2
    EGT_Grassland_3             = 18,   //草原3
    EGT_Grassland_4             = 19,   //草原4
    EGT_HighGrassland_1         = 20,   //高草原1
    EGT_HighGrassland_2         = 21,   //高草原2
    EGT_HighGrassland_3         = 22,   //高草原3
    EGT_HighGrassland_4         = 23,   //高草原4
    EGT_Bush_1                  = 24,   //灌木叢1
    EGT_Bush_2                  = 25,   //灌木叢2
    EGT_Bush_3                  = 26,   //灌木叢3
    EGT_Bush_4                  = 27,   //灌木叢4
    EGT_SmallForest_1           = 28,   //小灌木森林1
    EGT_SmallForest_2           = 29,   //小灌木森林2
    EGT_SmallForest_3           = 30,   //小灌木森林3
    EGT_SmallForest_4           = 31,   //小灌木森林4
    EGT_Forest_1                = 32,   //灌木森林1
    EGT_Forest_2                = 33,   //灌木森林2
    EGT_Forest_3                = 34,   //灌木森林3
    EGT_Forest_4                = 35,   //灌木森林4
    EGT_Snow                    = 36,   //積雪
    EGT_Rock                    = 37,   //礁岩
    EGT_IceMountain_1           = 38,   //冰之山1
    EGT_IceMountain_2           = 39,   //冰之山2
    EGT_IceMountain_3           = 40,   //冰之山3
    EGT_IceMountain_4           = 41,   //冰之山4
}

/// <summary>
/// No explicit values, so EGS_None is 0 and EGS_Gameplay is 5; the Christmas event code runs only
/// while the state is EGS_Gameplay.
/// </summary>
public enum GameState
{
    EGS_None,
    EGS_Auth,           //GPGS认证 & ReadyPlayerAccount
    EGS_LoadCloud,      //读取云档
    EGS_Load,           //读取本地存档
    EGS_Init,           //初始化
    EGS_Gameplay,       //正常操作游戏
    EGS_Opening,        //开场播放过程
    EGS_Newbie,         //新手教学
}

public enum UIDisplayType
{
    Normal,
    PopUp,
    Unique
}

/// <summary>
/// GetUIController looks controllers up by these tags, as with UITAG.Xmas and UITAG.TextPopUp in
/// the Christmas event code.
/// </summary>
public enum UITAG
{
    None,
    HomeScreen,
    Illustration,
    Store,
    Camrea,
    FunctionButton,
    GroundInfo,
    Achievement,
    TextPopUp,
    CloudTalk,
    Album,
    Timeline,
    Setting,
    LanguageSelect,
    Mission,
    LeftfunctionButton,
    Ending,
    MonsterClock,
    Credits,
    Recovery,
    Rating,
    Xmas
}

/// <summary>
/// Explicit values 0 to 13, so a stored number maps back to the same event even if members are
/// reordered.
/// </summary>
public enum TimeLineEvent
{
    Default             = 0,
    HotelEvent          = 1,
    MeteorEvent         = 2,
    ApeEvent            = 3,
    TourGroupEvent      = 4,
    ForestDecline       = 5,
    GrasslandDecline    = 6,
    BushDecline         = 7,
    LakeDisappear       = 8,
    LakeAppear          = 9,
    GrasslandGrow       = 10,
    BushGrow            = 11,
    ForestGrow          = 12,
    NewMonster          = 13,
}

/// <summary>
/// Passed as the first argument to AnalyticsManager.LogEvent, as the Christmas code does with Xmas.
/// </summary>
public enum AnalyticsEventCategory
{
    Newbie,
    Map,
    FieldGuide,
    Photo,
    Shop,
    Event,
    Setting,
    Achievement,
    Mission,
    Ending,
    Timeline,
    Xmas
}

public enum CloudEmotion
{
    Sleep,
    Normal,
    Talk,
    Hello,
    PointLeft,
    YeahPose,
    PointRight
}

public enum EMonsterLocationType
{
    Ground,
    Sky,
    Ocean,
    DeepSea,
    Tree,
    River,
    Hilltop,
    Lake,
    Valley,
    GroundFixedSize,
    IceMountain
}

/// <summary>
/// SUCCESS is first, so a zero or default ERROR_CODE reads as success.
/// </summary>
public enum ERROR_CODE
{
    SUCCESS,
    NOT_FOUND,
    ENERGY_NOT_ENOUGH,
    WRONG_STATE,
    HOTEL_EFFECT,
    UPPERBOUND,
    LOWERBOUND,
    RESERVE,
    UNKNOW
}

public enum IslandEventType
{
    None,
    TourGroup,
    Hotel,
    MeteorFire,
    Ape,
    MonsterHunter,
    NatureReserve,
    LakeExperiment
}

public enum TileGroundEffectType
{
    Fire,
    Hotel,
    Ape,
    Reserve
}
