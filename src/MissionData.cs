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

/// <summary>
/// Saved mission progress: the current mission and the ticks it has run. Each mission runs for
/// MissionTicks ticks (one day) and then the next one starts, up to FinalLetter.
/// </summary>
[ProtoBuf.ProtoContract]
public class MissionData
{
    public const int MissionTicks = 57600;

    [ProtoBuf.ProtoMember(10)]
    public MissionType currentMission = MissionType.None;
    [ProtoBuf.ProtoMember(20)]
    public int missionTicks;

    public void UpdateMission()
    {
        missionTicks++;
        if (missionTicks >= MissionTicks && currentMission < MissionType.FinalLetter)
        {
            currentMission++;
            missionTicks = 0;
        }
    }
}
