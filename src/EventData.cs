/*
 * One active island event as saved by protobuf-net: its type, tick count, expiry flag, tile
 * coordinates and a type-specific counter.
 */
using UnityEngine;
using ProtoBuf;
[ProtoContract]
public class EventData {
    [ProtoMember(10)]
    public bool _Expired = false;
    [ProtoMember(20)]
    public int _Ticks = 0;
    [ProtoMember(30)]
    public IslandEventType _Type;
    [ProtoMember(40)]
    public int Coordinate_x = 0;
    [ProtoMember(41)]
    public int Coordinate_y = 0;
    [ProtoMember(50)]
    public int Parameter = 0;

    public EventData() {

    }
}
