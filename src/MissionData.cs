using UnityEngine;

//主線任務,支線任務所需資料
public enum MissionType
{
    /// <summary>
    /// MAX sits just after the last real type, at 6.
    /// </summary>
    None            = 0,
    Bottle          = 1,    //漂流瓶for支線
    LittleSomething = 2,    //怪東西for支線
    FindAnimal      = 3,    //找生物for支線
    Letter          = 4,    //信件for主線線索
    FinalLetter     = 5,    //主線結尾
    MAX,
}

public enum RoleActionType
{
    Idle,
    Move,
}

/// <summary>
/// MAX sits just after the last kind, at 6.
/// </summary>
public enum LittleSomethingType
{
    None,
    RubberDuck,
    Can,
    Cup,
    Television,
    Robot,
    MAX,
}
