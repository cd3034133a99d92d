using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using T = IslandEventType;

public class IslandEventTests
{
    static readonly T[] Types = { T.TourGroup, T.Hotel, T.Ape, T.NatureReserve, T.LakeExperiment, T.MonsterHunter };
    static readonly string[] Cooldowns = { "_TourGroupCooldown", "_HotelCooldown", "_ApeCooldown", "_NatureReserveCooldown", "_LakeExperimentCooldown", "_MonsterHunterCooldown" };
    static readonly int[] Asks = { 2006, 2007, 2008, 2060, 2059, 2058 };
    static EventManager Events => Scene.Player._EventManager;
    static EventViewManager View => Singleton<EventViewManager>.Instance;
    static TextPopUp PopUp => Scene.Ui<TextPopUp>(UITAG.TextPopUp);
    static string Text(int id) => Singleton<TableManager>.Instance._LocalizationTextTable[id].textDic[Scene.Player._CurrentLanguage];
    static int Count(string name) => Host.AllObjects.Count(o => o.name == name && o.activeInHierarchy);
    static bool Ready(T t) => new Func<bool>[] { Events.isTourGroupReady, Events.isHotelReady, Events.isApeReady,
        Events.isNatureReserveReady, Events.isLakeExperimentReady, Events.isMonsterHunterReady }[Array.IndexOf(Types, t)]();

    // Preconditions only: the private fields the ready checks read.
    static void Set(string field, object value) =>
        typeof(EventManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Events, value);

    // Gameplay on a soaked island (every offer's own condition holds), then the ticks held.
    static void Wet()
    {
        Scene.Gameplay();
        foreach (TileGround t in Scene.Player.GetAllTileGround())
        {
            t._TileGroundData._Water = 2499;
            t.SetGroundWaterDirty();
        }
        Scene.Run(1.6f);
        Scene.Player.setPauseUpdate(true);
        Scene.Tile(3, 3)._TileGroundData._Food = 500;
        for (int i = 0; i < 3; i++)
            Scene.Tile(12, 3)._TileGroundData._monsters.Add(MonsterData.CreateWithID(i + 1, Scene.Tile(12, 3)));
    }

    // Only this offer off cooldown; the next refresh rolls its ship.
    static void OnlyReady(T type)
    {
        Set("_EventInterval", 0);
        for (int i = 0; i < 6; i++)
            Set(Cooldowns[i], Types[i] == type ? 0 : 99999);
        View.isEventViewDirty = true;
        Scene.Run(0.05f);
        Assert.Equal(type, View._CurrentEventShip);
    }

    static void Ticks(int n)
    {
        Scene.Data.GameUpdateTimer = n * 1.5f;
        Scene.Player.setPauseUpdate(false);
        Scene.Run(0.03f);
        Scene.Player.setPauseUpdate(true);
    }

