/*
 * Protobuf-serializable record of one gift entry: an id, a name id, a quantity and two weights,
 * whose ProtoMember numbers 10 to 50 fix the wire layout.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class GiftItem
{
    [ProtoMember(10)]
    public int id;
    [ProtoMember(20)]
    public int nameId;
    [ProtoMember(30)]
    public int quantity;
    [ProtoMember(40)]
    public int buyWeight;
    [ProtoMember(50)]
    public int dropWeight;

    /// <summary>
    /// Takes quantity last, after the two weights, unlike the field order.
    /// </summary>
    public GiftItem(int id, int nameId, int buyWeight,int dropWeight, int quantity)
    {
        this.id = id;
        this.nameId = nameId;
        this.buyWeight = buyWeight;
        this.dropWeight = dropWeight;
        this.quantity = quantity;
    }

    public GiftItem() { }
}
