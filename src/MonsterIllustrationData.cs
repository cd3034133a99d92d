using System.Collections.Generic;
using ProtoBuf;

/// <summary>
/// Field-guide entry of one species: its discovery state, the index of its cover photo and the
/// indices of its photos (files SnapShot/&lt;id&gt;_&lt;index&gt;.png). ProtoMember numbers are save keys.
/// </summary>
[ProtoContract]
public class MonsterIllustrationData
{
    [ProtoMember(10)]
    public MonsterState currentState;
    [ProtoMember(20)]
    public int coverIndex;
    [ProtoMember(30)]
    public List<string> fileList = new List<string>();

    public MonsterIllustrationData()
    {
    }

    public MonsterIllustrationData(MonsterTableData data, MonsterState state, int coverIndex)
    {
        currentState = state;
        this.coverIndex = coverIndex;
    }
}
