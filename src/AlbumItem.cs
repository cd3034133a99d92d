/*
 * Represents one saved snapshot in a monster's album and lets the player make it the cover or
 * delete it. Clicking the item hands its set-cover and delete handlers to the UIAlbum screen,
 * which calls them from its own buttons; both handlers update the monster's entry in the Player's
 * monsterIllustration data.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class AlbumItem : MonoBehaviour
{
    public Sprite selectBackground;
    public Sprite unSelectBackground;

    public Image pic;
    public Text coverText;
    public GameObject pin;
    public Image background;

    public int index;

    private int monsterId;

    public void init(Sprite image, bool isCover, int index, int monsterId)
    {
        this.index = index;
        this.monsterId = monsterId;
        pic.sprite = image;
        setAsCover(isCover);
    }

    public void onClickSetCover()
    {
        // The stored cover index changes first, then UIAlbum clears the previous cover item before
        // this one is marked.
        Singleton<Player>.Instance.monsterIllustration[monsterId].coverIndex = index;

        UIAlbum ui = Singleton<UIManager>.Instance.GetUIController<UIAlbum>(UITAG.Album);
        ui.resetCurrentCover(this);

        setAsCover(true);
    }

    public void setAsCover(bool isCover)
    {
        if (isCover)
            coverText.text = "Cover Photo";
        else
            coverText.text = string.Empty;

        pin.SetActive(isCover);
    }

    public void setSelect(bool isSelect)
    {
        if (isSelect)
            background.sprite = selectBackground;
        else
            background.sprite = unSelectBackground;
    }

    public void onClickDelete()
    {
        string path = Application.persistentDataPath + "/SnapShot/";

        Singleton<Player>.Instance.monsterIllustration[monsterId].fileList.Remove(index.ToString());

        // The file name joins monsterId and index, e.g. monster 7 and index 3 give
        // SnapShot/7_3.png.
        File.Delete(path + monsterId + "_" + index + ".png");

        DestroyImmediate(gameObject);
    }

    public void onClickItemFunction()
    {
        UIAlbum ui = Singleton<UIManager>.Instance.GetUIController<UIAlbum>(UITAG.Album);
        // Passes whether this item is already the cover, so UIAlbum can set its function button to
        // match.
        ui.setFunctionButton(index == Singleton<Player>.Instance.monsterIllustration[monsterId].coverIndex);
        ui.setGeneralButtons(true);
        ui.setCurrentSelect(this);
        ui.setCallback(
            onClickSetCover,
            onClickDelete,
            null,
            null,
            null);
    }
}
