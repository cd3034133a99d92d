using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using T = IslandEventType;

public class IslandEventTests
{
    static readonly T[] Types = { T.TourGroup, T.Hotel, T.Ape, T.NatureReserve, T.LakeExperiment, T.MonsterHunter };
    static readonly string[] Cooldowns = { "_TourGroupCooldown", "_HotelCooldown", "_ApeCooldown", "_NatureReserveCooldown", "_LakeExperimentCooldown", "_MonsterHunterCooldown" };
    static readonly int[] Asks = { 2006, 2007, 2008, 2060, 2059, 2058 };
    static EventManager Events { get { return Scene.Player._EventManager; } }
    static EventViewManager View { get { return Singleton<EventViewManager>.Instance; } }
    static TextPopUp PopUp { get { return Scene.Ui<TextPopUp>(UITAG.TextPopUp); } }

    // Preconditions only: the private fields the ready checks read.
    static void Set(string field, object value)
    {
        typeof(EventManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Events, value);
    }

    static string Text(int id)
    {
        return Singleton<TableManager>.Instance._LocalizationTextTable[id].textDic[Scene.Player._CurrentLanguage];
    }

    static bool Ready(T type)
    {
        EventManager e = Events;
        switch (type)
        {
            case T.TourGroup: return e.isTourGroupReady();
            case T.Hotel: return e.isHotelReady();
            case T.Ape: return e.isApeReady();
            case T.NatureReserve: return e.isNatureReserveReady();
            case T.LakeExperiment: return e.isLakeExperimentReady();
            default: return e.isMonsterHunterReady();
        }
    }

    static int Count(string name)
    {
        return Host.AllObjects.Count(o => o.name == name && o.activeInHierarchy);
    }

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
}
