/*
 * Runs the in-game shop screen, which has a diamond page of real-money store products and a
 * product page of items paid for from the player's GameCoin balance. Awake creates the payment
 * manager. Each time the screen is enabled, OnEnable fills every cell's labels from the
 * localization table and prices from GlobalDefine. Update then keeps the energy and coin counters
 * current and retries writing store prices until the payment manager reports it is initialized.
 * The buy handlers check Player balances or inventory, change player data, log analytics, and then
 * either show a TextPopUp or close the shop and hand control to a map mode through an OnConfirm
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cells are found as Animator components under each page view, and their Text children are used by
/// position, so every cell needs at least four Text children in a fixed order.
/// </summary>
public class UIStore : BasicUIController
{
    public UIPageView Diamondpageview;
    public UIPageView productPageview;
    public Image DiamondButonSprite;
	public Image ProductButtonSprite;

    public Sprite SelectPageImage;
    public Sprite UnselectPageImage;
    public Text TitleText;
    public Button DiamondButton;
    public Button ProductButton;
    public Text EnergyText;
    public Text CoinText;

    /// <summary>
    /// Seconds spent on the current page, summed in Update from Time.deltaTime. Only SetPage resets
    /// it; OnEnable does not, so reopening without a SetPage call carries the old total over.
    /// </summary>
    private float _StayTimer = 0.0f;

    public Image WindmillIcon;
    public Text WindmillText;
    public Text WindmillContentText;
    public Text MeteorText;
    public Text CleanerText;
    public Text DNAStoreText;
    public Text PosionText;

    public Text HotelContractPriceText;
    public GameObject HotelContractPriceItemObject;
    public Text ReserveContractPriceText;
    public GameObject ReserveContractPriceItemObject;

    public Text WarnText;


    /// <summary>
    /// False until updateIAPStore has written store prices into the diamond cells. OnEnable sets it
    /// back to false, so each opening rewrites the prices once.
    /// </summary>
    private bool IAPInit = false;

    /// <summary>
    /// Replaced in Awake by a new instance, so any value assigned before Awake is discarded.
    /// </summary>
    public PaymentManager paymentManager;

	// Use this for initialization
    void Awake()
    {
        

        Diamondpageview.SetMaxPage(2);
        productPageview.SetMaxPage(3);

        // Initialization can finish after Awake returns, which is why updateIAPStore and
        // onClickBuyDiamond check IsInitialized and Update keeps retrying.
        paymentManager = new PaymentManager();
        paymentManager.InitializePurchasing();
    }

        
    /// <summary>
    /// Runs on every enable. It sets the static labels first, then the cells of both page views,
    /// then the items that depend on inventory and tiles. It clears IAPInit last so that Update
    /// writes the diamond prices afterwards.
    /// </summary>
    private void OnEnable()
    {
	    TableManager TM = Singleton<TableManager>.Instance;

		TitleText.text = TM._LocalizationTextTable [2004].textDic [Singleton<Player>.Instance._CurrentLanguage];
		DiamondButton.GetComponentInChildren<Text> ().text = TM._LocalizationTextTable [2009].textDic [Singleton<Player>.Instance._CurrentLanguage];
		ProductButton.GetComponentInChildren<Text> ().text = TM._LocalizationTextTable [2010].textDic [Singleton<Player>.Instance._CurrentLanguage];

		// Index selects both the price in the switch and the localization keys 4100+Index and
		// 4100+Index+1. It steps by 2 per cell, except after the windmill cell at 7, where it
		// jumps by 5. The resulting sequence is 1, 3, 5, 7, 12, 14, 16, 18, 20, 22, 24.
		int Index = 1;
		// Cells come back in hierarchy order, so the switch assumes the cells sit in the same
		// order as the Index sequence.
		Animator[] animatorCells = productPageview.GetComponentsInChildren<Animator> ();
		foreach (Animator cell in animatorCells)
		{
			Text[] textRes = cell.GetComponentsInChildren<Text> ();

			switch (Index)
			{
			case 1:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfSmallEnergy;
				break;
			case 3:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfMediumEnergy;
				break;
			case 5:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfLargeEnergy;
				break;
			case 7:
				// Reads the next-level price at WindmillLevel-1, so WindmillLevel must be at least
				// 1 here.
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfWindmillLevel[Singleton<Player>.Instance._playerData.WindmillLevel-1];
					break;
			case 12:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfMeteor;
				break;
			case 14:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfCleaner;
				break;
			case 16:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfStoreDNA;
				break;
			case 18:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfRecover;
				break;
			case 20:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfPoison;
				break;
			case 22:
				// Both land contract cells show the per-tile price. The totals are shown
				// separately by updateContractItem.
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfLandContract;
				break;
			case 24:
				textRes [0].text = "X " + Singleton<GlobalDefine>.Instance.DiamondOfLandContract;
				break;
			// An Index with no case, such as any value past 24 if more cells exist, leaves that
			// cell's first text unchanged.
			default:
				break;
			}



			// textRes[1] gets key 2011 in every cell. Entries 2 and 3 take the key pair starting
			// at 4100+Index; for example, Index 12 reads 4112 and 4113.
			textRes [1].text = TM._LocalizationTextTable [2011].textDic [Singleton<Player>.Instance._CurrentLanguage];
			textRes [2].text = TM._LocalizationTextTable [4100 + Index].textDic [Singleton<Player>.Instance._CurrentLanguage];
			textRes [3].text = TM._LocalizationTextTable [4100 + Index + 1].textDic [Singleton<Player>.Instance._CurrentLanguage];

			// The jump from 7 to 12 means product cells never read keys 4109 to 4111.
			// updateWindmillItem reads 4110 and 4111 itself.
			if (Index == 7)
			{
				Index += 5;
				continue;
			}

			Index += 2;
		}



		// Diamond cells step Index by 3, so each uses three consecutive keys: cell 0 reads 4001,
		// 4002 and 4003, and cell 1 reads 4004, 4005 and 4006.
		Index = 1;
		animatorCells = Diamondpageview.GetComponentsInChildren<Animator> ();
		foreach (Animator cell in animatorCells)
		{
			Text[] textRes = cell.GetComponentsInChildren<Text> ();

			// updateIAPStore later overwrites this first line with the store's localized price,
			// but only for cells whose product is non-null.
			textRes [0].text = TM._LocalizationTextTable [2023].textDic [Singleton<Player>.Instance._CurrentLanguage] + " " + TM._LocalizationTextTable [4000+Index+2].textDic [Singleton<Player>.Instance._CurrentLanguage];
			textRes [1].text = TM._LocalizationTextTable [2011].textDic [Singleton<Player>.Instance._CurrentLanguage];
			textRes [2].text = TM._LocalizationTextTable [4000 + Index].textDic [Singleton<Player>.Instance._CurrentLanguage];
			textRes [3].text = TM._LocalizationTextTable [4000 + Index + 1].textDic [Singleton<Player>.Instance._CurrentLanguage];

			Index += 3;
		}

	    WarnText.text = TM._LocalizationTextTable[2087].textDic[Singleton<Player>.Instance._CurrentLanguage];

        updateWindmillItem();

        updateMeteorItem();
        updateDNAItem();

        updateCleanerItem();
        updateContractItem();

        // Cleared here so the next Update call, not OnEnable, writes store prices over the labels
        // set above.
        IAPInit = false;
    }


	// Update is called once per frame
	void Update () {
        // Accumulates every frame while the shop is enabled; onClickClose reads it.
        _StayTimer += Time.deltaTime;
        // Refreshed every frame, so balance changes from the buy handlers appear without extra
        // calls.
        EnergyText.text = Singleton<Player>.Instance._playerData.Energy.ToString();
        CoinText.text = Singleton<Player>.Instance._playerData.GameCoin.ToString();

        // Polls until the payment manager is ready. Once updateIAPStore succeeds it sets IAPInit,
        // and polling stops until the next OnEnable.
        if (!IAPInit)
        {
            updateIAPStore();
        }
	}

    /// <summary>
    /// Logs EnterShop before delegating to the base controller, and returns true whatever the base
    /// call does.
    /// </summary>
    public override bool OpenUI()
    {
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "EnterShop", string.Empty, 0L);
        
        base.OpenUI(); 

        return true;
    }

    /// <summary>
    /// Requires WindmillLevel between 1 and 10, because both branches index arrays at level-1.
    /// Below 10 it shows the next level's icon and the gain differences. For example, at level 3
    /// the icon is Icon_windmill_04, diff_step is EnergyGainPerTick[3] minus EnergyGainPerTick[2]
    /// and is shown times 40, and diff_click is the matching click difference.
    /// </summary>
    void updateWindmillItem()
    {
        TableManager TM = Singleton<TableManager>.Instance;
        if (Singleton<Player>.Instance._playerData.WindmillLevel <= 9)
        {
            // {0:00} pads to two digits, so level 9 loads Icon_windmill_10, the same icon the
            // maximum-level branch uses.
            WindmillIcon.sprite=Resources.Load<Sprite>(string.Format("StoreIcon/Icon_windmill_{0:00}", Singleton<Player>.Instance._playerData.WindmillLevel+1));
            int diff_step = (Singleton<GlobalDefine>.Instance.EnergyGainPerTick[Singleton<Player>.Instance._playerData.WindmillLevel] - Singleton<GlobalDefine>.Instance.EnergyGainPerTick[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
            int diff_click = (Singleton<GlobalDefine>.Instance.EnergyGainPerClickWindmill[Singleton<Player>.Instance._playerData.WindmillLevel] - Singleton<GlobalDefine>.Instance.EnergyGainPerClickWindmill[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
            WindmillContentText.text = TM._LocalizationTextTable[4108].textDic[Singleton<Player>.Instance._CurrentLanguage] + "\n" + string.Format(TM._LocalizationTextTable[4110].textDic[Singleton<Player>.Instance._CurrentLanguage], diff_step * 40) + "\n" + string.Format(TM._LocalizationTextTable[4111].textDic[Singleton<Player>.Instance._CurrentLanguage], diff_click);
            WindmillText.text = TM._LocalizationTextTable[2011].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
        else
        {
            // At level 10 or above, key 4109 formats the current level's totals rather than
            // differences, and the button text switches to key 2034.
            WindmillIcon.sprite = Resources.Load<Sprite>("StoreIcon/Icon_windmill_10");
            WindmillContentText.text = string.Format(TM._LocalizationTextTable[4109].textDic[Singleton<Player>.Instance._CurrentLanguage], Singleton<GlobalDefine>.Instance.EnergyGainPerTick[Singleton<Player>.Instance._playerData.WindmillLevel - 1] * 40, Singleton<GlobalDefine>.Instance.EnergyGainPerClickWindmill[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
            WindmillText.text = TM._LocalizationTextTable[2034].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
    }

    /// <summary>
    /// Writes product i's localized price into diamond cell i, in hierarchy order, so cell order
    /// must match the payment manager's product order. IAPInit is set even when some products were
    /// null, so those cells are not retried until the next OnEnable.
    /// </summary>
    private void updateIAPStore()
    {
        if (!paymentManager.IsInitialized()) return;

        TableManager TM = Singleton<TableManager>.Instance;

        int index = 0;
        Animator[] animatorCells = Diamondpageview.GetComponentsInChildren<Animator> ();

        foreach (Animator cell in animatorCells)
        {
            Text[] textRes = cell.GetComponentsInChildren<Text> ();
            
            UnityEngine.Purchasing.Product product = paymentManager.GetProductWithIndex(index);
            if (product != null)
                textRes[0].text = product.metadata.localizedPriceString;

            index++;
        }

        IAPInit = true;
    }

    /// <summary>
    /// Key 2012 when the player already owns a cleaner, 2011 otherwise; BuyCleaner branches on the
    /// same count.
    /// </summary>
    private void updateCleanerItem()
    {
        TableManager TM = Singleton<TableManager>.Instance;

        if (Singleton<Player>.Instance._playerData.CleanerInvetory > 0)
        {
            CleanerText.text = TM._LocalizationTextTable[2012].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
        else
        {
            CleanerText.text = TM._LocalizationTextTable[2011].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
    }

    /// <summary>
    /// Each price getter runs twice here, and each run scans all tiles. A price of 0, which means
    /// no tile carries the effect, hides that item's object, although its text is still set.
    /// </summary>
    private void updateContractItem()
    {
        HotelContractPriceText.text = "X " + GetHotelLandContractPrice().ToString();
        HotelContractPriceItemObject.SetActive(GetHotelLandContractPrice() > 0);

        ReserveContractPriceText.text = "X " + GetReserveLandContractPrice().ToString();
        ReserveContractPriceItemObject.SetActive(GetReserveLandContractPrice() > 0);      

    }

    /// <summary>
    /// Same rule as the cleaner item, using MeteorInvetory.
    /// </summary>
    private void updateMeteorItem()
    {
        TableManager TM = Singleton<TableManager>.Instance;

        if (Singleton<Player>.Instance._playerData.MeteorInvetory > 0)
        {
            MeteorText.text = TM._LocalizationTextTable[2012].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
        else
        {
            MeteorText.text = TM._LocalizationTextTable[2011].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
    }

    /// <summary>
    /// Applies the owned or not-owned label rule to two items, DNA store and poison, each by its
    /// own inventory count.
    /// </summary>
    private void updateDNAItem()
    {
        TableManager TM = Singleton<TableManager>.Instance;

        if (Singleton<Player>.Instance._playerData.DNAStoreInvetory > 0)
        {
            DNAStoreText.text = TM._LocalizationTextTable[2012].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
        else
        {
            DNAStoreText.text = TM._LocalizationTextTable[2011].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }

        if (Singleton<Player>.Instance._playerData.PoisonInvetory > 0)
        {
            PosionText.text = TM._LocalizationTextTable[2012].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
        else
        {
            PosionText.text = TM._LocalizationTextTable[2011].textDic[Singleton<Player>.Instance._CurrentLanguage];
        }
    }

    /// <summary>
    /// _StayTimer is cast to long, which truncates to whole seconds, so 12.9 becomes 12. The label
    /// follows whichever page view is active, which SetPage decides.
    /// </summary>
    public void onClickClose()
    {
        Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "LeaveShop", string.Empty, 0L);


        if (Diamondpageview.gameObject.activeSelf) 
        {
            Singleton<AnalyticsManager>.Instance.LogTimingEvent( AnalyticsEventCategory.Shop.ToString() , (long)_StayTimer , "InShop" , "Gem");
        }
        else
        {
            Singleton<AnalyticsManager>.Instance.LogTimingEvent( AnalyticsEventCategory.Shop.ToString() , (long)_StayTimer , "InShop" , "Item");
        }

        CloseUI();
    }

    /// <summary>
    /// Calls made before initialization are dropped with no message. index must follow the same
    /// order updateIAPStore uses, so that each button buys the product whose price it displays.
    /// </summary>
    public void onClickBuyDiamond(int index)
    {
        if (paymentManager.IsInitialized())
            paymentManager.BuyProductByIndex(index);
    }

    /// <summary>
    /// Compares and deducts DiamondOfSmallEnergy, the value OnEnable shows on cell 1, and grants a
    /// fixed 50000 energy. The analytics value is the balance before deduction. The medium and
    /// large variants differ only in price field, energy amount and effect count.
    /// </summary>
    public void BuySmallEnergy()
    {
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfSmallEnergy)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyEnergy1", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfSmallEnergy);
            Singleton<Player>.Instance.gainEnergy(50000);
            // The effect starts at a random integer x from 100 to 999, since the int overload of
            // Random.Range excludes its upper bound, and at y -100.
            Singleton<UIManager>.Instance.PlayEnergyEffect(new Vector3(UnityEngine.Random.Range(100, 1000), -100f, 0), 5);
			
            Singleton<AudioManager>.Instance.PlayPurchaseSoundEffect();
        }
        else
        {
            // Opens the popup before calling show, passing key 2029 and no callbacks. Most failure
            // paths in this class use this same call.
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }
    /// <summary>
    /// Medium tier: price DiamondOfMediumEnergy, 320000 energy, effect count 10.
    /// </summary>
    public void BuyMediumEnergy()
    {
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfMediumEnergy)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyEnergy2", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);
			
            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfMediumEnergy);
            Singleton<Player>.Instance.gainEnergy(320000);
            Singleton<UIManager>.Instance.PlayEnergyEffect(new Vector3(UnityEngine.Random.Range(100, 1000), -100f, 0), 10);
			
            Singleton<AudioManager>.Instance.PlayPurchaseSoundEffect();
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Large tier: price DiamondOfLargeEnergy, 500000 energy, effect count 20.
    /// </summary>
    public void BuyLargeEnergy()
    {
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfLargeEnergy)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyEnergy3", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfLargeEnergy);
            Singleton<Player>.Instance.gainEnergy(500000);
            Singleton<UIManager>.Instance.PlayEnergyEffect(new Vector3(UnityEngine.Random.Range(100, 1000), -100f, 0), 20);
            Singleton<AudioManager>.Instance.PlayPurchaseSoundEffect();
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    public void BuyWindmillLevel()
    {

        // The price lookup at WindmillLevel-1 is evaluated before the level<10 test, so
        // DiamondOfWindmillLevel needs an entry at level-1 even for a player at level 10.
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfWindmillLevel[Singleton<Player>.Instance._playerData.WindmillLevel-1] && Singleton<Player>.Instance._playerData.WindmillLevel<10)
        {
            Singleton<CloudManager>.Instance.MoveTo(new Vector3(6.75f,3.5f,-10), 1.5f,true);
            Camera.main.GetComponent<MoveCamera>().CameraFocus(Singleton<CloudManager>.Instance.CloudObject.gameObject, 3.4f, 1.5f);
            Singleton<CloudManager>.Instance.SetEmotion(CloudEmotion.YeahPose);
            Singleton<CloudManager>.Instance.playSmokeEffect();
            Singleton<AudioManager>.Instance.PlayWindmillLevelUpSoundEffect();

            // Logged before payment, so the value is the balance before the upgrade.
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyWindmill", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            // The deduction must come before the increment, because the price index is taken from
            // the level being upgraded from.
            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfWindmillLevel[Singleton<Player>.Instance._playerData.WindmillLevel-1]);
            Singleton<Player>.Instance._playerData.WindmillLevel=Singleton<Player>.Instance._playerData.WindmillLevel+1;

            // Logged after the increment, so an upgrade from 3 records 4.
            Singleton<AnalyticsManager>.Instance.LogEvent( AnalyticsEventCategory.Shop , "AfterWindmill" , string.Empty , Singleton<Player>.Instance._playerData.WindmillLevel );
            
           
            // Rebuilds the windmill cell for the new level before the shop closes.
            updateWindmillItem();
            
		    CloseUI();
        }
        else if(Singleton<Player>.Instance._playerData.WindmillLevel>=10)
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2033].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);

        }else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }

    }

    /// <summary>
    /// An owned meteor is offered first. If MeteorInvetory is above 0, no coins are spent and the
    /// shop goes straight to the confirm popup. Otherwise a purchase adds one to the inventory and
    /// shows the same popup. Inventory is not reduced here. CloseUI runs before the popup opens on
    /// both paths.
    /// </summary>
    public void BuyMeteor()
    {

        if (Singleton<Player>.Instance._playerData.MeteorInvetory>0)
        {
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2032].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmMeteor, null, true, false, true);
        }
        else if (Singleton<Player>.Instance._playerData.GameCoin>=Singleton<GlobalDefine>.Instance.DiamondOfMeteor)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyMeteorite", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfMeteor);
            Singleton<Player>.Instance._playerData.MeteorInvetory++;
            
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2032].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmMeteor, null, true, false, true);
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Switches to meteor control, disables monster touch colliders, shows the grid around the
    /// camera with flag true, and hides the home screen. The grid indices are the camera position
    /// divided by 1.49 and 1.71, truncated toward zero, so a camera at (7.5, 5.2) gives grid (5,
    /// 3).
    /// </summary>
    public void OnConfirmMeteor()
    {
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_ControlMeteor;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(false);

        
        int focus_Grid_x = (int)(Camera.main.transform.position.x / 1.49f);
        int focus_Grid_y = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(focus_Grid_x, focus_Grid_y,true);

        Singleton<UIManager>.Instance.HideHomeScreen(true);
    }

    public void BuyMonsterClock()
    {

    }

    /// <summary>
    /// Counts the tiles carrying the Hotel effect and multiplies by DiamondOfLandContract, so 3
    /// such tiles at 20 each cost 60. With none it returns 0, which callers treat as nothing to
    /// buy.
    /// </summary>
    public int GetHotelLandContractPrice()
    {
        var tiles = Singleton<Player>.Instance.GetAllTileGround();
        int hotelTileCount = 0;
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].HasEffect(TileGroundEffectType.Hotel))
            {
                hotelTileCount++;
            }
        }
        if (hotelTileCount > 0)
            return hotelTileCount * Singleton<GlobalDefine>.Instance.DiamondOfLandContract;
        else
            return 0;
    }

    /// <summary>
    /// Same calculation for tiles with the Reserve effect.
    /// </summary>
    public int GetReserveLandContractPrice()
    {
        var tiles = Singleton<Player>.Instance.GetAllTileGround();
        int reserveTileCount = 0;
        for (int i = 0; i < tiles.Count; i++)
        {
            if (tiles[i].HasEffect(TileGroundEffectType.Reserve))
            {
                reserveTileCount++;
            }
        }
        if (reserveTileCount > 0)
            return reserveTileCount * Singleton<GlobalDefine>.Instance.DiamondOfLandContract;
        else
            return 0;
    }

    /// <summary>
    /// A price of 0 or less shows the 2029 popup and leaves coins untouched. On success the steps
    /// run in this order: coins are taken, the Hotel effect is removed from every tile, the Hotel
    /// event is marked expired, the camera moves to the event's tile if found, and the event view
    /// is flagged dirty.
    /// </summary>
    public void BuyHotelLandContract()
    {

        // Recomputed from the tiles at click time, so it matches the current tiles even if they
        // changed after OnEnable showed a total.
        int coinPrice = GetHotelLandContractPrice();
        if (coinPrice <= 0)
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
        else
        {
            if (Singleton<Player>.Instance._playerData.GameCoin >= coinPrice)
            {
                Singleton<Player>.Instance.gainGameCoin(-coinPrice);
                Singleton<AudioManager>.Instance.PlayPurchaseSoundEffect();

                var tiles = Singleton<Player>.Instance.GetAllTileGround();
                for (int i = 0; i < tiles.Count; i++)
                {
                    if (tiles[i].HasEffect(TileGroundEffectType.Hotel))
                    {
                        tiles[i].RemoveEffect(TileGroundEffectType.Hotel);
                    }
                }
                // GetEventData can return null, and then only the tile effects are cleared.
                EventData Data = Singleton<Player>.Instance._EventManager.GetEventData(IslandEventType.Hotel);
                if (Data != null)
                {
                    Data._Expired = true;
                    TileGround tileGround = Singleton<Player>.Instance.GetTileByCoordinate(Data.Coordinate_x, Data.Coordinate_y);
                    if (tileGround != null)
                    {
                        Camera.main.GetComponent<MoveCamera>().CameraFocus(tileGround.gameObject, 3.4f, 1.5f);
                    }
                }

                Singleton<EventViewManager>.Instance.isEventViewDirty = true;
                CloseUI();
                TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                textrollUI.OpenUI();
                textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2097].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
            }
            else
            {
                TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                textrollUI.OpenUI();
                textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
            }
        }
    }

    /// <summary>
    /// Same flow as BuyHotelLandContract, using the Reserve effect and the NatureReserve event.
    /// </summary>
    public void BuyReserveLandContract()
    {

        int coinPrice = GetReserveLandContractPrice();
        if (coinPrice <= 0)
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
        else
        {
            if (Singleton<Player>.Instance._playerData.GameCoin >= coinPrice)
            {
                Singleton<Player>.Instance.gainGameCoin( -coinPrice);
                Singleton<AudioManager>.Instance.PlayPurchaseSoundEffect();

                var tiles = Singleton<Player>.Instance.GetAllTileGround();
                for (int i = 0; i < tiles.Count; i++)
                {
                    if (tiles[i].HasEffect(TileGroundEffectType.Reserve))
                    {
                        tiles[i].RemoveEffect(TileGroundEffectType.Reserve);
                    }
                }

                EventData Data = Singleton<Player>.Instance._EventManager.GetEventData(IslandEventType.NatureReserve);
                if (Data != null)
                {
                    Data._Expired = true;
                    TileGround tileGround = Singleton<Player>.Instance.GetTileByCoordinate(Data.Coordinate_x, Data.Coordinate_y);
                    if (tileGround != null)
                    {
                        Camera.main.GetComponent<MoveCamera>().CameraFocus(tileGround.gameObject, 3.4f, 1.5f);
                    }
                }

                Singleton<EventViewManager>.Instance.isEventViewDirty = true;
                CloseUI();
                TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                textrollUI.OpenUI();
                textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2097].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
            }
            else
            {
                TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);
                textrollUI.OpenUI();
                textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
            }
        }
    }

    /// <summary>
    /// Page 0 shows the diamond view, and any other value shows the product view. Each call
    /// restarts the stay timer and moves the shown view to its first page. The button of the page
    /// being shown gets UnselectPageImage, and the other button gets SelectPageImage.
    /// </summary>
    public void SetPage(int page)
    {
        _StayTimer = 0.0f;
        
        if (page == 0)
        {
	        // Records the screen name through gaV4, separately from the Shop category events.
	        Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("ShopGem");
	        Diamondpageview.gameObject.SetActive(true);
            productPageview.gameObject.SetActive(false);
            Diamondpageview.MoveToPage(0);
	        
			DiamondButonSprite.sprite = UnselectPageImage;
			ProductButtonSprite.sprite = SelectPageImage;
        }
        else
        {
	        Singleton<AnalyticsManager>.Instance.gaV4.LogScreen("ShopItem");
			Diamondpageview.gameObject.SetActive(false);
            productPageview.gameObject.SetActive(true);
            productPageview.MoveToPage(0);
	        
			DiamondButonSprite.sprite = SelectPageImage;
			ProductButtonSprite.sprite = UnselectPageImage;
        }
		
    }

    /// <summary>
    /// Same flow as BuyMeteor, with CleanerInvetory, key 2068 and OnConfirmCleaner, except that the
    /// purchase path logs no analytics event.
    /// </summary>
    public void BuyCleaner()
    {
        if (Singleton<Player>.Instance._playerData.CleanerInvetory > 0)
        {
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2068].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmCleaner, null, true, false, true);
            
        }else
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfCleaner)
        {
            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfCleaner);
            Singleton<Player>.Instance._playerData.CleanerInvetory++;
           
            CloseUI();
            
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2068].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmCleaner, null, true, false, true);
            
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Like OnConfirmMeteor but sets the cleaner control state, with colliders off and the grid
    /// flag true.
    /// </summary>
    public void OnConfirmCleaner()
    {
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_ControlCleaner;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(false);

        int focus_Grid_x = (int)(Camera.main.transform.position.x / 1.49f);
        int focus_Grid_y = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(focus_Grid_x, focus_Grid_y,true);

        Singleton<UIManager>.Instance.HideHomeScreen(true);

    }

    /// <summary>
    /// Only checks the balance against DiamondOfRecover and takes no coins here. With enough coins,
    /// the shop closes and the Recovery controller opens.
    /// </summary>
    public void OnClickBuyRecover()
    {
        if (Singleton<Player>.Instance._playerData.GameCoin>=Singleton<GlobalDefine>.Instance.DiamondOfRecover)
        {
            CloseUI();

            UIRecoverSelect RecoverSelectUI = Singleton<UIManager>.Instance.GetUIController<UIRecoverSelect>(UITAG.Recovery);

            RecoverSelectUI.OpenUI();
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Same flow as BuyMeteor, using DNAStoreInvetory, key 2100 and OnConfirmDNAStore.
    /// </summary>
    public void OnClickBuyStoreDNA()
    {
        if (Singleton<Player>.Instance._playerData.DNAStoreInvetory > 0)
        {
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2100].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmDNAStore, null, true, false, true);

        }else
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfStoreDNA)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyDNAStore", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfStoreDNA);
            Singleton<Player>.Instance._playerData.DNAStoreInvetory++;
            
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2100].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmDNAStore, null, true, false, true);
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Unlike the meteor and cleaner modes, this turns monster touch colliders on and passes false
    /// to DisplayVisibleGrid. Grid indices use the same camera division as OnConfirmMeteor.
    /// </summary>
    public void OnConfirmDNAStore()
    {
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_ControlStoreDNA;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);

        int focus_Grid_x = (int)(Camera.main.transform.position.x / 1.49f);
        int focus_Grid_y = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(focus_Grid_x, focus_Grid_y,false);

        Singleton<UIManager>.Instance.HideHomeScreen(true);

    }

    /// <summary>
    /// Same flow as BuyMeteor, using PoisonInvetory, key 2101 and OnConfirmPoison.
    /// </summary>
    public void OnClickBuyPoison()
    {
        if (Singleton<Player>.Instance._playerData.PoisonInvetory > 0)
        {
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2101].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmPoison, null, true, false, true);

        }else
        if (Singleton<Player>.Instance._playerData.GameCoin >= Singleton<GlobalDefine>.Instance.DiamondOfPoison)
        {
            Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "BuyPoison", string.Empty, Singleton<Player>.Instance._playerData.GameCoin);

            Singleton<Player>.Instance.gainGameCoin(-Singleton<GlobalDefine>.Instance.DiamondOfPoison);
            Singleton<Player>.Instance._playerData.PoisonInvetory++;
            
            CloseUI();
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2101].textDic[Singleton<Player>.Instance._CurrentLanguage], OnConfirmPoison, null, true, false, true);
        }
        else
        {
            TextPopUp textrollUI = Singleton<UIManager>.Instance.GetUIController<TextPopUp>(UITAG.TextPopUp);

            textrollUI.OpenUI();
            textrollUI.show(Singleton<TableManager>.Instance._LocalizationTextTable[2029].textDic[Singleton<Player>.Instance._CurrentLanguage], null, null, true, true, true);
        }
    }

    /// <summary>
    /// Sets the poison control state with the same collider and grid settings as OnConfirmDNAStore.
    /// </summary>
    public void OnConfirmPoison()
    {
        Singleton<GameController>.Instance.CurrentControlState = ControlState.ECS_Poison;
        Singleton<MonsterViewManager>.Instance.SetMonsterTouchColliderEnable(true);

        int focus_Grid_x = (int)(Camera.main.transform.position.x / 1.49f);
        int focus_Grid_y = (int)(Camera.main.transform.position.y / 1.71f);
        Singleton<UIManager>.Instance.worldMapGrid.DisplayVisibleGrid(focus_Grid_x, focus_Grid_y,false);

        Singleton<UIManager>.Instance.HideHomeScreen(true);

    }
}
