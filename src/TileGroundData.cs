/*
 * Holds serializable per-tile state. The protobuf member tags fix each field's wire number, so
 * they must stay unchanged for serialized data to read back.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TileGroundData
{
    [ProtoMember(10)]
    public int _AreaTag;
    [ProtoMember(20)]
    public GroundType _CurrentGroundType;
    [ProtoMember(30)]
    public int _Water;
    [ProtoMember(40)]
    public int _Food;
    [ProtoMember(60)]
    public int _Toxic;
    [ProtoMember(72)]
    public int _ToxicTickCount;
    [ProtoMember(80)]
    public List<MonsterData> _monsters = new List<MonsterData>();
    [ProtoMember(90)]
    public List<TileGroundEffectType> _Effects = new List<TileGroundEffectType>();
}
