/*
 * Tests the settings screen, language picker, ending choices, back key, pause reminders, debug
 * tools and world views. Each test starts from Scene.Gameplay and changes state either through
 * console "call" commands or by writing fields directly. It then advances frames with Scene.Run
 * and checks scene objects, player data and the lines Host logged. Several tests end with
 * Scene.Start(keepSave: true), which rebuilds the scene on the same folder, to prove a change was
 * written to the save without any explicit save call. The static helpers keep no state of their
 * own: each read goes back to the live singletons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    static GameObject Find(string name) { return Program.Find(name, true); }
    static EventManager Events { get { return Scene.Player._EventManager; } }
    static List<TileGround> Tiles { get { return Scene.Player.GetAllTileGround(); } }
    static void Call(string command) { Scene.Do("call " + command); }
    static bool RatingOpen { get { return Scene.Ui<UIRatingPopUp>(UITAG.Rating).isOpened(); } }
    /// <summary>
    /// ToArray builds a new array on every read, so Music[0] and the volume list follow the order
    /// AudioManager keeps its background sources in at that moment.
    /// </summary>
    static AudioSource[] Music { get { return Singleton<AudioManager>.Instance.BackgroundSources.ToArray(); } }
    /// <summary>
    /// Events added straight through EventManager are only drawn after the event view is marked
    /// dirty and a frame runs.
    /// </summary>
    static void EventsChanged() { Singleton<EventViewManager>.Instance.isEventViewDirty = true; }

    [Fact]
    public void SettingsSwitchesSaveAtOnceAndTakeEffectLinksAndCreditsOpen()
    {
        Scene.Gameplay();
        // The tour group is added so that TourGroupSound is active before the switches are
        // pressed; that lets the SE switch be seen to hide it.
        Events.AddHotelEvent();
        Events.AddTourGroupEvent();
        EventsChanged();
        Scene.Run(0.5f);
        Assert.True(Find("TourGroupSound").activeSelf);

        Call("Setting UISetting.OpenUI");
        UISetting setting = Scene.Ui<UISetting>(UITAG.Setting);
        Assert.Equal("Settings English", setting.title.text + " " + setting.currentLanguage.text);
        // Names of at most six characters get "Switch" appended: "Music" becomes
        // onClickMusicSwitch and "Inform" (six letters) becomes onClickInformSwitch, while
        // "AboutUs" (seven) stays onClickAboutUs.
        foreach (string method in new[] { "Music", "SE", "Inform", "AboutUs", "GooglePlay", "Facebook", "Instagram", "Credits" })
            Call("Setting UISetting.onClick" + (method.Length <= 6 ? method + "Switch" : method));
        Assert.All(Music, s => Assert.False(s.enabled));
        // With SE off, the hotel's audio source must be disabled and the tour group sound object
        // hidden. Both parts of the || must be false.
        Assert.False(Find("Hotel").GetComponent<AudioSource>().enabled || Find("TourGroupSound").activeSelf);
        // Exactly four OpenURL lines come from the eight clicks, and at least one is an http link
        // ending in the English language parameter.
        Assert.Equal(4, Scene.Log.Count(l => l.StartsWith("OpenURL ")));
        Assert.Contains(Scene.Log, l => l.StartsWith("OpenURL http") && l.EndsWith("&l=en"));
        Assert.True(Scene.Ui<UICredits>(UITAG.Credits).isOpened());
        Scene.NoErrors();

        // No save is called between the clicks and this restart, so the switches must already have
        // been written when they were clicked.
        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.False(Scene.Data.isMusicOn || Scene.Data.isSEOn || Scene.Data.isInformOn || Music[0].enabled);
        Scene.NoErrors();
    }

    [Fact]
    public void LanguageListMarksTheCurrentOnePickSavesAndTextsFollow()
    {
        Scene.Gameplay();
        Call("Setting UISetting.OpenUI");
        Call("Setting UISetting.onClickChangeLang");
        Scene.Run(0.2f);
        LanguageSelect select = Scene.Ui<LanguageSelect>(UITAG.LanguageSelect);
        // The grid is filled when the picker opens, one item per language, five in all.
        Assert.Equal(5, select.grid.transform.childCount);
        // Integer division happens before the float conversion: at a width of 1334 the offset is
        // exactly 100, and at 800 it is 80000 / 1334 = 59.
        float offset = 100 * Screen.width / 1334;
        Assert.Equal(Find("LanguageItem_English").transform.position - new Vector3(offset, 0, 0), select.dot.transform.position);

        Call("LanguageItem_Japanese LanguageItem.onClickLanguage");
        Scene.Run(0.2f);
        // Only y is compared, because the dot keeps its horizontal offset from whichever row is
        // current.
        Assert.Equal(Find("LanguageItem_Japanese").transform.position.y, select.dot.transform.position.y);
        Assert.NotEqual(Find("LanguageItem_English").transform.position.y, select.dot.transform.position.y);
        Call("LanguageSelect LanguageSelect.onClickClose");
        Scene.Run(0.2f);
        UISetting setting = Scene.Ui<UISetting>(UITAG.Setting);
        // Closing the picker returns to the settings screen as the open normal UI rather than to
        // the home screen.
        Assert.Equal(UITAG.Setting, Singleton<UIManager>.Instance.CurrentOpenedNormalUI);
        Assert.Equal("日本語 設定", setting.currentLanguage.text + " " + setting.title.text);
        // Closing the picker empties its grid, so reopening it builds the items afresh.
        Assert.Equal(0, select.grid.transform.childCount);

        Call("Ending EndingLayout.OpenUI");
        EndingLayout ending = Scene.Ui<EndingLayout>(UITAG.Ending);
        // The ending screen follows the language too: the Japanese text object is shown and the
        // English one hidden.
        Assert.True(ending.Clean.text == "島をきれいにする" && ending.Text_JP.gameObject.activeSelf && !ending.Text_En.gameObject.activeSelf);
        Scene.NoErrors();

        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.Equal(SystemLanguage.Japanese, Scene.Data.currentLanguage);
        Scene.NoErrors();
    }

    [Fact]
    public void EndingCancelKeepsIslandCleanClearsItUnratedPlayerIsAskedToRate()
    {
        Scene.Gameplay();
        Events.AddHotelEvent();
        Call("Ending EndingLayout.OpenUI");
        Call("Ending EndingLayout.OnCancel");
        // Assert.False over an || chain needs every part false: the hotel event is not expired,
        // tile (17, 3) still carries the hotel, and IsEnd is set.
        Assert.False(Events._EventDataList[0]._Expired || !Scene.Tile(17, 3).HasEffect(TileGroundEffectType.Hotel) || !Scene.Data.IsEnd);
        Call("Rating UIRatingPopUp.Later");
        // Later leaves the player unrated and closes the popup.
        Assert.False(Scene.Data.HasRate || RatingOpen);

        Events.AddApeEvent();
        Events.AddNatureReserveEvent();
        // Toxicity is set on tile (9, 7) so its Toxic_9007 object can be seen to disappear after
        // the clean.
        Scene.Tile(9, 7)._TileGroundData._Toxic = 5;
        Scene.Run(2);
        // Single also checks that exactly one creature with the ape id exists after two seconds.
        MonsterData ape = Scene.Player.GetMonsterDataByID(EventManager.APE_ID).Single();
        Call("Ending EndingLayout.OpenUI");
        Call("Ending EndingLayout.OnClean");
        Assert.All(Events._EventDataList, e => Assert.True(e._Expired));
        Assert.All(Tiles, t => Assert.False(t.HasEffect(TileGroundEffectType.Ape) || t.HasEffect(TileGroundEffectType.Hotel)
            || t.HasEffect(TileGroundEffectType.Reserve) || t._TileGroundData._Toxic > 0));
        Assert.True(ape.isDead());
        // Two endings have now been finished, one cancelled and one cleaned, and the counter
        // stands at 2.
        Assert.Equal(2, Scene.Data.AchievementCounter[(int)AchievementCounter.The_Origin]);
        Scene.Run(4);
        // The expired events stay in the list right after the clean and are gone after four more
        // seconds.
        Assert.Empty(Events._EventDataList);
        Assert.False(Find("Toxic_9007").activeSelf);

        Call("Rating UIRatingPopUp.Rate");
        Assert.True(Scene.Data.HasRate && !RatingOpen);
        // Rating opens a store page link, which is the last OpenURL line logged.
        Assert.StartsWith("OpenURL market://details?id=", Scene.Log.Last(l => l.StartsWith("OpenURL ")));
        Call("Ending EndingLayout.OpenUI");
        Call("Ending EndingLayout.OnCancel");
        // Once HasRate is set, a further ending does not offer the rating popup again.
        Assert.False(RatingOpen);
        Scene.NoErrors();
    }

    [Fact]
    public void BackKeyClosesTheOpenScreenAndOnTheHomeScreenSavesAndQuits()
    {
        Scene.Gameplay();
        Call("Setting UISetting.OpenUI");
        Call("Setting UISetting.onClickChangeLang");
        Scene.Run(0.1f);
        Scene.Do("key escape");
        Scene.Run(0.1f);
        // The first escape closes only the language picker, which is the topmost screen, and
        // leaves settings open.
        Assert.False(Scene.Ui<LanguageSelect>(UITAG.LanguageSelect).isOpened() || !Scene.Ui<UISetting>(UITAG.Setting).isOpened());
        Scene.Do("key escape");
        Scene.Run(0.1f);
        // The second escape closes settings without asking to quit.
        Assert.False(Scene.Ui<UISetting>(UITAG.Setting).isOpened() || Host.QuitRequested);

        // The coins are set just before the last escape, so the restart shows that quitting from
        // the home screen saved them.
        Scene.Data.GameCoin = 77;
        Scene.Do("key escape");
        Scene.Run(0.1f);
        Assert.True(Host.QuitRequested);
        Scene.NoErrors();
        Scene.Start(keepSave: true);
        Scene.Run(0.5f);
        Assert.Equal(77, Scene.Data.GameCoin);
        Scene.NoErrors();
    }

    [Fact]
    public void PauseSchedulesRemindersWhenNotificationsOnResumeCancels()
    {
        Scene.Gameplay();
        // Both events get tick values so their reminders are scheduled; the hotel's message
        // appears in the second reminder.
        Events.AddHotelEvent()._Ticks = 57000;
        Events.AddMonsterHunterEvent()._Ticks = 57600;
        Scene.Data.NextMonsterData = MonsterData.CreateWithID(1, Scene.Tile(9, 4));
        Scene.Data.NextMonsterTick = 100;
        Scene.Data.GameUpdateTimer = 0;
        // Pause and resume both begin by cancelling reminder ids 1 to 5.
        string[] cancels = Enumerable.Range(1, 5).Select(i => "Cancel(" + i + ")").ToArray();

        Scene.Do("pause");
        // Each Add entry is cut to its first and last comma fields, so "Add(150, text, icon, 1)"
        // is compared as "Add(150, 1)". Id 3 is not scheduled in this state.
        Assert.Equal(cancels.Concat(new[] { "Add(150, 1)", "Add(910, 2)", "Add(86400, 4)", "Add(604800, 5)" }),
            Host.Notifications.Select(n => n.StartsWith("Add") ? n.Split(',')[0] + "," + n.Split(',').Last() : n));
        // Index 6 is the second Add, after the five cancels and the Add with id 1.
        Assert.EndsWith(", The hotel has diamonds for you., bar_icon, 2)", Host.Notifications[6]);
        Host.Notifications.Clear();
        Scene.Do("resume");
        Assert.Equal(cancels, Host.Notifications);

        Host.Notifications.Clear();
        // With the inform switch off, pause still cancels the five ids but schedules nothing.
        Call("Setting UISetting.onClickInformSwitch");
        Scene.Do("pause");
        Assert.Equal(cancels, Host.Notifications);
        Scene.NoErrors();
    }

    [Fact]
    public void DebugToolsWorkOnceTheirObjectsAreShown()
    {
        Scene.Gameplay();
        // The debug objects start hidden and are only usable once the loop activates them through
        // the console.
        Assert.False(Find("DemoControl").activeSelf || Find("MusicButton").activeSelf);
        foreach (string name in new[] { "DemoControl", "btn8hrs", "toggleIsSimulate", "dropDown", "MusicButton" })
            Call(name + " GameObject.SetActive true");

        Call("DemoControl DemoControl.onClickEnergy");
        // Whatever its name suggests, onClickEnergy sets every tile's toxicity to 10.
        Assert.All(Tiles, t => Assert.Equal(10, t._TileGroundData._Toxic));
        Call("DemoControl DemoControl.onClickRandomGround");
        Scene.Run(2);
        Call("DemoControl DemoControl.onClickBornMonster");
        Assert.Contains(Tiles, t => t._TileGroundData._monsters.Count > 0);
        Call("DemoControl DemoControl.onClickZero");
        Assert.All(Tiles, t => Assert.True(t._TileGroundData._monsters.Count + t._TileGroundData._Water + t._TileGroundData._Toxic == 0));

        // The eight-hour button adds at least 28800 seconds to the update timer; seven seconds of
        // frames then work it down below 1.5.
        Call("SimulationUIEvents SimulationUIEvents.on8HrsButtonClicked");
        Assert.True(Scene.Data.GameUpdateTimer >= 28800);
        Scene.Run(7);
        Assert.True(Scene.Data.GameUpdateTimer < 1.5f);

        // Each recipe's strategy spends the tick's energy on rain, the first one from a random tile.
        Call("SimulationUIEvents SimulationUIEvents.resetStrategyOption");
        Call("toggleIsSimulate Toggle.set_isOn true");
        // The toggle is switched on first, then its handler is called to start the simulation.
        Call("SimulationUIEvents SimulationUIEvents.onIsSimulateButtonToggled");
        // This river constant for recipe 1 is read back from GlobalDefine after the loop, which
        // shows the recipe values were applied.
        Singleton<SimulationManager>.Instance.simprop.recipe[1].water_inc_const_river = 7;
        for (int recipe = 1; recipe <= 5; recipe++)
        {
            if (recipe == 5) // every tile at its top: each rain is refused, the tick still ends
                Tiles.ForEach(t => t._TileGroundData._Water = 2499);
            // recipe % 4 maps the loop's 1, 2, 3, 4 and 5 to strategies 1, 2, 3, 0 and 1, so the
            // fifth pass runs strategy 1 again with every tile full.
            Call("dropDown Dropdown.set_value " + recipe % 4);
            Call("SimulationUIEvents SimulationUIEvents.onSelectSimulateStrategy " + recipe % 4);
            Scene.Data.Energy = 2000;
            int water = Tiles.Sum(t => t._TileGroundData._Water);
            Scene.Run(1.6f);
            // 1.6 seconds of ticks must spend the 2000 energy down to at most 110.
            Assert.InRange(Scene.Data.Energy, 0, 110);
            Assert.True(recipe == 5 || Tiles.Sum(t => t._TileGroundData._Water) > water);
        }
        Assert.Equal(7, Singleton<GlobalDefine>.Instance.WaterConsumeSubtractionRiverEffect);

        Call("SimulationUIEvents SimulationUIEvents.onChangeMusic");
        SimulationUIEvents tools = Object.FindObjectOfType<SimulationUIEvents>();
        // One press of the music button plays clip Music1 and labels the button "Current:0".
        Assert.Equal("Music1 Current:0", tools.audioSource.clip.name + " " + tools.musicButton.GetComponentInChildren<Text>().text);
        Scene.NoErrors();
    }

    [Fact]
    public void ViewsFollowTheState()
    {
        Scene.Gameplay();
        Scene.Data.WindmillLevel = 4;
        // Every height-0 tile is filled to 2499 water before the ice mountain level is read.
        foreach (TileGround ice in Tiles.Where(t => t._Height == 0))
            ice._TileGroundData._Water = 2499;
        Vector3 cam = Camera.main.transform.position;
        // The camera's x and y are divided by these factors and truncated to pick the tile under
        // it.
        TileGround under = Scene.Player.GetTileByCoordinate((int)(cam.x / 1.49f), (int)(cam.y / 1.71f));
        // The tile under the camera is given the eighth value of the water rank table for its own
        // height.
        under._TileGroundData._Water = Singleton<TableManager>.Instance.GetWaterRankTableByID(under._Height).WaterRank[7];
        under.SetGroundWaterDirty();
        Scene.Tile(9, 7)._TileGroundData._Toxic = 5;
        MonsterData creature = MonsterData.CreateWithID(1, Scene.Tile(9, 4));
        // The creature is added to its tile by hand, so the monster view must be marked dirty
        // before its view appears.
        creature._Parent._TileGroundData._monsters.Add(creature);
        MonsterViewManager monsters = Singleton<MonsterViewManager>.Instance;
        monsters.SetMonsterViewDirty();
        Events.AddTourGroupEvent();
        EventsChanged();
        Call("FunctionButton UIFunctionButton.OnWateringToggle true");
        Scene.Run(6.1f);

        WindmillView mill = Object.FindObjectOfType<WindmillView>();
        Assert.Equal("Windmill3 Blade2", mill.Windmill.sprite.name + " " + mill.Blade.sprite.name);
        IceMountainView mountain = Object.FindObjectOfType<IceMountainView>();
        int level = mountain.GetIceMountainLevel();
        // IceLevel1 is always off here, and exactly the object matching the mountain's current
        // level among 2 to 4 is on.
        Assert.Equal(new[] { false, level == 2, level == 3, level == 4 }, new[] { mountain.IceLevel1, mountain.IceLevel2, mountain.IceLevel3, mountain.IceLevel4 }.Select(g => g.activeSelf));
        // After 6.1 seconds only the third background source plays, at volume 0.4.
        Assert.Equal(new[] { 0f, 0f, 0.4f, 0f, 0f, 0f, 0f, 0f }, Music.Select(s => s.volume));
        Assert.True(Find("Toxic_9007").activeSelf);
        Assert.NotNull(monsters.GetMonsterViewByMonsterData(creature));
        Assert.InRange(Find("WorldMap").GetComponentsInChildren<Transform>().Count(t => t.name == "Wave(Clone)"), 1, 40);
        var grids = Singleton<UIManager>.Instance.worldMapGrid._Grids.Values;
        Assert.All(grids, g => Assert.True(g.gameObject.activeSelf && g.color.a > 0.9f));
        Role[] people = Object.FindObjectsOfType<Role>();
        // The five people's x positions are kept so that later frames can be shown to move them.
        float[] start = people.Select(p => p.transform.position.x).ToArray();
        Assert.Equal(5, start.Length);

        Call("FunctionButton UIFunctionButton.OnWateringToggle false");
        Scene.Tile(9, 7)._TileGroundData._Toxic = 0;
        // Toxicity written straight to tile data needs the toxic effect marked dirty before its
        // object hides.
        Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
        creature.Die();
        Scene.Run(3);
        Assert.NotEqual(start, people.Select(p => p.transform.position.x));
        // Once watering is off, every grid cell that was shown and nearly opaque is hidden.
        Assert.All(grids, g => Assert.False(g.gameObject.activeSelf));
        Assert.False(Find("Toxic_9007").activeSelf);
        Assert.Null(monsters.GetMonsterViewByMonsterData(creature));
        Scene.NoErrors();
    }
}
