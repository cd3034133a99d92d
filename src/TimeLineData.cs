/*
 * Holds one serialized timeline entry: an icon name, a localization text id, the game state
 * current at creation, a merge flag and a note string.
 */
using ProtoBuf;

[ProtoContract]
public class TimeLineData
{
    [ProtoMember(10)]
    public string icon;
    [ProtoMember(20)]
    public int textId;
    [ProtoMember(30)]
    public GameState state;
    [ProtoMember(40)]
    public bool isCollect;
    [ProtoMember(50)]
    public string note;

    public TimeLineData()
    {

    }
    public TimeLineData(string iconName, int textId, bool isCollect, string note = "")
    {
        this.icon = iconName;
        this.textId = textId;
        this.isCollect = isCollect;
        state = GameController.Instance.CurrentGameState;
        this.note = note;
    }
}
