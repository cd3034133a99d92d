/*
 * Exercises the Christmas event end to end: Santa's flights and gifts, building and reviving the
 * snowman, elves and souls, placing decorations, saving and restoring, and the date window. Open
 * starts a new game, sets the window on the panel, forces gameplay so the tutorial is skipped, and
 * runs half a second so the event can start. Items enter the bag through Give, which calls
 * UpdateBag. Timers are moved by rewriting the stored DateTime fields instead of waiting out real
 * hours. The event data and the manager are singletons and are read fresh on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class XmasTests
{
    /// <summary>
    /// The five snowman parts that a build consumes.
    /// </summary>
    static readonly Item[] Parts = { Item.Hat, Item.Scarf, Item.Stick, Item.Carrot, Item.Buttons };
    static XmasMissionData Xmas { get { return Singleton<XmasMissionData>.Instance; } }
    static XmasEventManager Events { get { return Singleton<XmasEventManager>.Instance; } }
    static UIXmasMission Panel { get { return Scene.Ui<UIXmasMission>(UITAG.Xmas); } }

    // The window: today only (open) or tomorrow only (shut), on any date; set before gameplay.
    static void Window(bool open)
    {
        // Start and end are set to the same "MM-dd" day, so a shut window places only tomorrow
        // inside it and excludes today.
        Panel.StartDate = Panel.EndDate = Day(open ? 0 : 1);
    }

    /// <summary>
    /// "MM-dd" carries no year, so the window can wrap over the new year.
    /// </summary>
    static string Day(int days) { return DateTime.Now.AddDays(days).ToString("MM-dd"); }

    static void Open(bool open = true)
    {
        Scene.NewGame();
        Window(open);
        Scene.Game.CurrentGameState = GameState.EGS_Gameplay;
        Scene.Run(0.5f);
    }

    static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

    static void Give(Item item, int count)
    {
        // Only the item id and the last argument, the count, vary here. As the drop-weight test
        // shows, the fourth argument acts as a weight and the fifth as the quantity given.
        Xmas.UpdateBag(new GiftItem((int)item, 2122, 0, 0, count));
    }

    [Fact]
    public void SantaFliesWhenDueATapGivesAGiftFlyingToTheEventButtonTheNextWaitsSantaInterval()
    {
        Open();
        // SantaAppear is true at once, but the Santa object stays hidden until about 31 seconds
        // have run.
        Assert.True(Events.SantaAppear);
        Assert.False(Events.Santa.gameObject.activeSelf);
        Scene.Run(31);
        Assert.True(Events.Santa.gameObject.activeSelf);
        Vector3 from = Events.Santa.transform.position;
        Scene.Run(1);
        // After one more second, Santa is closer to EndPos than where it started.
        Assert.True(Distance(Events.Santa.transform.position, Events.EndPos) < Distance(from, Events.EndPos));

        Scene.Do("tap Santa");
        Assert.Equal(1, Xmas.GetQuantity(Item.Gift));
        Scene.Run(1.3f);
        GameObject icon = Program.Find("GiftIcon", false);
        Vector3 button = Program.Find("XmasButton", false).transform.position, first = icon.transform.position, last = first;
        // The icon's last position is sampled every 1/30 second until it is destroyed. It must end
        // within 10% of its starting distance from the event button.
        while (icon)
        {
            last = icon.transform.position;
            Scene.Run(1f / 30f);
        }
        Assert.True(Distance(last, button) < 0.1f * Distance(first, button));

        // Moving LastGiftTime by 60 minus SantaInterval leaves about a minute short of the
        // interval, so Santa is not due. Moving it back 61 more seconds pushes it past the
        // interval, so Santa is due.
        Xmas.LastGiftTime = Xmas.LastGiftTime.AddSeconds(60 - Xmas.SantaInterval);
        Scene.Run(1);
        Assert.False(Events.SantaAppear);
        Xmas.LastGiftTime = Xmas.LastGiftTime.AddSeconds(-61);
        Scene.Run(0.1f);
        Assert.True(Events.SantaAppear);
        Scene.NoErrors();
    }

    [Fact]
    public void ASnowmanFromThePartsBringsFourElvesOnTilesATapGivesASoulTheyReturnAfter12Hours()
    {
        Open();
        foreach (Item part in Parts)
            Give(part, 1);
        Scene.Do("call Xmas UIXmasMission.OpenUI");
        Scene.Do("call Xmas UIXmasMission.OnClickBuildSnowman");
        Assert.False(Panel.isOpened());
        Scene.Do("tap Tile_9_4");
        Scene.Run(0.5f);
        Assert.Equal(9004, Xmas.Snowmans[0]);
        // The snowman sits within half a unit of the tapped tile, and every part is consumed.
        Assert.True(Distance(Events.SnowmansObject[0].transform.position, Scene.Tile(9, 4).transform.position) < 0.5f);
        Assert.All(Parts, p => Assert.Equal(0, Xmas.GetQuantity(p)));

        List<Vector3> tiles = Scene.Player.GetAllTileGround().Select(t => t.transform.position).ToList();
        // Every elf is active and stands exactly on some tile's position.
        Assert.All(Events.ElfList, e => Assert.True(e.activeSelf && tiles.Contains(e.transform.position)));
        Scene.Do("tap Elf_0");
        // A second tap on the same elf gives nothing more: one soul, and the elf count drops from
        // 4 to 3 only once.
        Scene.Do("tap Elf_0");
        Assert.Equal(1, Xmas.GetQuantity(Item.Souls));
        Assert.Equal(3, Xmas.ElfCount);
        Scene.Run(1.1f);
        Assert.False(Events.ElfList[0].activeSelf);

        // Setting the last collection 12 hours and 1 minute back, then running past the one-minute
        // refresh, brings all four elves back.
        Xmas.LastCollectElfTimer = Xmas.LastCollectElfTimer.AddHours(-12).AddMinutes(-1);
        Scene.Run(61);
        Assert.Equal(4, Xmas.ElfCount);
        Assert.True(Events.ElfList.All(e => e.activeSelf));
        Scene.NoErrors();
    }

    [Fact]
    public void OpeningAGiftDrawsOneItemAndDiamondsAndEnergyPayOutAtOnce()
    {
        Open();
        for (int i = 0; i < 60; i++)
            Xmas.IncGift();
        Scene.Do("call Xmas UIXmasMission.OpenUI");
        int coins = Scene.Data.GameCoin, energy = Scene.Data.Energy;
        for (int i = 0; i < 60; i++)
            Scene.Do("call Xmas UIXmasMission.OnClickOpenGift");
        int diamonds = Scene.Data.GameCoin - coins, gained = Scene.Data.Energy - energy;
        Assert.True(diamonds > 0 && gained > 0);
        Assert.Equal(0, Xmas.GetQuantity(Item.Gift) + Xmas.GetQuantity(Item.Diamond) + Xmas.GetQuantity(Item.Energy));
        // Each of the 60 gifts accounts for one unit: one bag item, 5 coins of diamonds, or 200
        // energy. Diamond and energy draws never stay in the bag.
        Assert.Equal(60, Xmas.Bag.Sum(g => g.quantity) + diamonds / 5 + gained / 200);
        Assert.StartsWith("You got ", Panel.BagText.text);

        Scene.Do("call Xmas UIXmasMission.OnClickOpenGift");
        Assert.StartsWith("No gift to open.", Panel.BagText.text);
        Scene.NoErrors();
    }

    [Fact]
    public void ReviveWithEnoughSoulsTurnsATappedSnowmanIntoTheSnowmanCreatureOnItsTile()
    {
        Open();
        // BuildSnowman is called directly here, so no parts are needed.
        Events.BuildSnowman(Scene.Tile(8, 4));
        Give(Item.Souls, 4);
        Scene.Run(0.5f);
        Scene.Do("call Xmas UIXmasMission.OpenUI");
        Scene.Do("call Xmas UIXmasMission.OnClickRevive");
        Assert.Equal(ControlState.ECS_Snowman_Revive, Scene.Game.CurrentControlState);
        GameObject snowman = Events.SnowmansObject[0];
        // Tapping the snowman in revive mode spends the four souls, removes the snowman entry and
        // adds creature 50 to its tile. The old snowman object is destroyed within 3 seconds, and
        // a creature view replaces it.
        Scene.Do("tap Snowman");
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        Assert.True(Xmas.GetQuantity(Item.Souls) == 0 && Xmas.Snowmans.Count == 0);
        Assert.Contains(Scene.Tile(8, 4)._TileGroundData._monsters, m => m._MonsterID == 50);
        Scene.Run(3);
        Assert.True(snowman == null);
        Assert.True(Program.Find("Monster_50_8004", false).activeSelf);
        Scene.NoErrors();
    }

    [Fact]
    public void TreesFromTheBagAreConfirmedThenPlacedByATapOnTheMapEvenTwiceOnOneSpot()
    {
        Open();
        Give(Item.ForestXmasTree, 3);
        for (int i = 1; i <= 2; i++)
        {
            Scene.Do("call Xmas UIXmasMission.OpenUI");
            // The same id comes back as each placed entry's value.
            Scene.Do("call Xmas UIXmasMission.OnClickPlaceObject 9");
            Assert.Equal("Place it here?", Scene.Ui<TextPopUp>(UITAG.TextPopUp).content.text);
            Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
            Assert.Equal(ControlState.ECS_XmasObject, Scene.Game.CurrentControlState);
            // The placement happens only after the confirmation is accepted and the map is tapped.
            // The same tile is tapped in both rounds.
            Scene.Do("tap Tile_8_4");
            Scene.Run(0.5f);
            Assert.Equal(3 - i, Xmas.GetQuantity(Item.ForestXmasTree));
            Assert.Equal(i, Xmas.XmasObject.Count);
            Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        }
        Vector3 tile = Scene.Tile(8, 4).transform.position;
        foreach (KeyValuePair<CustomVector3, int> placed in Xmas.XmasObject)
        {
            Assert.Equal(9, placed.Value);
            // Both entries are keyed by the tile position with z equal to y. There are two
            // entries, so their keys differ even though both lie within 0.01 of the tile.
            Assert.True(Distance(new Vector3(placed.Key.x, placed.Key.y), tile) < 0.01f && placed.Key.z == placed.Key.y);
            Assert.Equal("XmasTree(Clone)", Events.XmasObjectsView[placed.Key].name);
        }
        Scene.NoErrors();
    }

    [Fact]
    public void TheEventsDataSurvivesASaveAndARestart()
    {
        Open();
        Events.BuildSnowman(Scene.Tile(9, 4));
        Scene.Run(0.5f);
        for (int i = 0; i < 4; i++)
            Scene.Do("tap Elf_" + i);
        Xmas.IncGift();
        Events.CurrentXmasObjectID = (int)Item.XmasFlower;
        Give(Item.XmasFlower, 1);
        Events.PutXmasObject(new Vector3(12.5f, 7.25f, 7.25f));
        DateTime gift = Xmas.LastGiftTime = DateTime.Now.AddMinutes(-5), elf = Xmas.LastCollectElfTimer;
        // The pause command is followed by a restart that keeps the save, so the state checked
        // afterwards comes from saved data.
        Scene.Do("pause");

        Scene.Start(keepSave: true);
        // The restart creates a new panel, so the date window has to be set again.
        Window(true);
        Scene.Run(3);
        // Expected after the restart: one gift, four souls from the four elves, and no flower,
        // since it was placed.
        Assert.Equal(new[] { 1, 4, 0 }, new[] { Item.Gift, Item.Souls, Item.XmasFlower }.Select(Xmas.GetQuantity));
        Assert.Equal(0, Xmas.ElfCount);
        Assert.Equal(new[] { gift, elf }, new[] { Xmas.LastGiftTime, Xmas.LastCollectElfTimer });
        Assert.True(Xmas.hasSnowman && Xmas.Snowmans[0] == 9004 && Events.SnowmansObject.Count == 1);
        KeyValuePair<CustomVector3, int> at = Xmas.XmasObject.Single();
        Assert.Equal((int)Item.XmasFlower, at.Value);
        // The decoration's position comes back exactly, not snapped to a tile.
        Assert.True(at.Key.x == 12.5f && at.Key.y == 7.25f && at.Key.z == 7.25f);
        Assert.Equal("XmasFlower(Clone)", Events.XmasObjectsView[at.Key].name);
        Scene.NoErrors();
    }

    [Fact]
    public void NothingRunsOutsideTheDateWindow()
    {
        // With the window shut, even a snowman in the data shows no Santa, no elves and no snowman
        // object, and the panel refuses to open.
        Open(false);
        Xmas.hasSnowman = true;
        Xmas.Snowmans[0] = 9004;
        Scene.Run(35);
        Assert.False(Events.SantaAppear || Events.Santa.gameObject.activeSelf);
        Assert.DoesNotContain(Events.ElfList, e => e.activeSelf);
        Assert.Empty(Events.SnowmansObject);
        Scene.Do("call Xmas UIXmasMission.OpenUI");
        Assert.False(Panel.isOpened());

        // Both days included; a start after the end wraps over the new year.
        Panel.EndDate = Day(-1);
        Assert.False(Panel.IsXmasAvailable());
        Panel.StartDate = Day(-1);
        Panel.EndDate = Day(1);
        Assert.True(Panel.IsXmasAvailable());
        Scene.Run(0.5f);
        // Once today is inside the window, everything starts within half a second, including the
        // snowman object built from the data.
        Assert.True(Events.SantaAppear && Events.ElfList.All(e => e.activeSelf) && Events.SnowmansObject.Count == 1);
        Scene.NoErrors();
    }

    [Fact]
    public void GiftsAreDrawnByDropWeight()
    {
        Open();
        // With weights 0, 3 and 1, scarves should be about three quarters of 400 draws, around
        // 300. The hat never drops, and each carrot draw gives 2.
        Panel.GiftTable = new List<GiftItem>
        {
            new GiftItem((int)Item.Hat, 2123, 1, 0, 1),
            new GiftItem((int)Item.Scarf, 2124, 1, 3, 1),
            new GiftItem((int)Item.Carrot, 2127, 1, 1, 2),
        };
        Give(Item.Gift, 400);
        for (int i = 0; i < 400; i++)
            Panel.OnClickOpenGift();
        int scarves = Xmas.GetQuantity(Item.Scarf);
        Assert.Equal(0, Xmas.GetQuantity(Item.Hat));
        Assert.InRange(scarves, 270, 330);
        Assert.Equal(2 * (400 - scarves), Xmas.GetQuantity(Item.Carrot));
        Scene.NoErrors();
    }

    [Fact]
    public void BuildingAndRevivingAndPlacingNeedWhatTheyTake()
    {
        Open();
        // Each part is left out in turn, given with a count of 0, and every attempt must fail.
        foreach (Item missing in Parts)
        {
            Xmas.Bag.Clear();
            foreach (Item part in Parts)
                Give(part, part == missing ? 0 : 1);
            Panel.OnClickBuildSnowman();
            Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
            Assert.StartsWith("Not enough parts", Panel.BagText.text);
        }
        Give(Item.Buttons, 1);
        // With hatRequire raised to 2, one hat is not enough, and a second hat lets the build
        // enter snowman mode.
        Xmas.hatRequire = 2;
        Panel.OnClickBuildSnowman();
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        Give(Item.Hat, 1);
        Panel.OnClickBuildSnowman();
        Assert.Equal(ControlState.ECS_Snowman, Scene.Game.CurrentControlState);
        Scene.Do("tap Tile_9_4");
        Assert.All(Parts, p => Assert.Equal(0, Xmas.GetQuantity(p)));

        Give(Item.Souls, 3);
        Panel.OnClickRevive();
        // Three souls are short of what a revive needs.
        Assert.StartsWith("You need more souls", Panel.BagText.text);
        Xmas.Snowmans.Clear();
        Give(Item.Souls, 1);
        // With four souls but no snowman, revive mode is not entered.
        Panel.OnClickRevive();
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);

        Panel.OnClickPlaceObject((int)Item.RainForestXmasTree);
        Assert.StartsWith("You have none", Panel.BagText.text);
        // With none of the item in the bag, only the message appears and no confirmation popup
        // opens.
        Assert.False(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());
        Scene.NoErrors();
    }

    [Fact]
    public void ASnowmanTakesTheLowestFreeId()
    {
        Open();
        // With ids 0, 1 and 3 taken, the next snowman fills the gap at 2 and the one after takes
        // 4.
        Xmas.Snowmans = new Dictionary<int, int> { { 0, 9004 }, { 1, 9004 }, { 3, 9004 } };
        Events.BuildSnowman(Scene.Tile(8, 4));
        Assert.Equal(8004, Xmas.Snowmans[2]);
        Events.BuildSnowman(Scene.Tile(8, 4));
        Assert.Equal(8004, Xmas.Snowmans[4]);
        Scene.NoErrors();
    }

    [Fact]
    public void ElvesRefreshEveryMinuteAndTheTwelveHoursCountFromTheFirstCollection()
    {
        Open();
        Scene.Run(1);
        Assert.DoesNotContain(Events.ElfList, e => e.activeSelf);
        Xmas.hasSnowman = true;
        // Once a snowman exists, a last collection two days old is reset to the present within a
        // tick.
        Xmas.LastCollectElfTimer = DateTime.Now.AddDays(-2);
        Scene.Run(0.1f);
        Assert.True((DateTime.Now - Xmas.LastCollectElfTimer).TotalMinutes < 1);

        Xmas.ElfCount = 2;
        Xmas.LastCollectElfTimer = DateTime.Now.AddHours(-11);
        // Zeroing the refresh counter forces a refresh now. It shows only the first ElfCount
        // elves.
        Events.ElfRefrash = 0;
        Scene.Run(0.1f);
        Assert.Equal(new[] { true, true, false, false }, Events.ElfList.Select(e => e.activeSelf));
        Scene.Run(59);
        // At 11 hours plus 59 seconds, the 12 hours since the first collection have not passed, so
        // the elf count stays 2.
        Assert.Equal(2, Xmas.ElfCount);
        Scene.NoErrors();
    }
}
