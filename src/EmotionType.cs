/*
 * Lists emotion kinds numbered from zero, ExclamationMark first, in declared order.
 */
using UnityEngine;

public enum EmotionType
{
    ExclamationMark = 0,
    Skull,
    Love,
    Sad,
    Happy,
    Food,
    Ground,
    Nocomment,
    Smile,
    Science,
}
