/*
 * Gates the holiday panel on a yearly date window and turns its buttons into bag changes or map
 * modes. Opening a gift takes one Gift from the event bag and draws a prize by weight. Diamond and
 * Energy prizes go to the player's coins and energy, everything else into the bag. Building and
 * reviving hand control to map taps. EnterMapMode closes the panel, sets the control state,
 * disables creature touch colliders and hides the home screen; OnClickSnowman ends revive mode by
 * undoing these steps. Messages and the bag listing share one text, rebuilt by Refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The holiday event panel: the event's date window, the gift effect, and the buttons that open a
/// gift, build or revive a snowman and place a tree or flower. The map taps that finish building
/// and placing are handled by WorldMapClickReceiver and XmasEventManager.
/// </summary>
public class UIXmasMission : BasicUIController
{
    // Yearly window "MM-dd", both days included; a start after the end wraps over the new year.
    public string StartDate = "12-01";
    public string EndDate = "01-10";

    // What a gift can hold: picked by dropWeight, quantity is the amount given.
    public List<GiftItem> GiftTable = new List<GiftItem>
    {
        new GiftItem((int)Item.Hat, 2123, 1, 20, 1),
        new GiftItem((int)Item.Scarf, 2124, 1, 20, 1),
        new GiftItem((int)Item.Stick, 2125, 1, 20, 1),
        new GiftItem((int)Item.Carrot, 2127, 1, 20, 1),
        new GiftItem((int)Item.Buttons, 2126, 1, 20, 1),
        new GiftItem((int)Item.XmasFlower, 2129, 1, 10, 1),
        new GiftItem((int)Item.RainForestXmasTree, 2130, 1, 5, 1),
        new GiftItem((int)Item.ForestXmasTree, 2131, 1, 5, 1),
        new GiftItem((int)Item.Diamond, 2132, 1, 5, 5),
        new GiftItem((int)Item.Energy, 2134, 1, 15, 200),
    };

    public Text BagText;
    public GameObject GiftEffectPrefab;
    public GameObject GiftLocation;

    private string message = string.Empty;
    private HashSet<GameObject> hookedSnowmen = new HashSet<GameObject>();

    public bool IsXmasAvailable()
    {
        // Dates become month*100+day. With the defaults, start 1201 is after end 110, so the
        // window wraps: January 5 (105) passes, February 1 (201) fails.
        int today = DateTime.Now.Month * 100 + DateTime.Now.Day;
        int start = MonthDay(StartDate);
        int end = MonthDay(EndDate);
        return start <= end ? (today >= start && today <= end) : (today >= start || today <= end);
    }

    static int MonthDay(string date)
    {
        string[] parts = date.Split('-');
        // The string must have two numeric parts split by '-', or parsing throws.
        return int.Parse(parts[0]) * 100 + int.Parse(parts[1]);
    }

    // Outside the date window the panel stays shut, so none of its buttons can be reached.
    public override bool OpenUI()
    {
        // Returns false without opening when today is outside the window.
        if (!IsXmasAvailable())
            return false;
        base.OpenUI();
        // Drops the previous message so an opened panel shows only the bag.
        message = string.Empty;
        Refresh();
        return true;
    }

    /// <summary>
    /// Icons fly from screenPos to GiftLocation; the prefab carries a GainEffectIcon.
    /// </summary>
    public void PlayGainGiftEffect(Vector3 screenPos, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject icon = Instantiate(GiftEffectPrefab, Singleton<UIManager>.Instance.transform);
            icon.GetComponent<GainEffectIcon>().PlayEffect(screenPos, GiftLocation.transform.position, UnityEngine.Random.Range(1.5f, 2.5f));
        }
        // The bag text is only redrawn while the panel is open.
        if (isOpened())
            Refresh();
    }

    public void OnClickOpenGift()
    {
        XmasMissionData data = Singleton<XmasMissionData>.Instance;
        if (data.GetQuantity(Item.Gift) <= 0)
        {
            Say(2138);
            return;
        }
        // A quantity of -1 takes one Gift from the bag.
        data.UpdateBag(new GiftItem((int)Item.Gift, 2122, 0, 0, -1));

        // The default weights sum to 140. The roll is walked through the table by subtracting each
        // weight until it falls below one. For roll 105, the five parts take it to 5, which is
        // under the flower's 10, so the flower is given.
        int total = 0;
        foreach (GiftItem item in GiftTable)
            total += item.dropWeight;
        int roll = UnityEngine.Random.Range(0, total);
        // The fallback is kept only if no entry is picked; an empty GiftTable throws here.
        GiftItem got = GiftTable[0];
        foreach (GiftItem item in GiftTable)
        {
            if (roll < item.dropWeight)
            {
                got = item;
                break;
            }
            roll -= item.dropWeight;
        }

        if (got.id == (int)Item.Diamond)
            Singleton<Player>.Instance.gainGameCoin(got.quantity);
        else if (got.id == (int)Item.Energy)
            Singleton<Player>.Instance.gainEnergy(got.quantity);
        else
            data.UpdateBag(got);
        // Localized text 2135 takes the prize name as {0} and the quantity as {1}.
        message = string.Format(Loc(2135), Loc(got.nameId), got.quantity);
        Refresh();
    }

    public void OnClickBuildSnowman()
    {
        XmasMissionData data = Singleton<XmasMissionData>.Instance;
        // Every part must reach its require count. Nothing is taken from the bag here.
        if (data.GetQuantity(Item.Hat) < data.hatRequire || data.GetQuantity(Item.Scarf) < data.scarfRequire
            || data.GetQuantity(Item.Stick) < data.stickRequire || data.GetQuantity(Item.Carrot) < data.carrotRequire
            || data.GetQuantity(Item.Buttons) < data.buttonsRequire)
        {
            Say(2136);
            return;
        }
        // Building shows the map grid; reviving (below) passes false and hides it.
        EnterMapMode(ControlState.ECS_Snowman, true);
    }

    public void OnClickRevive()
    {
        XmasMissionData data = Singleton<XmasMissionData>.Instance;
        // Needs enough souls and at least one saved snowman.
        if (data.GetQuantity(Item.Souls) < data.soulRequire || data.Snowmans.Count == 0)
        {
            Say(2137);
            return;
        }
        // A snowman's tap (its ClickEvent) is routed to OnClickSnowman.
        foreach (GameObject snowman in Singleton<XmasEventManager>.Instance.SnowmansObject.Values)
        {
            ClickEvent click = snowman.GetComponentInChildren<ClickEvent>();
            // HashSet.Add returns false for a snowman already hooked, so each one gets a single
            // listener however often revive is pressed.
            if (click != null && hookedSnowmen.Add(snowman))
            {
                // The foreach variable is fresh on each pass, so each listener captures its own
                // snowman.
                click.EndCallBackFunction.AddListener(() => OnClickSnowman(snowman));
            }
        }
        EnterMapMode(ControlState.ECS_Snowman_Revive, false);
    }

    public void OnClickSnowman(GameObject snowman)
    {
        // Taps outside revive mode, or on objects no longer in SnowmansObject, do nothing.
        if (Singleton<GameController>.Instance.CurrentControlState != ControlState.ECS_Snowman_Revive
            || !Singleton<XmasEventManager>.Instance.SnowmansObject.ContainsValue(snowman))
            return;
        Singleton<XmasEventManager>.Instance.ReviveSnowman(snowman);
        // Takes soulRequire souls by adding a negative quantity.
        Singleton<XmasMissionData>.Instance.UpdateBag(new GiftItem((int)Item.Souls, 2128, 0, 0, -Singleton<XmasMissionData>.Instance.soulRequire));
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_None;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);
        Singleton<UIManager>.Instance.HideHomeScreen(false);
    }

    /// <summary>
    /// id is the Item value: 7 flower, 8 rainforest tree, 9 forest tree.
    /// </summary>
    public void OnClickPlaceObject(int id)
    {
        // The Item value is also the bag id checked here.
        if (Singleton<XmasMissionData>.Instance.GetQuantity((Item)id) <= 0)
        {
            Say(2139);
            return;
        }
        Singleton<XmasEventManager>.Instance.OnDrawXmasTree(id);
    }

    void EnterMapMode(ControlState state, bool showGrid)
    {
        CloseUI();
        Singleton<GameController>.Instance.CurrentControlState = state;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(false);
        // The tile under the camera, with the same divisors UIFunctionButton uses. For x = 4.5,
        // 4.5 / 1.49 ≈ 3.02 becomes 3; the cast cuts toward zero.
        int x = (int)(Camera.main.transform.position.x / 1.49f);
        int y = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(x, y, showGrid);
        Singleton<UIManager>.Instance.HideHomeScreen(true);
    }

    void Say(int textId)
    {
        message = Loc(textId);
        Refresh();
    }

    void Refresh()
    {
        string text = message;
        // Only entries with a positive count are listed. Trim drops the leading newline when the
        // message is empty.
        foreach (GiftItem item in Singleton<XmasMissionData>.Instance.Bag)
        {
            if (item.quantity > 0)
                text += "\n" + Loc(item.nameId) + " x" + item.quantity;
        }
        BagText.text = text.Trim();
    }

    static string Loc(int id)
    {
        return Singleton<TableManager>.Instance._LocalizationTextTable[id].textDic[Singleton<Player>.Instance._CurrentLanguage];
    }
}
