/*
 * Exercises the island's event offers: the six types in Types that arrive by ship and are accepted
 * or declined through a yes/no popup, plus the cargo ship and the timeline view. The tests steer
 * EventManager through small helpers. Set and Cool write its private fields by reflection to meet
 * preconditions. Ready calls its public ready checks by name. Wet and OnlyReady build a paused,
 * soaked island with one chosen offer on show. Time moves either by Scene.Run for a span of
 * seconds or by calling UpdateEvent directly, one tick per call, while updates stay paused.
 */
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
    /// <summary>
    /// Types and Asks are parallel arrays: Asks[i] is the text id the popup must show when the
    /// offer of Types[i] is tapped, as the first test checks.
    /// </summary>
    static readonly T[] Types = { T.TourGroup, T.Hotel, T.Ape, T.NatureReserve, T.LakeExperiment, T.MonsterHunter };
    static readonly int[] Asks = { 2006, 2007, 2008, 2060, 2059, 2058 };
    static EventManager Events => Scene.Player._EventManager;
    static EventViewManager View => Singleton<EventViewManager>.Instance;
    static TextPopUp PopUp => Scene.Ui<TextPopUp>(UITAG.TextPopUp);
    /// <summary>
    /// Counts only objects whose name starts with the prefix and ends with (Clone), so a scene
    /// object of the same name is left out.
    /// </summary>
    static int Count(string prefix) => Host.AllObjects.Count(o => o.name.StartsWith(prefix) && o.name.EndsWith("(Clone)"));
    /// <summary>
    /// Gives the node texts in the order Host.AllObjects lists them, and the timeline tests compare
    /// that order with an expected sequence.
    /// </summary>
    static string[] Nodes() => Host.AllObjects.Where(o => o.name == "TimeLineNode(Clone)").Select(o => o.GetComponent<TimeLineNodeItem>().text.text).ToArray();
    static TileGroundData GroundData(int x, int y) => Scene.Tile(x, y)._TileGroundData;
    static EventData EventOf(T t) => Events.GetEventData(t);
    static MonsterView ViewOf(MonsterData m) => Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(m);
    /// <summary>
    /// Finds the public check by name; for example, IslandEventType.Hotel gives isHotelReady. A
    /// type with no such method makes GetMethod return null, and Invoke then throws a
    /// NullReferenceException.
    /// </summary>
    static bool Ready(T t) => (bool)typeof(EventManager).GetMethod("is" + t + "Ready").Invoke(Events, null);

    // Preconditions only: the private fields the ready checks read.
    static void Set(string field, object value) =>
        typeof(EventManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Events, value);
    /// <summary>
    /// Writes the per-offer cooldown field; for example, Cool(T.Ape, 0) sets _ApeCooldown to 0.
    /// </summary>
    static void Cool(T t, int ticks) => Set("_" + t + "Cooldown", ticks);

    // Gameplay on a soaked island where every offer's own condition holds; ticks held.
    static void Wet()
    {
        Scene.Gameplay();
        foreach (TileGround t in Scene.Player.GetAllTileGround())
        {
            // 2499 is one short of 2500. MapActionTests shows that this value lies in the top
            // water rank for the tile it checks.
            t._TileGroundData._Water = 2499;
            t.SetGroundWaterDirty();
        }
        // Runs 1.6 s with updates live, a little over the 1.5 s timer used later as one tick, then
        // pauses them. From then on, ticks happen only when a test calls UpdateEvent or unpauses.
        Scene.Run(1.6f);
        Scene.Player.setPauseUpdate(true);
        // Food on (3,3) and three creatures on (12,3) meet conditions that
        // EachReadyCheckWantsItsOwnCondition takes away again; with only two creatures on (12,3),
        // the hunter offer is not ready.
        GroundData(3, 3)._Food = 500;
        for (int i = 1; i <= 3; i++)
            GroundData(12, 3)._monsters.Add(MonsterData.CreateWithID(i, Scene.Tile(12, 3)));
    }

    // Only this offer off cooldown; the next refresh rolls its ship.
    static void OnlyReady(T type)
    {
        // Interval 0 and cooldown 0 for the chosen type, with 99999 for the rest, leave one
        // candidate, so the refresh forced by the dirty flag must roll that type's ship.
        Set("_EventInterval", 0);
        foreach (T t in Types)
            Cool(t, t == type ? 0 : 99999);
        View.isEventViewDirty = true;
        Scene.Run(0.05f);
        Assert.Equal(type, View._CurrentEventShip);
    }

    [Fact]
    public void EachOfferAcceptedStartsThereRunsItsCourseAndItsViewsComeAndGo()
    {
        Wet();
        Assert.Equal(0, Events.GetHotelDiamond());
        AudioManager audio = Singleton<AudioManager>.Instance;
        var timeline = Singleton<TimeLineManager>.Instance.timeLineDic;
        for (int i = 0; i < 6; i++)
        {
            // Clearing the clip first makes the next assert prove that this offer set the ship
            // sound, rather than it being left over from the previous offer.
            audio.EffectSoundSource.clip = null;
            OnlyReady(Types[i]);
            Assert.Same(audio.ShipSound, audio.EffectSoundSource.clip);
            int entries = timeline.Count;
            // Alternating which ship is tapped shows that either ship object opens the popup of
            // the offer on show; the asked text always follows Types[i].
            Scene.Do(i % 2 == 0 ? "tap TourGroupShip" : "tap HotelShip");
            Assert.Equal(Scene.Text(Asks[i]), PopUp.content.text);
            Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
            EventData e = EventOf(Types[i]);
            Scene.Run(2.1f);
            // After 2.1 s the camera must stand over the offer's tile. A squared distance in x and
            // y below 1e-4 means within 0.01 units; z is ignored.
            Vector3 d = Scene.Tile(e.Coordinate_x, e.Coordinate_y).transform.position - Camera.main.transform.position;
            Assert.True(d.x * d.x + d.y * d.y < 1e-4f);
            // Only the first three accepted offers (TourGroup, Hotel and Ape) add a timeline
            // entry.
            Assert.Equal(entries + (i < 3 ? 1 : 0), timeline.Count);
        }
        // Expects one object each for the hotel, the lake experiment and the hunter camp; because
        // of the integer division, the tourist check passes for five to nine tourist objects.
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Count("Hotel"), Count("LakeExperiment"), Count("HunterCamp"), Count("Tourist") / 5 });
        Assert.All(Scene.Player.GetTileAreaByCoordinate(17, 3, 2), t => Assert.True(t.HasEffect(TileGroundEffectType.Hotel)));
        Assert.Equal((999, 5 + 10), (GroundData(9, 4)._Water, Scene.Data.GameCoin));
        // The ape offer leaves a creature with EventManager.APE_ID on (3,3), and that creature
        // must have a view until it dies below.
        MonsterData ape = Scene.Tile(3, 3).GetMonsterData().Single(m => m._MonsterID == EventManager.APE_ID);
        Assert.NotNull(ViewOf(ape));

        // The ape leaves, the hunters' second hunt takes all by the camp, the reserve refills, the
        // lake experiment and the tour group (in growing rings) pollute.
        EventOf(T.MonsterHunter)._Ticks = 115799;
        // The reserve starts at 57600 ticks and its tile is drained to 0, so the 999 asserted
        // after the single tick shows the refill happened.
        EventOf(T.NatureReserve)._Ticks = 57600;
        GroundData(9, 4)._Water = 0;
        ape.Die();
        Scene.Data.GameUpdateTimer = 1.5f; // one tick
        // Unpausing for 0.03 s with the timer preset to 1.5 s lets one tick run. Pausing again
        // right after keeps later ticks under the test's control.
        Scene.Player.setPauseUpdate(false);
        Scene.Run(0.03f);
        Scene.Player.setPauseUpdate(true);
        Assert.All(Scene.Tile(12, 3).GetMonsterData(), m => Assert.True(m.isDead()));
        Assert.Equal(999, GroundData(9, 4)._Water);
        Assert.False(Scene.Tile(3, 3).HasEffect(TileGroundEffectType.Ape));
        Assert.All(Singleton<GlobalDefine>.Instance._River1, t => Assert.True(t._TileGroundData._Toxic > 0));
        EventData tour = EventOf(T.TourGroup);
        var toxic = Scene.Player.GetAllTileGround().ToDictionary(t => t, t => t._TileGroundData._Toxic);
        // Four updates at ticks 0, 14399, 28799 and 43199 give the tour group four pollution
        // steps, measured against the snapshot taken just before.
        foreach (int k in new[] { 0, 14399, 28799, 43199 })
        {
            tour._Ticks = k;
            Events.UpdateEvent();
        }
        // Each tile must gain max(0, 4 − distance) toxicity from the tour's tile over the four
        // steps. For example, the tour's own tile gains 4, a neighbour gains 3, distance 3 gains
        // 1, and distance 4 or more gains nothing.
        Assert.All(toxic.Keys, t => Assert.Equal(toxic[t] + Math.Max(0, 4 - Singleton<GlobalDefine>.Instance.DistanceOfTile(
            t._CoorX, t._CoorY, tour.Coordinate_x, tour.Coordinate_y)), t._TileGroundData._Toxic));

        // Tour and lake go to 43200 and the hunters to 172799. Two UpdateEvent calls end all
        // three, leaving only Hotel then NatureReserve, with the tourist, lake and camp objects
        // and the ape's view gone.
        tour._Ticks = EventOf(T.LakeExperiment)._Ticks = 43200;
        EventOf(T.MonsterHunter)._Ticks = 172799;
        Events.UpdateEvent();
        Events.UpdateEvent();
        Scene.Run(0.1f);
        Assert.Equal(new[] { T.Hotel, T.NatureReserve }, Events._EventDataList.Select(x => x._Type));
        Assert.Equal(0, Count("Tourist") + Count("LakeExperiment") + Count("HunterCamp"));
        Assert.Null(ViewOf(ape));

        // The hotel's tap collects a diamond per 7200 ticks, a day's eight at most, and keeps the rest.
        int coins = Scene.Data.GameCoin;
        // Each tuple is (ticks held, diamonds paid, ticks left). 15000 = 2 × 7200 + 600, so it
        // pays 2 and keeps 600. 100000 holds 13 full periods with 6400 over; the pay is capped at
        // 8 and only the 6400 remains, so the five extra periods are lost. 7199 pays nothing and
        // keeps all.
        foreach ((int ticks, int pay, int left) in new[] { (7199, 0, 7199), (15000, 2, 600), (100000, 8, 6400) })
        {
            EventOf(T.Hotel)._Ticks = ticks;
            Assert.Equal(pay, Events.CurrentHotelDiamond());
            Scene.Do("tap Hotel");
            // coins += pay updates the running total inside the tuple, so each round compares
            // against the sum of all payouts so far.
            Assert.Equal((coins += pay, left), (Scene.Data.GameCoin, EventOf(T.Hotel)._Ticks));
        }
        Scene.NoErrors();
    }

    [Fact]
    public void NoSetsThatOffersCooldownAndTheSharedIntervalWhichCountDownATickAtATime()
    {
        Wet();
        // The ticks each declined offer waits before it is ready again, parallel to Types; for
        // example, TourGroup waits 56700 and Hotel waits 350000.
        int[] due = { 56700, 350000, 150000, 200000, 150000, 100000 };
        for (int i = 0; i < 6; i++)
        {
            OnlyReady(Types[i]);
            Scene.Do("tap HotelShip");
            Scene.Do("call TextPopUp TextPopUp.noActionFunc");
            // Declining starts no event.
            Assert.Empty(Events._EventDataList);
            // Freeing the other five offers' cooldowns leaves only the declined offer's own
            // cooldown and the shared interval to hold anything back.
            foreach (T t in Types.Except(new[] { Types[i] }))
                Cool(t, 0);
            // A second offer watches the shared interval. NatureReserve does this, except when it
            // is the declined one (i == 3), where Hotel is used instead.
            T other = i == 3 ? T.Hotel : T.NatureReserve;
            for (int k = 0; k <= due[i]; k++)
            {
                // Each check runs before the k-th update. After declining TourGroup, the other
                // offer is ready at once. For every other type, it is not ready after 57599
                // updates and is ready after 57600.
                if (k == 0 || k == 57599 || k == 57600)
                    Assert.Equal(i == 0 || k == 57600, Ready(other));
                // The declined offer turns ready exactly after due[i] updates: false at due[i] −
                // 1, true at due[i].
                if (k >= due[i] - 1)
                    Assert.Equal(k == due[i], Ready(Types[i]));
                Events.UpdateEvent();
            }
        }
        // A ship whose offer lapsed is replaced.
        OnlyReady(T.Hotel);
        // With the Hotel ship showing, its cooldown is put back to 5 and NatureReserve is freed.
        // Tapping the lapsed ship then opens no popup, and the next refresh rolls NatureReserve
        // instead.
        Cool(T.Hotel, 5);
        Cool(T.NatureReserve, 0);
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
        // After food 50 is put on the lake tile (12,6) of the soaked island, the refresh must
        // unlock the sun, show talk 2045 and show the lake shadow.
        GroundData(12, 6)._Food = 50;
        View.isEventViewDirty = true;
        Scene.Run(0.05f);
        Text talk = Scene.Ui<UICloudTalkDialog>(UITAG.CloudTalk).talkText;
        Assert.Equal((true, Scene.Text(2045), true), (Scene.Data.SunAvailable, talk.text, View.LakeMonsterShadow.activeSelf));
        Scene.Do("tap LakeMonsterShadow");
        // Tapping the shadow hides it, switches the talk to 2044, and queues creature 15 with the
        // lake tile as its parent.
        Assert.Equal((false, Scene.Text(2044), true), (View.LakeMonsterShadow.activeSelf, talk.text, Scene.Data.IsLakeMonsterAvailable));
        Assert.Equal((15, Scene.Tile(12, 6)), (Scene.Data.NextMonsterData._MonsterID, Scene.Data.NextMonsterData._Parent));
        Scene.NoErrors();
    }

    [Fact]
    public void TheCargoShipOffersEnergyForAnAdSuperOnceADayWhileItsStockLastsAndRefills()
    {
        Scene.Gameplay();
        Scene.Player.setPauseUpdate(true);
        int energy = Scene.Data.Energy;
        // Ten yes answers: the first pays 500 energy and the nine after it 100 each, 1400 in all.
        // After the tenth, the ship's Exist flag is down.
        for (int i = 0; i < 10; i++)
        {
            Scene.Do("tap GoodShip");
            Assert.Equal(string.Format(Scene.Text(2036), i == 0 ? 500 : 100), PopUp.content.text);
            Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
            Scene.Run(0.05f);
            Assert.Equal(energy += i == 0 ? 500 : 100, Scene.Data.Energy);
        }
        Assert.False(View._GoodShipAnimator.GetBool("Exist"));
        // With the stock spent, a tap opens nothing and a finished energy ad adds nothing.
        Scene.Do("tap GoodShip");
        Assert.False(PopUp.isOpened());
        View.OnFinishAD(ADRewardType.Energy);
        Assert.Equal(energy, Scene.Data.Energy);

        // The stock refills one at once, then one every 4000 ticks; the super ship comes again the next day.
        Events.UpdateEvent();
        Assert.True(Events.isGoodShipReady() && !Events.isSuperGoodShipReady());
        Set("_SuperGoodShipLastTime", DateTime.Now.AddDays(-1));
        int coins = Scene.Data.GameCoin;
        // Moving the last super ship time a day back makes it ready, and accepting the diamond ad
        // pays 2 coins.
        Assert.True(Events.isSuperGoodShipReady() && Events.OnConsumeAD(ADRewardType.Diamond));
        Assert.Equal(coins + 2, Scene.Data.GameCoin);
        // The good ship was ready after the single update above. After the diamond ad and these
        // 4000 further updates it is not ready, and it is ready again after the 4001st.
        for (int i = 0; i < 4000; i++)
            Events.UpdateEvent();
        Assert.False(Events.isGoodShipReady());
        Events.UpdateEvent();
        Assert.True(Events.isGoodShipReady());
        Scene.NoErrors();
    }

    [Fact]
    public void OnContinueTheTimelineLaysOutTheLastDayAndATapHidesItLoggingTheTimeSpent()
    {
        Scene.Gameplay();
        TimeLineManager manager = Singleton<TimeLineManager>.Instance;
        // Three entries are made at 25, 2 and 1 hours ago. After saving and starting again, only
        // two nodes (6004 and 6005) appear, so the 25-hour-old entry falls outside the span shown.
        manager.add(DateTime.Now.AddHours(-25), TimeLineEvent.MeteorEvent);
        manager.add(DateTime.Now.AddHours(-2), TimeLineEvent.HotelEvent);
        manager.add(DateTime.Now.AddHours(-1), TimeLineEvent.ApeEvent);
        Scene.Player.SaveRecord();
        Scene.Start(true);
        Scene.Run(10);
        TimeLineUIController ui = Scene.Ui<TimeLineUIController>(UITAG.Timeline);
        Assert.True(ui.isOpened());
        Assert.Equal(new[] { Scene.Text(6004), Scene.Text(6005) }, Nodes());
        // By the end of the 10 s run, the end line's fill has reached 1.
        Assert.True(ui.endLine.GetComponent<Image>().fillAmount >= 1f);
        Scene.Do("tap Timeline");
        Assert.False(ui.isOpened());
        Assert.Contains(Scene.Log, l => l.Contains("Timeline/InTimeline"));
        Scene.NoErrors();
    }

    [Fact]
    public void EachReadyCheckWantsItsOwnCondition()
    {
        Wet();
        Set("_EventInterval", 0);
        // With the interval and all cooldowns cleared on the soaked island every check passes; the
        // steps below then take conditions away.
        Array.ForEach(Types, t => Cool(t, 0));
        Assert.All(Types, t => Assert.True(Ready(t)));
        foreach (TileGround t in Scene.Player.GetAllTileGround())
        {
            t._CurrentWaterRank = 0;
            t._TileGroundData._Food = 79;
        }
        // Rank 0 and food 79 everywhere, with (17,3) at rank 79 and (4,0) at 320, fail Hotel,
        // TourGroup and Ape alike. Raising (17,3)'s rank and (3,3)'s food to 80 passes all three,
        // so 79 and 80 bracket the limit.
        Scene.Tile(17, 3)._CurrentWaterRank = 79;
        Scene.Tile(4, 0)._CurrentWaterRank = 320;
        T[] three = { T.Hotel, T.TourGroup, T.Ape };
        Assert.All(three, t => Assert.False(Ready(t)));
        Scene.Tile(17, 3)._CurrentWaterRank = GroundData(3, 3)._Food = 80;
        Assert.All(three, t => Assert.True(Ready(t)));
        // Desert on both (9,7) and (12,6) fails the lake experiment; turning (12,6) back to lake
        // is enough to pass it.
        Scene.Tile(9, 7)._DisplayGroundType = Scene.Tile(12, 6)._DisplayGroundType = GroundType.EGT_Desert_1;
        Assert.False(Ready(T.LakeExperiment));
        Scene.Tile(12, 6)._DisplayGroundType = GroundType.EGT_Lake;
        Assert.True(Ready(T.LakeExperiment));
        TileGroundData camp = GroundData(12, 3), lake = GroundData(9, 7);
        // Two creatures at the camp fail the hunters. After the swap, all three creatures stand on
        // (9,7), which still fails.
        MonsterData one = camp._monsters[0];
        camp._monsters.Remove(one);
        Assert.False(Ready(T.MonsterHunter));
        (camp._monsters, lake._monsters) = (lake._monsters, camp._monsters); // height 5
        lake._monsters.Add(one);
        Assert.False(Ready(T.MonsterHunter));
        // With events disabled, all six checks fail.
        Events.isEventEnable = false;
        Assert.All(Types, t => Assert.False(Ready(t)));
    }

    [Fact]
    public void TheTimelineShowsEachRunOfOneStateAsItsEventsAndItsCommonestGrowth()
    {
        Scene.Gameplay();
        Scene.Player.setPauseUpdate(true);
        var data = Singleton<TimeLineManager>.Instance.timeLineDic = new Dictionary<DateTime, TimeLineData>();
        // Eight entries are made ten minutes apart: four in Newbie state, then four in Gameplay,
        // and ids above 6008 are collected. Newbie collects 6009 and 6010 twice, with 6004 as an
        // event. Gameplay collects 6011 twice and 6009, with 6005 as an event. Each run shows its
        // commonest growth and then its events, giving 6010, 6004, 6011, 6005.
        int[] text = { 6009, 6010, 6010, 6004, 6011, 6005, 6011, 6009 };
        for (int i = 0; i < 8; i++)
            data.Add(DateTime.Now.Date.AddMinutes(10 * i), new TimeLineData
            { icon = "I" + text[i], textId = text[i], isCollect = text[i] > 6008, state = i < 4 ? GameState.EGS_Newbie : GameState.EGS_Gameplay });
        Scene.Do("call UIManager UIManager.onClickTimeLineUI");
        Scene.Run(10);
        Assert.Equal(new[] { 6010, 6004, 6011, 6005 }.Select(Scene.Text), Nodes());
        Scene.NoErrors();
    }

    [Fact]
    public void ALongTimelineScrollsAndOpensAgainFromItsStartStandingStill()
    {
        Scene.Gameplay();
        Scene.Player.setPauseUpdate(true);
        var data = Singleton<TimeLineManager>.Instance.timeLineDic = new Dictionary<DateTime, TimeLineData>();
        // Thirty entries in one state, alternating 6004 and 6005, make the content move left
        // during the 6 s run.
        for (int i = 0; i < 30; i++)
            data.Add(DateTime.Now.Date.AddMinutes(10 * i), new TimeLineData { icon = "I", textId = 6004 + i % 2, state = GameState.EGS_Gameplay });
        Transform content = Scene.Ui<TimeLineUIController>(UITAG.Timeline).scrollViewContent.transform;
        float start = content.localPosition.x;
        Scene.Do("call UIManager UIManager.onClickTimeLineUI");
        Scene.Run(6);
        Assert.True(content.localPosition.x < start);
        Scene.Do("tap Timeline");
        // Closing by a tap and reopening must put the content back at its starting x within 0.2 s.
        Scene.Do("call UIManager UIManager.onClickTimeLineUI");
        Scene.Run(0.2f);
        Assert.Equal(start, content.localPosition.x);
        Scene.NoErrors();
    }
}
