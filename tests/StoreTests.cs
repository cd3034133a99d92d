/*
 * Drives the store: energy, windmill levels, diamond packs, meteor, cleaner, DNA store, poison,
 * recovery and land contracts. The tests check the prices shown, the diamonds charged, the
 * refusals and the effects on the island. Open sets the diamonds and reopens the store, and
 * BuyAndConfirm then buys and answers yes to the confirmation. Items that need a target put the
 * game into a control mode, which a tap on a tile or creature uses up. Refused checks the popup
 * that declines a purchase and closes it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static ControlState;

public class StoreTests
{
    static UIStore Store => Scene.Ui<UIStore>(UITAG.Store);
    static TextPopUp PopUp => Scene.Ui<TextPopUp>(UITAG.TextPopUp);
    static UIRecoverSelect Recovery => Scene.Ui<UIRecoverSelect>(UITAG.Recovery);
    static PlayerData Data => Scene.Data;
    static System.Collections.Generic.List<TileGround> Tiles => Scene.Player.GetAllTileGround();
    static ControlState Mode => Scene.Game.CurrentControlState;

    /// <summary>
    /// Includes inactive Text components, so the index counts every text in the cell in hierarchy
    /// order.
    /// </summary>
    static string Cell(string cell, int text) => Program.Find(cell, true).GetComponentsInChildren<Text>(true)[text].text;
    /// <summary>
    /// Only objects active in the hierarchy count, so a hidden effect or view reads as absent.
    /// </summary>
    static bool Exists(string name) => Host.AllObjects.Any(o => o.name == name && o.activeInHierarchy);
    // A store button pressed.
    static void Press(string method) => Scene.Do("call Store UIStore." + method);
    static void Yes() => Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
    static int Toxic(int x, int y) => Scene.Tile(x, y)._TileGroundData._Toxic;

    // The store opened from the home screen with this many diamonds.
    static void Open(int diamonds)
    {
        Data.GameCoin = diamonds;
        // The store is closed first so that every Open starts from a fresh opening that shows the
        // diamonds just set.
        if (Store.isOpened())
            Press("onClickClose");
        Press("OpenUI");
        Scene.Run(0.1f);
    }

    // A store item bought, its confirmation answered yes.
    static void BuyAndConfirm(string method, int diamonds)
    {
        Open(diamonds);
        Press(method);
        // Buying an item closes the store before its confirmation is answered.
        Assert.False(Store.isOpened());
        Yes();
        Scene.Run(0.1f);
    }

    static MonsterView Creature(int id, int x, int y)
    {
        MonsterData data = MonsterData.CreateWithID(id, Scene.Tile(x, y));
        Scene.Tile(x, y)._TileGroundData._monsters.Add(data);
        Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();
        // One frame runs so the view for the new creature exists before it is looked up.
        Scene.Run(0.1f);
        return Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(data);
    }

    // A new game with a creature; an item bought and confirmed; the creature tapped in its mode.
    static MonsterView TapCreatureWith(string method, int diamonds, ControlState mode)
    {
        Scene.Gameplay();
        // Creature 2 at (9, 5) is the target for the items that act on a tapped creature.
        MonsterView creature = Creature(2, 9, 5);
        BuyAndConfirm(method, diamonds);
        Assert.Equal(mode, Mode);
        Scene.Do("tap " + creature.name);
        // Tapping the creature uses the item and leaves its control mode.
        Assert.Equal(ECS_None, Mode);
        return creature;
    }

    // The popup that refuses (too few diamonds unless told otherwise), closed.
    static void Refused(string text = null)
    {
        Assert.True(PopUp.isOpened());
        Assert.Equal(text ?? Scene.Text(2029), PopUp.content.text);
        Yes();
    }

    [Fact]
    public void StoreSellsEnergyAndTheWindmillLevelForDiamonds()
    {
        Scene.Gameplay();
        Open(15);
        Assert.Equal("X 5", Cell("Product1", 0));
        Assert.Equal("+50000 energy", Cell("Product1", 3));
        Assert.Equal("X 10", Cell("Product4", 0));
        Assert.Equal("Next level:\nEnergy per minute +40\nEnergy per tap +1", Cell("Product4", 3));
        Assert.Equal("15", Store.CoinText.text);
        Assert.False(Store.HotelContractPriceItemObject.activeSelf);
        int energy = Data.Energy;

        // Energy costs 5 and the windmill 10, which uses up all 15 diamonds.
        Press("BuySmallEnergy");
        Assert.Equal(energy + 50000, Data.Energy);
        Press("BuyWindmillLevel");
        Assert.Equal(2, Data.WindmillLevel);
        Assert.Equal(0, Data.GameCoin);
        Assert.False(Store.isOpened());
        Scene.Run(0.5f);
        Assert.True(Exists("Smoke1(Clone)"));

        // At windmill level 2 the next level is shown at 20 diamonds.
        Open(0);
        Assert.Equal("X 20", Cell("Product4", 0));
        Press("BuyMediumEnergy");
        Refused();
        Assert.Equal(energy + 50000, Data.Energy);
        Scene.NoErrors();
    }

    [Fact]
    public void DiamondPacksShowStorePricesAndAddDiamondsOnlyWhenPaid()
    {
        Scene.Gameplay();
        // Pack index 1 shows in cell Diamond2 with the price from the store, and a paid purchase
        // adds 30 diamonds.
        UnityPurchasing.Prices["diamond_30"] = "$1.99";
        Open(0);
        Assert.Equal("$1.99", Cell("Diamond2", 0));
        Assert.Equal("30 diamonds", Cell("Diamond2", 3));

        Press("onClickBuyDiamond 1");
        // While the purchase is not paid, pressing the pack adds nothing.
        Assert.Equal(0, Data.GameCoin);
        UnityPurchasing.Paid = true;
        Press("onClickBuyDiamond 1");
        Assert.Equal(30, Data.GameCoin);
        Scene.Run(0.1f);
        Assert.Equal("30", Store.CoinText.text);
        Scene.NoErrors();
    }

    [Fact]
    public void MeteorStrikesTheTappedTileAndEndsTheNearbyHotel()
    {
        Scene.Gameplay();
        Scene.Player._EventManager.AddHotelEvent();
        Singleton<EventViewManager>.Instance.isEventViewDirty = true;
        Scene.Run(0.1f);
        Assert.True(Exists("Hotel(Clone)"));
        // Creature 1 stands at (15, 4), next to the tile the meteor will hit.
        MonsterView creature = Creature(1, 15, 4);

        BuyAndConfirm("BuyMeteor", 30);
        Assert.Equal(ECS_ControlMeteor, Mode);
        Assert.True(Exists("GridCell(Clone)"));
        Scene.Tile(15, 3)._TileGroundData._Water = 500;
        Scene.Do("tap Tile_15_3");
        // The tap spends the meteor at once, before its effect plays.
        Assert.Equal(0, Data.MeteorInvetory);

        Scene.Run(3);
        // The strike empties the tile's water and sets it on fire, kills the creature next to it
        // and counts The_Executioner.
        Assert.Equal(0, Scene.Tile(15, 3)._TileGroundData._Water);
        Assert.True(Scene.Tile(15, 3).HasEffect(TileGroundEffectType.Fire));
        Assert.True(creature._monsterData.isDead());
        Assert.Equal(1, Data.AchievementCounter[(int)AchievementCounter.The_Executioner]);
        // After ten more seconds the hotel event and its object are gone, the fire is out and the
        // mode has ended.
        Scene.Run(10);
        Assert.Null(Scene.Player._EventManager.GetEventData(IslandEventType.Hotel));
        Assert.False(Exists("Hotel(Clone)"));
        Assert.False(Scene.Tile(15, 3).HasEffect(TileGroundEffectType.Fire));
        Assert.Equal(ECS_None, Mode);
        Scene.NoErrors();
    }

    [Fact]
    public void CleanerClearsToxicityOnTheTileAndAroundIt()
    {
        Scene.Gameplay();
        // Tile (9, 7) is given toxicity too but lies outside the cleaned area, so it shows where
        // the cleaning stops.
        foreach (TileGround tile in new[] { Scene.Tile(9, 5), Scene.Tile(9, 6), Scene.Tile(10, 5), Scene.Tile(9, 7) })
            tile._TileGroundData._Toxic = 5;

        BuyAndConfirm("BuyCleaner", 30);
        Assert.Equal(ECS_ControlCleaner, Mode);
        Scene.Do("tap Tile_9_5");
        Assert.Equal(0, Toxic(9, 5) + Toxic(9, 6) + Toxic(10, 5));
        Assert.Equal(5, Toxic(9, 7));
        Assert.Equal(0, Data.CleanerInvetory);
        Assert.Equal(ECS_None, Mode);
        Scene.NoErrors();
    }

    [Fact]
    public void DnaStoreKeepsTheTappedSpecies()
    {
        TapCreatureWith("OnClickBuyStoreDNA", 20, ECS_ControlStoreDNA);
        // Tapping creature 2 stores one DNA of species 2 and uses up the item.
        Assert.Equal(1, Data.DNAStorage[2]);
        Assert.Equal(0, Data.DNAStoreInvetory);
        Assert.True(Exists("DNAStore(Clone)"));
        Scene.NoErrors();
    }

    [Fact]
    public void PoisonKillsTheTappedCreatureAfterTheEffectAndPollutesItsTile()
    {
        MonsterView creature = TapCreatureWith("OnClickBuyPoison", 30, ECS_Poison);
        Assert.False(creature._monsterData.isDead());
        Scene.Run(1.6f);
        // The creature dies only after the 1.6-second effect and leaves 1 toxicity on its tile.
        Assert.True(creature._monsterData.isDead());
        Assert.Equal(1, Toxic(9, 5));
        Assert.Equal(0, Data.PoisonInvetory);
        Scene.NoErrors();
    }

    [Fact]
    public void RecoveryRevivesStoredDnaOnASuitableTileForDiamonds()
    {
        Scene.Gameplay();
        Data.DNAStorage[1] = 1;
        Scene.Run(1.5f);
        Open(40);
        Press("OnClickBuyRecover");
        Assert.True(Recovery.isOpened());
        // Opening recovery charges nothing; the diamonds are only taken once the revival is
        // confirmed.
        Assert.Equal(40, Data.GameCoin);
        UIRecoverSelectIcon icon = Recovery.GetComponentsInChildren<UIRecoverSelectIcon>().Single();
        Assert.Equal("X1", icon.NumberText.text);

        // Food on (9, 5) gives the species a tile it can be revived on.
        Scene.Tile(9, 5)._TileGroundData._Food = 5;
        icon.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Bring back Sand Beetle?", PopUp.content.text);
        Yes();
        Assert.Equal(0, Data.GameCoin);
        Assert.Equal(0, Data.DNAStorage[1]);
        // The revival takes 40 diamonds and one DNA, and places species 1 on exactly one tile.
        Assert.Single(Tiles, t => t.HasMonster(1));
        Scene.Run(0.5f);
        Assert.False(Recovery.isOpened());
        Assert.True(Exists("DNARecover(Clone)"));
        Scene.NoErrors();
    }

    [Fact]
    public void ShortDiamondsAreRefusedOwnedItemsAreFreeAndTheWindmillStopsAtTen()
    {
        Scene.Gameplay();
        // Each item is tried with one diamond fewer than its price: "BuyMeteor 29" against the 30
        // the meteor costs, "BuySmallEnergy 4" against 5.
        foreach (string buy in new[] { "BuySmallEnergy 4", "BuyLargeEnergy 49", "BuyMeteor 29", "BuyCleaner 29", "OnClickBuyStoreDNA 19", "OnClickBuyPoison 29", "OnClickBuyRecover 39", "BuyWindmillLevel 9" })
        {
            string[] parts = buy.Split(' ');
            Open(int.Parse(parts[1]));
            Press(parts[0]);
            Refused();
            // A refused purchase leaves the diamonds unchanged.
            Assert.Equal(int.Parse(parts[1]), Data.GameCoin);
        }
        Assert.Equal(0, Data.MeteorInvetory + Data.CleanerInvetory + Data.PoisonInvetory + Data.DNAStoreInvetory);
        Assert.False(Recovery.isOpened());

        Data.MeteorInvetory = 1;
        Open(0);
        // With a meteor already owned, its cell shows a different text and buying asks a question
        // instead of charging. The test declines it.
        Assert.Equal(Scene.Text(2012), Cell("Product5", 1));
        Press("BuyMeteor");
        Assert.Equal(Scene.Text(2032), PopUp.content.text);
        Scene.Do("call TextPopUp TextPopUp.noActionFunc");

        Data.WindmillLevel = 9;
        Open(160);
        Press("BuyWindmillLevel");
        // With 160 diamonds the upgrade from level 9 to 10 goes through.
        Assert.Equal(10, Data.WindmillLevel);
        Open(1000);
        Assert.Equal("Max level", Cell("Product4", 1));
        Assert.Equal("Energy per minute: 400. Energy per tap: 20.", Cell("Product4", 3));
        Press("BuyWindmillLevel");
        // At level 10 even 1000 diamonds are refused, with a different message, and nothing is
        // charged.
        Refused(Scene.Text(2033));
        Assert.Equal(1000, Data.GameCoin);
        Scene.NoErrors();
    }

    [Fact]
    public void AnAnswerThatAsksAgainLeavesTheNewQuestionOpenWithItsOwnAnswer()
    {
        Scene.Gameplay();
        bool second = false;
        // The first popup's yes action opens a second popup. The answer to the first must leave
        // the second open with its own action in place.
        PopUp.show("first", () => PopUp.show("second", () => second = true, null, true, false), null, true, false);
        Yes();
        Assert.True(PopUp.isOpened());
        Assert.Equal("second", PopUp.content.text);
        Yes();
        Assert.True(second && !PopUp.isOpened());
        Scene.NoErrors();
    }

    [Fact]
    public void LandContractsCostTwentyATileShownOnlyWhileTilesCarryTheEffect()
    {
        Scene.Gameplay();
        Open(1000);
        // With no hotel present the contract is refused with the default popup, even with 1000
        // diamonds.
        Press("BuyHotelLandContract");
        Refused();
        Assert.Equal(1000, Data.GameCoin);

        EventData hotel = Scene.Player._EventManager.AddHotelEvent();
        Scene.Player._EventManager.AddNatureReserveEvent();
        // The price is 20 diamonds per tile in the area returned for (17, 3) with argument 2. The
        // reserve's 140 is the same rate for 7 tiles.
        int hotelTiles = Scene.Player.GetTileAreaByCoordinate(17, 3, 2).Count;
        Open(hotelTiles * 20 - 1);
        Assert.True(Store.HotelContractPriceItemObject.activeSelf);
        Assert.Equal("X " + hotelTiles * 20, Store.HotelContractPriceText.text);
        Assert.Equal("X 140", Store.ReserveContractPriceText.text);
        Press("BuyHotelLandContract");
        Refused();

        // Paying the exact price expires the hotel and clears its effect from every tile.
        Open(hotelTiles * 20);
        Press("BuyHotelLandContract");
        Assert.Equal(Scene.Text(2097), PopUp.content.text);
        Assert.Equal(0, Data.GameCoin);
        Assert.True(hotel._Expired);
        Assert.DoesNotContain(Tiles, t => t.HasEffect(TileGroundEffectType.Hotel));
        Yes();

        Open(140);
        // With the hotel gone, its contract item is no longer shown.
        Assert.False(Store.HotelContractPriceItemObject.activeSelf);
        Press("BuyReserveLandContract");
        Assert.Equal(0, Data.GameCoin);
        Assert.DoesNotContain(Tiles, t => t.HasEffect(TileGroundEffectType.Reserve));
        Scene.NoErrors();
    }

    [Fact]
    public void RecoveryPicksOnlyASuitableTileAndPagesEighteenKinds()
    {
        Scene.Gameplay();
        Scene.Run(1.5f);
        Creature(1, 9, 5);
        foreach (TileGround tile in Tiles)
            tile._TileGroundData._Food = 0;
        Data.DNAStorage[1] = 2;
        Data.DNAStorage[EventManager.APE_ID] = 1;

        // Food only where the species already lives, on a ground it cannot use, above its heights.
        TileGroundData forest = Scene.Tile(9, 4)._TileGroundData, high = Tiles.First(t => t._Height >= 10)._TileGroundData;
        Scene.Tile(9, 5)._TileGroundData._Food = forest._Food = high._Food = 5;
        forest._CurrentGroundType = GroundType.EGT_Forest_1;
        high._CurrentGroundType = GroundType.EGT_Desert_1;
        // No tile suits species 1, so the popup names it and nothing is placed.
        Recovery.IconClicked(1);
        Refused("Sand Beetle has no place to live now.");

        Data.GameCoin = 100;
        forest._Food = 40;
        // Forest food of 40 makes (9, 4) suitable for the ape; the ape effect also reaches (9, 5),
        // and the event is placed at x 9.
        Recovery.IconClicked(EventManager.APE_ID);
        Yes();
        Assert.True(Scene.Tile(9, 4).HasMonster(EventManager.APE_ID));
        Assert.True(Scene.Tile(9, 5).HasEffect(TileGroundEffectType.Ape));
        Assert.Equal(9, Scene.Player._EventManager.GetEventData(IslandEventType.Ape).Coordinate_x);
        Scene.Run(0.5f);

        // Ids 100 to 118 get one DNA each and 119 none. With species 1 still holding two, 20 kinds
        // are listed: 18 on the first page and 2 on the second.
        for (int id = 100; id < 120; id++)
            Data.DNAStorage[id] = id == 119 ? 0 : 1;
        // The second opening must rebuild the same two pages rather than add icons to those
        // already there.
        for (int open = 0; open < 2; open++)
        {
            Recovery.OpenUI();
            Scene.Run(0.1f);
            Transform pages = Recovery.pageview.transform;
            Assert.Equal(18, pages.GetChild(0).childCount);
            Assert.Equal(2, pages.GetChild(1).childCount);
            Recovery.onClickClose();
        }
        Scene.NoErrors();
    }
}
