/*
 * Shows the languages as LanguageItem rows and marks the chosen one with a dot. The rows are built
 * when the panel opens and destroyed when it closes. The dot follows the selection through the
 * setDot coroutine, which starts after building and again from setCurrentSelect when a row is
 * clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelect : BasicUIController
{
    /// <summary>
    /// The order here sets the row order and each row's index, and each name needs a case in init's
    /// switch.
    /// </summary>
    public enum langType
    {
        Chinese,
        English ,
        ChineseSimplified,
        Japanese,
        Korean
    }

    public GameObject langItem;
    public GridLayoutGroup grid;
    public GameObject dot;

    private GameObject currentSelect;

    private List<GameObject> objectList = new List<GameObject>();

    public void init()
    {
        string[] names = System.Enum.GetNames(typeof(langType));

        string text = string.Empty;
        SystemLanguage setting = SystemLanguage.English;


        for (int i =0; i < names.Length; i++)
        {
            GameObject row = GameObject.Instantiate(langItem);
            row.transform.SetParent(grid.transform);
            row.transform.localScale = Vector3.one;

            switch (names[i])
            {
                case "Chinese":
                    text = "繁體中文";
                    setting = SystemLanguage.Chinese;
                    break;
                case "English":
                    text = "English";
                    setting = SystemLanguage.English;
                    break;
                case "ChineseSimplified":
                    text = "簡体中文";
                    setting = SystemLanguage.ChineseSimplified;
                    break;
                case "Japanese":
                    text = "日本語";
                    setting = SystemLanguage.Japanese;
                    break;
                case "Korean":
                    text = "한국어";
                    setting = SystemLanguage.Korean;
                    break;
            }


            row.GetComponent<LanguageItem>().init(text, setting,i);
            objectList.Add(row);

            // The row for the player's saved language becomes the selection that the dot is placed
            // beside.
            if(Player.Instance._playerData.currentLanguage == setting)
            {
                currentSelect = row;
            }
        }

        StartCoroutine(setDot());
    }

    public override bool OpenUI()
    {
        base.OpenUI();
        init();
        return true;
    }

    public override bool CloseUI()
    {
        // Rows are destroyed on close so that the next OpenUI, which calls init, does not add a
        // second set.
        for (int i = 0; i < objectList.Count; i++)
        {
            Destroy(objectList[i]);
        }
        objectList.Clear();

        // Settings becomes the open panel again and is re-initialised, so its language label shows
        // the new choice.
        UIManager.Instance.CurrentOpenedNormalUI = UITAG.Setting;
        UIManager.Instance.GetUIController<UISetting>(UITAG.Setting).init();
        return base.CloseUI();
    }

    public void setCurrentSelect(GameObject go)
    {
        currentSelect = go;
        StartCoroutine(setDot());
    }

    public IEnumerator setDot()
    {
        // Waiting to the end of the frame lets the grid place new rows first. The offset is
        // integer math scaled to screen width: a width of 1334 gives 100, and 750 gives 75000/1334
        // = 56.
        yield return new WaitForEndOfFrame();
        dot.transform.position = new Vector3(currentSelect.transform.position.x-100*Screen.width/1334, currentSelect.transform.position.y , 0);
    }

    public void onClickClose()
    {
        CloseUI();
    }
}
