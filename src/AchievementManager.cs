//成就計數者
public enum AchievementCounter
{
    /// <summary>
    /// None comes first, so it is the value of any AchievementCounter field that has not been set.
    /// </summary>
    None,

    Geologist,
    Biologist,
    Historian,
    Geneticist,

    Power_With_Love,
    TourGuide,
    Chairman,
    The_Executioner,

    Loner,
    Breeder,
    Gardener,

    Photographer,
    Journalist,
    Anchorperson,

    Trader,
    Public_Servant,

    Mirage,
    Mountain_Top,
    Blizzard,
    Deep_Forest,
    RainForest,
    Reflection,
    Ocean_Current,

    The_Origin,

    Stylist,
    Ragpicker,
}

public enum AchievementFlag
{
    /// <summary>
    /// Values start at 1, so the zero default of an AchievementFlag variable matches no named flag.
    /// </summary>
    Geologist_Glassland     = 1,
    Geologist_HighGlassland = 2,
    Geologist_Bush          = 3,
    Geologist_Forest        = 4,
    Geologist_SmallForest   = 5,
    Geologist_RainForest    = 6,
    Geologist_Snow          = 7,
    Geologist_River         = 8,
    Geologist_Seaside       = 9,
}

/// <summary>
/// Holds the leaderboard and achievement identifier strings as constants, so callers refer to them
/// by name.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_dumbo = "LEADERBOARD_ID_PLACEHOLDER";
    public const string achievement_geologist = "ACHIEVEMENT_ID_PLACEHOLDER";
}
