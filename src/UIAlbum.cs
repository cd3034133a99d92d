/*
 * Builds the album list for one creature from its saved index list, keeps at most one item
 * selected and runs the function buttons through callbacks set with setCallback. OpenAlbum must
 * run before the rest: it destroys the previous items, clears the selection and hides the general
 * buttons. onClickFunction runs the callback in the pressed slot. After it, the buttons are hidden
 * if nothing is selected, or the set-cover button is hidden after slot 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The photos of one creature, one AlbumItem per entry of its fileList (files
/// persistentDataPath/SnapShot/id_index.png). Tapping an item selects it and hands the album its
/// actions (set cover, delete), which the function buttons run.
/// </summary>
public class UIAlbum : BasicUIController
{
    public GameObject albumItemPrefab;
    public Transform itemRoot;
    public GameObject generalButtons;
    public GameObject setCoverButton;

    private List<AlbumItem> _items = new List<AlbumItem>();
    private AlbumItem _currentSelect;
    /// <summary>
    /// Five slots, indexed by onClickFunction; an index outside 0 to 4 throws there.
    /// </summary>
    private Action[] _callbacks = new Action[5];

    public void OpenAlbum(int monsterId)
    {
        foreach (AlbumItem old in _items)
        {
            if (old != null)
                Destroy(old.gameObject);
        }
        _items.Clear();
        _currentSelect = null;

        MonsterIllustrationData data = Singleton<Player>.Instance.monsterIllustration[monsterId];
        // For creature 3 and file "2" this yields ".../SnapShot/3_", then "3_2.png" once the index
        // is appended below.
        string path = Application.persistentDataPath + "/SnapShot/" + monsterId + "_";
        foreach (string file in data.fileList)
        {
            // Each fileList entry must be a plain integer, or int.Parse throws and the album stops
            // half built.
            int index = int.Parse(file);
            AlbumItem item = Instantiate(albumItemPrefab, itemRoot).GetComponent<AlbumItem>();
            item.name = "AlbumItem_" + index;
            item.init(Resources.Load<Sprite>(path + index + ".png"), index == data.coverIndex, index, monsterId);
            item.setSelect(false);
            _items.Add(item);
        }
        setGeneralButtons(false);
        OpenUI();
    }

    /// <summary>
    /// Clears the cover flag on every other item, so only item keeps it; null entries left by
    /// destroyed objects are skipped.
    /// </summary>
    public void resetCurrentCover(AlbumItem item)
    {
        foreach (AlbumItem other in _items)
        {
            if (other != null && other != item)
                other.setAsCover(false);
        }
    }

    /// <summary>
    /// item must not be null; the previous selection is turned off first so only one item shows as
    /// selected.
    /// </summary>
    public void setCurrentSelect(AlbumItem item)
    {
        if (_currentSelect != null)
            _currentSelect.setSelect(false);
        _currentSelect = item;
        item.setSelect(true);
    }

    public void setFunctionButton(bool isCover)
    {
        setCoverButton.SetActive(!isCover);
    }

    public void setGeneralButtons(bool enable)
    {
        generalButtons.SetActive(enable);
    }

    public void setCallback(Action setCoverAction, Action deleteAction, Action function2Action, Action function3Action, Action function4Action)
    {
        // Replaces the whole array, so callbacks from an earlier selection cannot linger in a slot
        // passed as null.
        _callbacks = new Action[] { setCoverAction, deleteAction, function2Action, function3Action, function4Action };
    }

    /// <summary>
    /// A function button: 0 sets the selected photo as cover, 1 deletes it.
    /// </summary>
    public void onClickFunction(int index)
    {
        if (_callbacks[index] != null)
            _callbacks[index]();
        // Checked after the callback runs, so it sees any selection change that callback made.
        if (_currentSelect == null)
            setGeneralButtons(false);
        else if (index == 0)
            setFunctionButton(true);
    }
}
