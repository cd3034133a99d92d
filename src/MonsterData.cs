using UnityEngine;
using ProtoBuf;

/// <summary>
/// One creature living on a tile. The ProtoMember numbers are the saved field keys; _Parent and
/// _MonsterTableData are not saved and are linked again by SetDataFromRecord after a load.
/// </summary>
[ProtoContract]
public class MonsterData
{
    /// <summary>
    /// Ticks a creature stays dying before it dies (2400 ticks of 1.5 s = one hour).
    /// </summary>
    public const int DyingTicks = 2400;

    [ProtoMember(10)]
    public int _MonsterID;
    [ProtoMember(20)]
    public int _AreaTag;
    [ProtoMember(30)]
    public int _ViewIndex;
    [ProtoMember(40)]
    public bool _dying;
    [ProtoMember(50)]
    public int _DyingTickCount;
    [ProtoMember(60)]
    public bool _dead;
    [ProtoMember(70)]
    public bool _hungry;
    [ProtoMember(80)]
    public bool _homeless;

    public TileGround _Parent;
    public MonsterTableData _MonsterTableData;

    public static MonsterData CreateWithID(int id, TileGround parent)
    {
        MonsterData data = new MonsterData();
        data._MonsterID = id;
        data.SetDataFromRecord(parent);
        return data;
    }

    public void SetDataFromRecord(TileGround parent)
    {
        _Parent = parent;
        _AreaTag = parent._AreaTag;
        _MonsterTableData = Singleton<TableManager>.Instance.GetMonsterTableByID(_MonsterID);
    }

    /// <summary>
    /// Dying counts on from the first call; leaving the dying state resets the count.
    /// </summary>
    public void SetDying(bool dying)
    {
        if (!dying)
        {
            _DyingTickCount = 0;
        }
        _dying = dying;
    }

    /// <summary>
    /// Marks the creature dead. It stays in its tile's list until the caller or its next update
    /// removes it.
    /// </summary>
    public void Die()
    {
        _dead = true;
        if (Singleton<MonsterViewManager>.Instance != null)
        {
            Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
        }
    }

    public bool isDead()
    {
        return _dead;
    }

    /// <summary>
    /// Called once per tick from TileGround.MonsterUpdate, which walks the list backwards, so the
    /// creature may remove itself here.
    /// </summary>
    public void UpdateMonsterData()
    {
        if (!_dead && _dying)
        {
            _DyingTickCount++;
            if (_DyingTickCount >= DyingTicks)
            {
                Die();
            }
        }

        if (_dead && _Parent != null)
        {
            _Parent._TileGroundData._monsters.Remove(this);
        }
    }
}
