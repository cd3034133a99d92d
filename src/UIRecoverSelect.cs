/*
 * Builds a paged picker of monsters that have stored DNA and, when one is chosen, looks for a
 * suitable tile and spends one DNA unit to place a new monster there. OpenUI rebuilds the icons
 * from the player's DNAStorage. Each icon's button calls IconClicked with its monster ID, which
 * searches the tiles and opens a TextPopUp. Confirming that popup calls OnConfirmRecover, which
 * changes the player data and starts FocusNewMonster, and that coroutine closes this UI after
 * focusing the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRecoverSelect : BasicUIController
{
    public UIPageView pageview;
    public GameObject IllustrationIconObject;
    public Text TitleText;

    private bool isInit = false;

    /// <summary>
    /// Number of icons per page; the icon at running index i goes to page i / 18 + 1, so indices 0
    /// to 17 fill page 1 and index 18 starts page 2.
    /// </summary>
    const int IconPerPage = 18;
    /// <summary>
    /// Icons are keyed by their running index among DNA entries with a positive count, not by
    /// monster ID; UpdateIcons destroys them by iterating keys 0 to Count - 1, which depends on the
    /// keys being contiguous from 0.
    /// </summary>
    private Dictionary<int, GameObject> _icons = new Dictionary<int, GameObject>();

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        TableManager tableManager = Singleton<TableManager>.Instance;
        // The title comes from localization entry 2001 in the player's current language and is
        // refreshed every time the object is enabled.
        TitleText.text = tableManager._LocalizationTextTable[2001].textDic[Singleton<Player>.Instance._CurrentLanguage];
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override bool OpenUI()
    {
        Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("Select Monster");

        base.OpenUI();

        // The icons are rebuilt on every open, so the counts reflect DNA spent since the last
        // visit.
        UpdateIcons();

        return true;
    }

    public void UpdateIcons()
    {
        for (int i = 0; i < _icons.Count; i++)
        {
            Destroy(_icons[i]);
        }
        _icons.Clear();

        Dictionary<int, int> data = Singleton<Player>.Instance._playerData.DNAStorage;
        int count = 0;
        foreach (KeyValuePair<int, int> kvp in data)
        {
            if (kvp.Value > 0)
            {
                count++;
            }
        }

        // Page count is a ceiling division: 20 stocked monsters give 20 / 18 = 1, and the
        // remainder of 2 adds a page, making 2 pages; exactly 18 gives 1 page.
        int pageCount = count / IconPerPage;
        // With nothing in stock the old icons have already been destroyed, but SetMaxPage is not
        // called, so the page view keeps its previous page count.
        if(count == 0)
        {
            return;
        }
        if(count % IconPerPage != 0)
        {
            pageCount ++;
        }
        pageview.SetMaxPage(pageCount);

        int index = 0;
        foreach (KeyValuePair<int, int> kvp in data)
        {
            GameObject tempObj = null;
            // Entries with a zero or negative count are skipped without advancing index, so the
            // placement on pages has no gaps.
            if (kvp.Value <= 0)
                continue;
            if (!_icons.ContainsKey(index))
            {
                tempObj = Instantiate(IllustrationIconObject);
                pageview.AddItem(index / IconPerPage + 1, tempObj);
                Button button = tempObj.GetComponent<Button>();
                // The lambda captures this iteration's kvp, so each button reports its own monster
                // ID.
                button.onClick.AddListener(() => IconClicked(kvp.Key));
                // SetMonsterByID has to run before SetMonsterState, because it stores the ID used
                // for the sprite paths; its text is then overwritten by SetCount.
                tempObj.GetComponent<UIRecoverSelectIcon>().SetMonsterByID(kvp.Key);
                tempObj.GetComponent<UIRecoverSelectIcon>().SetCount(kvp.Value);
                _icons.Add(index, tempObj);
            }
            else
            {
                tempObj = _icons[index];
            }

            //update icon state
            if (Singleton<Player>.Instance.monsterIllustration.ContainsKey(kvp.Key))
            {
                tempObj.GetComponent<UIRecoverSelectIcon>().SetMonsterState(Singleton<Player>.Instance.monsterIllustration[kvp.Key].currentState);
            }
            index++;
        }
    }

    public void IconClicked(int monID)
    {
        TileGround targetTile = null;
        bool canPut = false;

        // If the ID has no table row, canPut stays false and the failure popup is shown.
        MonsterTableData monsterData = Singleton<TableManager>.Instance.GetMonsterTableByID(monID);
        if (monsterData != null)
        {
            //高於該環境設定的食物數量，將不考慮住此高度
            foreach (TileGround tile in GlobalDefine.ShuffleList(Singleton<Player>.Instance.GetAllTileGround()))
            {
                // Tiles are tried in shuffled order and the first one that passes is used. A tile
                // qualifies only when its remaining food is strictly greater than the monster's
                // Food value, it has no monster of this ID yet, its height lies within the
                // inclusive bounds, and GroundCondition is true for its ground type.
                int foodNumber;
                foodNumber = tile.GetRestFoodOnGround();

                TableManager tableManager = Singleton<TableManager>.Instance;
                //接下來檢查高度是否適和該monster，ex.monster123在高度的限制只能待在high land
                //最後檢查該monster能否待在此地塊的condition，ex.ape只能待在forest
                if (monsterData.Food < foodNumber && !tile.HasMonster(monID) &&
                    monsterData.HeightLowerBound <= tile._Height && monsterData.HeightUpperBound >= tile._Height &&
                    monsterData.GroundCondition[(int)tile._TileGroundData._CurrentGroundType])
                {
                    canPut = true;
                    targetTile = tile;
                    break;
                }
            }
        }

        if (canPut)
        {
            TextPopUp text = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            text.OpenUI();

            TableManager tableManager = Singleton<TableManager>.Instance;
            // Message 2098 gets the monster name from localization entry 1000 + monID, so monster
            // 5 uses entry 1005; the confirm callback carries the chosen tile and ID into
            // OnConfirmRecover.
            string str = string.Format(tableManager._LocalizationTextTable[2098].textDic[Singleton<Player>.Instance._CurrentLanguage], tableManager._LocalizationTextTable[1000 + monID].textDic[Singleton<Player>.Instance._CurrentLanguage]);
            text.show(
                str,
                () => this.OnConfirmRecover(targetTile, monID),
                null, true, false, true);
        }
        else
        {
            TextPopUp text = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            text.OpenUI();
            TableManager tableManager = Singleton<TableManager>.Instance;
            // Message 2099 uses the same name lookup but has no confirm action.
            string str = string.Format(tableManager._LocalizationTextTable[2099].textDic[Singleton<Player>.Instance._CurrentLanguage], tableManager._LocalizationTextTable[1000 + monID].textDic[Singleton<Player>.Instance._CurrentLanguage]);
            text.show(
                str,
                null, null, true, true, true);
        }
    }

    public void onClickClose()
    {
        CloseUI();
    }

    public void OnConfirmRecover(TileGround targetTile, int targetID)
    {
        // 用保存的monsterDNA復育第monsterId隻編號為monsterId的monster
        if(Singleton<Player>.Instance._playerData.DNAStorage.ContainsKey(targetID) && Singleton<Player>.Instance._playerData.DNAStorage[targetID]>0 )
        {
            // The stock is checked again at confirm time, not only when the icon was listed; each
            // recovery consumes one unit.
            Singleton<Player>.Instance._playerData.DNAStorage[targetID]--;
            // create monsterData and assign data
            MonsterData monData = MonsterData.CreateWithID(targetID, targetTile);
            monData._ViewIndex = targetTile.GetMonsterViewIndex(monData);
            targetTile._TileGroundData._monsters.Add(monData);

            // The analytics event records the coin balance before the DiamondOfRecover cost is
            // deducted on the next line.
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyRecover", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);
            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfRecover);

            Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();

            // Recovering the ape adds the Ape effect to the target tile and to each of its
            // neighbours, and queues an Ape island event at the tile's coordinates.
            if (targetID == EventManager.APE_ID)
            {
                var nearGround = targetTile.GetNearGrounds();
                foreach (var ground in nearGround)
                {
                    ground.AddEffect(TileGroundEffectType.Ape);
                }
                targetTile.AddEffect(TileGroundEffectType.Ape);

                EventData apeEventData = new EventData();
                apeEventData._Type = IslandEventType.Ape;
                apeEventData.Coordinate_x = targetTile._CoorX;
                apeEventData.Coordinate_y = targetTile._CoorY;
                Singleton<Player>.Instance._EventManager._EventDataList.Add(apeEventData);
            }

            // View index 0 never counts; index n checks SkinCondition[n - 1], so index 2 reads
            // entry 1. The Stylist checker runs whether or not the counter went up.
            if (monData._ViewIndex > 0 && monData._MonsterTableData.SkinCondition[monData._ViewIndex - 1] == 1)
            {
                Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Stylist]++;
            }
            Singleton<Player>.Instance.achievementChecker(AchievementCounter.Stylist);

            // The coroutine runs on this component and is what closes the UI after a successful
            // recovery; if the stock check fails, the UI stays open.
            StartCoroutine(FocusNewMonster(monData));
        }
    }

    IEnumerator FocusNewMonster(MonsterData monData)
    {
        // Waits 0.3 seconds before looking up the new monster's view.
        yield return new WaitForSeconds(.3f);

        // focus camera
        MonsterView view = Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(monData);
        AnimalReaction reaction = view.GetComponentInChildren<AnimalReaction>();
        // When the view has no AnimalReaction, no emotion, camera focus or effect is shown, but
        // the UI still closes.
        if (reaction != null)
        {
            reaction.ShowEmotion(EmotionType.Love);
            Camera.main.GetComponent<MoveCamera>().CameraFocus(reaction.EmotionRoot, 3.4f, 1f);
            Singleton<EventViewManager>.Instance.onPerformDNARecoverEffect(reaction.EmotionRoot);
        }

        CloseUI();
    }
}
