using UnityEngine;

/// <summary>
/// Starts at 1, so a zero value is none of these states.
/// </summary>
public enum MonsterState
{
    Undiscover      = 0x1, //未發現
    Appear          = 0x2, //出現在書櫃
    Disappear       = 0x3, //消失在書櫃
    Discover        = 0x4, //發現
    Extinct         = 0x5, //滅絕,可能還存在，會發現不了
}
