/*
 * Lists the Christmas event items; the event code uses their int values as item ids in the bag and
 * in placed objects.
 */
using UnityEngine;

//聖誕節時任務道具相關部分所需資料
public enum Item
{
    Gift,
    Hat,
    Scarf,
    Stick,
    Carrot,
    Buttons,
    Souls,
    XmasFlower,
    RainForestXmasTree,
    ForestXmasTree,
    Diamond,
    Energy,
}
