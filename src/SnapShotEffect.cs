/*
 * Fills a snapshot card: SetSnap shows the picture, and PlaySignature types a localized caption
 * with today's date through the UITextTypeEffect. The monster overload puts the monster's text
 * above the dated line, with an extra prefix first for new species.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SnapShotEffect : MonoBehaviour
{
    public Image snap;
    public UITextTypeEffect signature;
    public Image background;

    public void PlaySignature()
    {

        string sign = string.Empty;
        sign += "\n      ";
        // The text at key 2031, in the current language, is used as a format string with year,
        // month and day as its three arguments.
        sign += string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2031].textDic[Player.Instance._CurrentLanguage], DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
        signature.StartType(sign);
    }

    public void PlaySignature(MonsterData data , bool newspecies)
    {

        string sign = string.Empty;

        if (newspecies)
        {
            // Monster text is keyed at 1000 plus the monster's table id, so id 5 reads key 1005.
            sign += Singleton<TableManager>.Instance._LocalizationTextTable[2030].textDic[Player.Instance._CurrentLanguage] + " " + Singleton<TableManager>.Instance._LocalizationTextTable[1000 + data._MonsterTableData.id].textDic[Player.Instance._CurrentLanguage];
        }
        else
        {
            sign += Singleton<TableManager>.Instance._LocalizationTextTable[1000 + data._MonsterTableData.id].textDic[Player.Instance._CurrentLanguage];
        }
        sign += "\n      ";
        sign += string.Format(Singleton<TableManager>.Instance._LocalizationTextTable[2031].textDic[Player.Instance._CurrentLanguage], DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());

        signature.StartType(sign);
    }

    public void SetSnap(Sprite sprite)
    {
        snap.sprite = sprite;
    }

}
