using ProtoBuf;

/// <summary>
/// A saved position, used as the key of placed holiday objects.
/// </summary>
[ProtoContract]
public class CustomVector3
{
    [ProtoMember(10)]
    public float x;
    [ProtoMember(20)]
    public float y;
    [ProtoMember(30)]
    public float z;

    public CustomVector3() { }

    public CustomVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
