using ProtoBuf;

/// <summary>
/// A saved position, used as the key of placed holiday objects. Two keys with the same x, y and z
/// are equal, so a key rebuilt from a save finds the same entry.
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

    public override bool Equals(object obj)
    {
        CustomVector3 v = obj as CustomVector3;
        return !ReferenceEquals(v, null) && v.x == x && v.y == y && v.z == z;
    }

    public override int GetHashCode()
    {
        return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
    }

    public static bool operator ==(CustomVector3 a, CustomVector3 b)
    {
        return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
    }

    public static bool operator !=(CustomVector3 a, CustomVector3 b)
    {
        return !(a == b);
    }
}