    [Fact]
    public void EachOfferAcceptedStartsThereRunsItsCourseAndItsViewsComeAndGo()
    {
        Wet();
        AudioManager audio = Singleton<AudioManager>.Instance;
        Dictionary<DateTime, TimeLineData> timeline = Singleton<TimeLineManager>.Instance.timeLineDic;
        for (int i = 0; i < 6; i++)
        {
            audio.EffectSoundSource.clip = null;
            OnlyReady(Types[i]);
            Assert.Same(audio.ShipSound, audio.EffectSoundSource.clip);
            int entries = timeline.Count;
            Scene.Do(i % 2 == 0 ? "tap TourGroupShip" : "tap HotelShip");
            Assert.Equal(Text(Asks[i]), PopUp.content.text);
            Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
            EventData e = Events.GetEventData(Types[i]);
            Scene.Run(2.1f);
            Vector3 at = Scene.Tile(e.Coordinate_x, e.Coordinate_y).transform.position;
            Assert.Equal(at.x, Camera.main.transform.position.x, 2);
            Assert.Equal(at.y, Camera.main.transform.position.y, 2);
            Assert.Equal(entries + (i < 3 ? 1 : 0), timeline.Count);
        }
        Assert.True(Count("Tourist1(Clone)") + Count("Tourist2(Clone)") >= 5);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Count("Hotel(Clone)"), Count("LakeExperiment(Clone)"), Count("HunterCamp(Clone)") });
        Assert.All(Scene.Player.GetTileAreaByCoordinate(17, 3, 2), t => Assert.True(t.HasEffect(TileGroundEffectType.Hotel)));
        Assert.Equal(999, Scene.Tile(9, 4)._TileGroundData._Water);
        Assert.Equal(5 + 10, Scene.Data.GameCoin);
        MonsterData ape = Scene.Tile(3, 3).GetMonsterData().Single(m => m._MonsterID == EventManager.APE_ID);
        Assert.NotNull(Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(ape));

        // The ape leaves, hunters hunt every creature near their camp, the reserve refills, the
        // tour group and the lake experiment pollute.
        Events.GetEventData(T.MonsterHunter)._Ticks = 115799;
        Events.GetEventData(T.NatureReserve)._Ticks = 57600;
        Scene.Tile(9, 4)._TileGroundData._Water = 0;
        ape.Die();
        Ticks(1);
        Assert.DoesNotContain(Scene.Tile(12, 3).GetMonsterData(), m => !m.isDead());
        Assert.Equal(999, Scene.Tile(9, 4)._TileGroundData._Water);
        Assert.False(Scene.Tile(3, 3).HasEffect(TileGroundEffectType.Ape));
        EventData tour = Events.GetEventData(T.TourGroup);
        Assert.True(Scene.Tile(tour.Coordinate_x, tour.Coordinate_y)._TileGroundData._Toxic > 0);
        Assert.All(Singleton<GlobalDefine>.Instance._River1, t => Assert.True(t._TileGroundData._Toxic > 0));

        tour._Ticks = Events.GetEventData(T.LakeExperiment)._Ticks = 43200;
        Events.GetEventData(T.MonsterHunter)._Ticks = 172799;
        Ticks(2);
        Scene.Run(0.1f);
        Assert.Equal(new[] { T.Hotel, T.NatureReserve }, Events._EventDataList.Select(d => d._Type));
        Assert.Equal(0, Count("Tourist1(Clone)") + Count("Tourist2(Clone)") + Count("LakeExperiment(Clone)") + Count("HunterCamp(Clone)"));
        Assert.Null(Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(ape));

        // The hotel's tap collects what it earned.
        Events.GetEventData(T.Hotel)._Ticks = 15000;
        Scene.Do("tap Hotel");
        Assert.Equal(15 + 2, Scene.Data.GameCoin);
        Assert.Equal(600, Events.GetEventData(T.Hotel)._Ticks);
        Scene.NoErrors();
    }

    [Fact]
    public void NoSetsThatOffersCooldownAndTheSharedIntervalAndALapsedShipIsReplaced()
    {
        Wet();
        for (int i = 0; i < 6; i++)
        {
            OnlyReady(Types[i]);
            Scene.Do("tap HotelShip");
            Scene.Do("call TextPopUp TextPopUp.noActionFunc");
            Assert.Empty(Events._EventDataList);
            for (int j = 0; j < 6; j++)
                if (j != i)
                    Set(Cooldowns[j], 0);
            T other = i == 3 ? T.Hotel : T.NatureReserve;
            Assert.False(Ready(Types[i]));
            Assert.Equal(i == 0, Ready(other));
            Set("_EventInterval", 0);
            Assert.False(Ready(Types[i]));
            Assert.True(Ready(other));
        }
        OnlyReady(T.Hotel);
        Set("_HotelCooldown", 5);
        Set("_NatureReserveCooldown", 0);
        Scene.Do("tap TourGroupShip");
        Assert.False(PopUp.isOpened());
        Scene.Run(0.05f);
        Assert.Equal(T.NatureReserve, View._CurrentEventShip);
        Scene.NoErrors();
    }

    [Fact]
    public void ASoakedIslandUnlocksTheSunAndTheTappedLakeShadowQueuesTheLakeCreature()
    {
        Wet();
        Assert.False(Scene.Data.SunAvailable);
        Scene.Tile(12, 6)._TileGroundData._Food = 50;
        View.isEventViewDirty = true;
        Scene.Run(0.05f);
        UICloudTalkDialog talk = Scene.Ui<UICloudTalkDialog>(UITAG.CloudTalk);
        Assert.True(Scene.Data.SunAvailable);
        Assert.Equal(Text(2045), talk.talkText.text);
        Assert.True(View.LakeMonsterShadow.activeSelf);
        Scene.Do("tap LakeMonsterShadow");
        Assert.False(View.LakeMonsterShadow.activeSelf);
        Assert.Equal(Text(2044), talk.talkText.text);
        Assert.Equal(15, Scene.Data.NextMonsterData._MonsterID);
        Assert.Same(Scene.Tile(12, 6), Scene.Data.NextMonsterData._Parent);
        Assert.True(Scene.Data.IsLakeMonsterAvailable);
        Scene.NoErrors();
    }

    [Fact]
    public void TheCargoShipOffersEnergyForAnAdSuperOnceADayWhileItsStockLasts()
    {
        Scene.Gameplay();
        Scene.Player.setPauseUpdate(true);
        int energy = Scene.Data.Energy;
        for (int i = 0; i < 10; i++)
        {
            Scene.Do("tap GoodShip");
            Assert.Equal(string.Format(Text(2036), i == 0 ? 500 : 100), PopUp.content.text);
            Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
            Scene.Run(0.05f);
            Assert.Equal(energy += i == 0 ? 500 : 100, Scene.Data.Energy);
        }
        Assert.False(View._GoodShipAnimator.GetBool("Exist"));
        Scene.Do("tap GoodShip");
        Assert.False(PopUp.isOpened());
        View.OnFinishAD(ADRewardType.Energy);
        Assert.Equal(energy, Scene.Data.Energy);
        Scene.NoErrors();
    }

    [Fact]
    public void OnContinueTheTimelineLaysOutTheLastDayAndATapHidesItLoggingTheTimeSpent()
    {
        Scene.Gameplay();
        TimeLineManager manager = Singleton<TimeLineManager>.Instance;
        manager.add(DateTime.Now.AddHours(-25), TimeLineEvent.MeteorEvent);
        manager.add(DateTime.Now.AddHours(-2), TimeLineEvent.HotelEvent);
        manager.add(DateTime.Now.AddHours(-1), TimeLineEvent.ApeEvent);
        Scene.Player.SaveRecord();
        Scene.Start(true);
        Scene.Run(10);
        TimeLineUIController ui = Scene.Ui<TimeLineUIController>(UITAG.Timeline);
        Assert.True(ui.isOpened());
        Assert.Equal(new[] { Text(6004), Text(6005) }, Nodes());
        Assert.True(ui.endLine.GetComponent<Image>().fillAmount >= 1f);
        Scene.Do("tap Timeline");
        Assert.False(ui.isOpened());
        Assert.Contains(Scene.Log, l => l.Contains("Timeline/InTimeline"));
        Scene.NoErrors();
    }

    static string[] Nodes()
    {
        return Host.AllObjects.Where(o => o.name == "TimeLineNode(Clone)" && o.activeInHierarchy).Select(o => o.GetComponent<TimeLineNodeItem>().text.text).ToArray();
    }

    [Fact]
    public void EachReadyCheckWantsItsOwnCondition()
    {
        Wet();
        Set("_EventInterval", 0);
        foreach (string c in Cooldowns)
            Set(c, 0);
        Assert.All(Types, t => Assert.True(Ready(t)));
        foreach (TileGround t in Scene.Player.GetAllTileGround())
        {
            t._CurrentWaterRank = 0;
            t._TileGroundData._Food = 79;
        }
        Scene.Tile(17, 3)._CurrentWaterRank = 79;
        Scene.Tile(4, 0)._CurrentWaterRank = 320;
        Assert.Equal(new[] { false, false, false }, new[] { Ready(T.Hotel), Ready(T.TourGroup), Ready(T.Ape) });
        Scene.Tile(17, 3)._CurrentWaterRank = Scene.Tile(3, 3)._TileGroundData._Food = 80;
        Assert.Equal(new[] { true, true, true }, new[] { Ready(T.Hotel), Ready(T.TourGroup), Ready(T.Ape) });
        Scene.Tile(9, 7)._DisplayGroundType = Scene.Tile(12, 6)._DisplayGroundType = GroundType.EGT_Desert_1;
        Assert.False(Ready(T.LakeExperiment));
        Scene.Tile(12, 6)._DisplayGroundType = GroundType.EGT_Lake;
        Assert.True(Ready(T.LakeExperiment));
        List<MonsterData> three = Scene.Tile(12, 3)._TileGroundData._monsters;
        three.RemoveAt(0);
        Assert.False(Ready(T.MonsterHunter));
        three.Add(MonsterData.CreateWithID(1, Scene.Tile(12, 3)));
        Scene.Tile(12, 3)._TileGroundData._monsters = Scene.Tile(9, 7)._TileGroundData._monsters;
        Scene.Tile(9, 7)._TileGroundData._monsters = three;
        Assert.False(Ready(T.MonsterHunter));
        Events.isEventEnable = false;
        Scene.Tile(12, 3)._TileGroundData._monsters = three;
        Assert.All(Types, t => Assert.False(Ready(t)));
    }

    [Fact]
    public void CooldownsAndTheIntervalCountDownOneATickFromTheirSetValues()
    {
        Wet();
        foreach (string c in Cooldowns)
            Set(c, 0);
        Events.SetEventInterval();
        Events.SetTourGroupCooldown();
        Events.SetHotelCooldown();
        Events.SetApeCooldown();
        Events.SetNatureReserveCooldown();
        Events.SetLakeExperimentCooldown();
        Events.SetMonsterHunterCooldown();
        int[] due = { 56700, 350000, 150000, 200000, 150000, 100000 };
        for (int k = 1; k <= 350000; k++)
        {
            Events.UpdateEvent();
            for (int i = 0; i < 6; i++)
                if (k == due[i] - 1 || k == due[i])
                    Assert.Equal(k == due[i], Ready(Types[i]));
        }
        Events.SetEventInterval();
        for (int k = 1; k <= 57600; k++)
            Events.UpdateEvent();
        Assert.True(Ready(T.Hotel));
        Events.SetEventInterval();
        Events.UpdateEvent();
        Assert.Equal(new[] { true, false }, new[] { Ready(T.TourGroup), Ready(T.Hotel) });
    }

    [Fact]
    public void TheHotelPaysADiamondPer7200TicksAtMostEightAndKeepsTheRest()
    {
        Scene.Gameplay();
        Assert.Equal(0, Events.GetHotelDiamond());
        EventData hotel = Events.AddHotelEvent();
        int coins = Scene.Data.GameCoin;
        foreach ((int ticks, int pay, int left) in new[] { (7199, 0, 7199), (15000, 2, 600), (100000, 8, 6400) })
        {
            hotel._Ticks = ticks;
            Assert.Equal(pay, Events.CurrentHotelDiamond());
            Assert.Equal(pay, Events.GetHotelDiamond());
            Assert.Equal(left, hotel._Ticks);
            Assert.Equal(coins += pay, Scene.Data.GameCoin);
        }
    }

    [Fact]
    public void EachAdRewardTakesAShipFromTheStockWhichRefillsOneEvery4000Ticks()
    {
        Scene.Gameplay();
        int energy = Scene.Data.Energy, coins = Scene.Data.GameCoin;
        Assert.True(Events.OnConsumeAD(ADRewardType.SuperEnergy));
        Assert.False(Events.isSuperGoodShipReady());
        Set("_SuperGoodShipLastTime", DateTime.Now.AddDays(-1));
        Assert.True(Events.isSuperGoodShipReady());
        Assert.True(Events.OnConsumeAD(ADRewardType.Diamond));
        for (int i = 0; i < 8; i++)
            Assert.True(Events.OnConsumeAD(ADRewardType.Energy));
        Assert.Equal((energy + 500 + 800, coins + 2), (Scene.Data.Energy, Scene.Data.GameCoin));
        Assert.False(Events.OnConsumeAD(ADRewardType.Diamond) || Events.isGoodShipReady() || Events.isSuperGoodShipReady());
        Events.UpdateEvent();
        Assert.True(Events.OnConsumeAD(ADRewardType.Energy));
        for (int i = 0; i < 4000; i++)
            Events.UpdateEvent();
        Assert.False(Events.isGoodShipReady());
        Events.UpdateEvent();
        Assert.True(Events.isGoodShipReady());
    }

    [Fact]
    public void TheTimelineShowsEachRunOfOneStateAsItsEventsAndItsCommonestGrowth()
    {
        Scene.Gameplay();
        Scene.Player.setPauseUpdate(true);
        var data = Singleton<TimeLineManager>.Instance.timeLineDic = new Dictionary<DateTime, TimeLineData>();
        double[] at = { 0, 1, 1.5, 4.5, 5, 5.1, 5.2, 6 };
        int[] text = { 6009, 6010, 6010, 6004, 6011, 6005, 6011, 6009 };
        for (int i = 0; i < 8; i++)
            data.Add(DateTime.Now.Date.AddHours(at[i]), new TimeLineData
            { icon = "I" + text[i], textId = text[i], isCollect = text[i] > 6008, state = i < 4 ? GameState.EGS_Newbie : GameState.EGS_Gameplay });
        Scene.Do("call UIManager UIManager.onClickTimeLineUI");
        Scene.Run(10);
        Assert.Equal(new[] { 6010, 6004, 6011, 6005 }.Select(Text), Nodes());
        Assert.Equal(new[] { 200f, 46.5f, 30f }, Host.AllObjects.Where(o => o.name == "TimeLineLine(Clone)").Select(o => o.transform.GetComponent<RectTransform>().sizeDelta.x));
        Scene.NoErrors();
    }
}
