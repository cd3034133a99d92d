/*
 * Runs the island's timed events: each UpdateEvent call is one tick that drops expired events,
 * advances every active event by its type, and counts down the per-type cooldowns, the shared
 * event interval and the ad-reward recharge. Callers first ask an isXReady method, which checks
 * that no event of that type is active, that events are enabled, that cooldowns and usually the
 * interval have run out, and for some types a board condition, then call the matching AddX method
 * to place the record and its tile effects. Events end by setting _Expired, and most set their own
 * cooldown at that moment. Active events and timers are protobuf-serialized fields, so they
 * survive a save.
 */
using UnityEngine;
using System;
using ProtoBuf;

using System.Collections.Generic;

[ProtoContract]
public class EventManager {

    /// <summary>
    /// Active events in insertion order; GetEventData and HasEvent return the first of a type, and
    /// the ready checks keep one per type as long as callers check before adding.
    /// </summary>
    [ProtoMember(10)]
    public List<EventData> _EventDataList = new List<EventData>();
    [ProtoMember(20)]
    private int _TourGroupCooldown = 0;
    /// <summary>
    /// IsRequired makes protobuf-net write this field even when it is 0; otherwise a saved 0 would
    /// be skipped and loading would leave the initializer 115200 in place. The other required
    /// fields below rely on the same rule.
    /// </summary>
    [ProtoMember(30, IsRequired = true)]
    private int _HotelCooldown = 115200;
    [ProtoMember(40, IsRequired = true)]
    private int _ApeCooldown = 115200;
    [ProtoMember(50)]
    private int _GoodShipCooldown;
    /// <summary>
    /// Ad rewards left to claim; a saved 0 must not reload as the initializer 10. UpdateEvent
    /// recharges it one at a time up to 10.
    /// </summary>
    [ProtoMember(51, IsRequired = true)]
    private int _GoodShipCapital = 10;
    /// <summary>
    /// Local time of the last SuperEnergy reward; only its date is compared.
    /// </summary>
    [ProtoMember(52)]
    private DateTime _SuperGoodShipLastTime;
    [ProtoMember(60, IsRequired = true)]
    private int _MonsterHunterCooldown = 215200;
    [ProtoMember(70, IsRequired = true)]
    private int _NatureReserveCooldown = 215200;
    [ProtoMember(80, IsRequired = true)]
    private int _LakeExperimentCooldown = 215200;
    /// <summary>
    /// Shared gate checked by every event ready method except the tour group's; counts down one per
    /// tick and is restarted to 57600 by SetEventInterval.
    /// </summary>
    [ProtoMember(90, IsRequired = true)]
    private int _EventInterval = 57600;

    /// <summary>
    /// Not a ProtoMember, so it is not saved and is true again after loading.
    /// </summary>
    public bool isEventEnable = true;
    public const int APE_ID = 49;
    /// <summary>
    /// Advances every event by one tick and should be called once per game tick. Expired events are
    /// removed in a separate reverse pass first, because removing inside the foreach below would
    /// throw and reverse indexing keeps RemoveAt from skipping an element. An event flagged during
    /// this call stays in the list until the next call.
    /// </summary>
    public void UpdateEvent() {
        for (int i = _EventDataList.Count - 1; i >= 0; i--) {
            if (_EventDataList[i]._Expired ) { 
                _EventDataList.RemoveAt(i);
                Singleton<EventViewManager>.Instance.isEventViewDirty = true;
            }
        }
        foreach (var eventData in _EventDataList) {
           
            switch (eventData._Type) {
                // Spreads toxicity in four waves at ticks 1, 14400, 28800 and 43200 with radius 0
                // to 3, then expires on tick 43201 and starts the tour group cooldown.
                case IslandEventType.TourGroup:
                    eventData._Ticks++;
                    if (eventData._Ticks == 1) {
                        SpreadTourGroupPostion(eventData.Coordinate_x, eventData.Coordinate_y, 0);
                    }
                    else if (eventData._Ticks == 57600 / 4) {
                        SpreadTourGroupPostion(eventData.Coordinate_x, eventData.Coordinate_y, 1);
                    }
                    else if (eventData._Ticks == 57600 / 4 * 2) {
                        SpreadTourGroupPostion(eventData.Coordinate_x, eventData.Coordinate_y, 2);
                    }
                    else if (eventData._Ticks == 57600 / 4 * 3) {
                        SpreadTourGroupPostion(eventData.Coordinate_x, eventData.Coordinate_y, 3);
                    }
                    else if (eventData._Ticks > 57600 / 4 * 3) {
                        eventData._Expired = true;
                        SetTourGroupCooldown();
                    }
                    break;
                // Expires on its third update (ticks go 1, 2, 3); it then ends a hotel or tour
                // group within tile distance 2 of the impact and clears the fire from the radius-2
                // area AddMeteorEvent set alight.
                case IslandEventType.MeteorFire:
                    Debug.Log("meteor" + eventData._Ticks);
                    eventData._Ticks++;
                    if (eventData._Ticks > 2) {
                        eventData._Expired = true;
                        // Only the first hotel and first tour group in the list are tested.
                        EventData hotelData = GetEventData(IslandEventType.Hotel);
                        EventData tourgroupData = GetEventData(IslandEventType.TourGroup);
                        if (hotelData != null) {
                            if ( Singleton<GlobalDefine>.Instance.DistanceOfTile(hotelData.Coordinate_x,hotelData.Coordinate_y,eventData.Coordinate_x,eventData.Coordinate_y) <= 2) {
                                hotelData._Expired = true;
                                Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop,"AfterMeteorite","Resort",0);
                            }
                        }
                        if (tourgroupData != null) {
                            if (Singleton<GlobalDefine>.Instance.DistanceOfTile(tourgroupData.Coordinate_x, tourgroupData.Coordinate_y, eventData.Coordinate_x, eventData.Coordinate_y) <= 2) {
                                tourgroupData._Expired = true;
                                Singleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEventCategory.Shop, "AfterMeteorite", "Tourgroup", 0);
                            }
                        }
                        foreach (TileGround ground in Singleton<Player>.Instance.GetTileAreaByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y, 2)) {
                            ground.RemoveEffect(TileGroundEffectType.Fire);
                        }
                       
                    }
                    break;
                case IslandEventType.Hotel:
                    // Ticks only accumulate; GetHotelDiamond turns them into diamonds, and a hotel
                    // ends only when a meteor lands within distance 2.
                    eventData._Ticks++;
                    break;
                case IslandEventType.Ape:
                    // Has no timer: the event lasts until the ape monster is no longer on its
                    // tile, then clears the Ape effect from that tile and its neighbours and
                    // starts the ape cooldown.
                    TileGround tileGround = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
                    if (!tileGround.HasMonster(APE_ID)) {
                        eventData._Expired = true;
                        List<TileGround> nearGrounds = tileGround.GetNearGrounds();                      
                        foreach (TileGround ground in nearGrounds) {
                            ground.RemoveEffect(TileGroundEffectType.Ape);
                        }
                        tileGround.RemoveEffect(TileGroundEffectType.Ape);
                        SetApeCooldown();                 
                    }
                    break;
                case IslandEventType.NatureReserve:
                    // Each time the count passes 57600 it restarts at 0, so every 57601 ticks the
                    // centre and its neighbours get water 999 and toxicity 0 again; this case has
                    // no expiry branch.
                    eventData._Ticks++;
                    if (eventData._Ticks > 57600) {
                        // Coordinates come from the first NatureReserve in the list rather than
                        // from eventData; with one reserve active both are the same record.
                        EventData natureData = GetEventData(IslandEventType.NatureReserve);
                        TileGround tileGroundNature = Singleton<Player>.Instance.GetTileByCoordinate(natureData.Coordinate_x, natureData.Coordinate_y);
                        tileGroundNature.AddEffect(TileGroundEffectType.Reserve);
                        tileGroundNature._TileGroundData._Water = 999;
                        tileGroundNature._TileGroundData._Toxic = 0;
                        tileGroundNature.SetGroundWaterDirty();
                        foreach (TileGround near in tileGroundNature.GetNearGrounds()) {
                            near._TileGroundData._Water = 999;
                            near._TileGroundData._Toxic = 0;
                            near.SetGroundWaterDirty();
                        }
                        eventData._Ticks = 0;
                    }
                    // Requested on every tick while a reserve is active, not only when values
                    // change.
                    Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
                    //keep water
                    
                    break;
                // Timeline: a coin-flip cull at tick 57600, a full cull at tick 115800, and expiry
                // with cooldown once ticks reach 172800.
                case IslandEventType.MonsterHunter:
                    //monster give half. consider all composed monster. other value +
                    eventData._Ticks++;
                    if (eventData._Ticks >= 57600*3) {
                        eventData._Expired = true;
                        SetMonsterHunterCooldown();
                    }
                    if (eventData._Ticks == 57600) {
                        TileGround tileGroundCenter = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
                        foreach (TileGround near in tileGroundCenter.GetNearGrounds()) {
                            List<MonsterData> monsterList = near.GetMonsterData();
                            for (int i = monsterList.Count-1; i > -1; i--) {
                                if (!monsterList[i].isDead()) {
                                    // Each live monster gets its own flip; a hit kills every
                                    // monster the player owns with that ID, wherever it is, and
                                    // Parameter counts hits rather than deaths. Example: hits on
                                    // IDs 3 and 7 add 2 to Parameter however many monsters share
                                    // those IDs.
                                    if (UnityEngine.Random.value > 0.5f) {
                                        List<MonsterData> list = Singleton<Player>.Instance.GetMonsterDataByID(monsterList[i]._MonsterID);
                                        for (int j = list.Count-1; j > -1; j--) {
                                            list[j].Die();
                                        }
                                        eventData.Parameter++;
                                    }
                                    
                                }
                            }
                        }
                        //center
                        List<MonsterData> monsterListCenter = tileGroundCenter.GetMonsterData();
                        // The centre tile gets the same sweep after its neighbours.
                        for (int i = monsterListCenter.Count-1; i>-1; i--) {
                            if (!monsterListCenter[i].isDead()) {
                                if (UnityEngine.Random.value > 0.5f) {
                                    List<MonsterData> list = Singleton<Player>.Instance.GetMonsterDataByID(monsterListCenter[i]._MonsterID);
                                    for (int j = list.Count-1; j > -1; j--) {
                                        list[j].Die();
                                    }
                                    eventData.Parameter++;
                                }

                            }
                        }
                    }
                    // This second sweep has no coin flip: every live monster on the neighbours and
                    // the centre dies together with all monsters of its ID.
                    if (eventData._Ticks == 115800) {
                        TileGround tileGroundCenter = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
                        foreach (TileGround near in tileGroundCenter.GetNearGrounds()) {
                            List<MonsterData> monsterList = near.GetMonsterData();
                            for (int i = monsterList.Count - 1; i > -1; i--) {
                                if (!monsterList[i].isDead()) {
                                    List<MonsterData> list = Singleton<Player>.Instance.GetMonsterDataByID(monsterList[i]._MonsterID);
                                    for (int j = list.Count-1; j > -1; j--) {
                                        list[j].Die();
                                    }
                                    eventData.Parameter++;


                                }
                            }
                        }
                        //center
                        List<MonsterData> monsterListCenter = tileGroundCenter.GetMonsterData();
                        for (int i = monsterListCenter.Count-1; i > -1; i--) {
                            if (!monsterListCenter[i].isDead()) {
                                List<MonsterData> list = Singleton<Player>.Instance.GetMonsterDataByID(monsterListCenter[i]._MonsterID);
                                for (int j = list.Count-1; j > -1; j--) {
                                    list[j].Die();
                                }
                                eventData.Parameter++;

                            }
                        }
                    }
                    break;
                // The river list follows the coordinates, (9,7) to _River1, (12,6) to _River2 and
                // anything else to _River1; each of its tiles gains 1 toxicity at ticks 1, 14400,
                // 28800 and 43200, and the event expires on tick 43201.
                case IslandEventType.LakeExperiment:
                    eventData._Ticks++;
                    List<TileGround> lake = null;
                    if (eventData.Coordinate_x == 9 && eventData.Coordinate_y == 7) {
                        lake = Singleton<GlobalDefine>.Instance._River1;
                    }
                    else if (eventData.Coordinate_x == 12 && eventData.Coordinate_y == 6) {
                        lake = Singleton<GlobalDefine>.Instance._River2;
                    }
                    else {
                        lake = Singleton<GlobalDefine>.Instance._River1;
                    }
                    if (eventData._Ticks == 1) {
                        foreach (TileGround ground in lake) {
                            ground._TileGroundData._Toxic++;
                            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
                        }
                    }
                    else if (eventData._Ticks == 57600 / 4) {
                        foreach (TileGround ground in lake) {
                            ground._TileGroundData._Toxic++;
                            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
                        }
                    }
                    else if (eventData._Ticks == 57600 / 4 * 2) {
                        foreach (TileGround ground in lake) {
                            ground._TileGroundData._Toxic++;
                            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
                        }
                    }
                    else if (eventData._Ticks == 57600 / 4 * 3) {
                        foreach (TileGround ground in lake) {
                            ground._TileGroundData._Toxic++;
                            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
                        }
                    }
                    else if (eventData._Ticks > 57600 / 4 * 3) {
                        eventData._Expired = true;
                        SetLakeExperimentCooldown();
                    }
                    break;
                default:
                    break;
            }
        }
        // Cooldowns count down after the events run, so one set earlier in this call is already
        // one lower when UpdateEvent returns; each stops at 0.
        if (_TourGroupCooldown > 0) { _TourGroupCooldown--; }
        if (_HotelCooldown > 0) { _HotelCooldown--; }
        if (_ApeCooldown > 0) { _ApeCooldown--; }
        if (_MonsterHunterCooldown > 0) { _MonsterHunterCooldown--; }
        if (_LakeExperimentCooldown > 0) { _LakeExperimentCooldown--; }
        if (_NatureReserveCooldown > 0) { _NatureReserveCooldown--; }
        // When the cooldown is 0 and capital is under 10, one reward is added and the cooldown
        // restarts at 4000. Example: capital 8 becomes 9 on one call, the next 4000 calls bring
        // the cooldown to 0, and the call after that makes 10, where recharging stops.
        if (_GoodShipCooldown > 0) { _GoodShipCooldown--; }
        else { if (_GoodShipCapital < 10) {
                _GoodShipCapital++;
                _GoodShipCooldown = 4000; }
        }
        if (_EventInterval > 0) { _EventInterval--; }
    }
    /// <summary>
    /// The setters replace the remaining count rather than adding to it.
    /// </summary>
    public void SetTourGroupCooldown() {
        _TourGroupCooldown = 56700;
    }
    public void SetHotelCooldown() {
        _HotelCooldown = 350000;
    }
    public void SetApeCooldown() {
        _ApeCooldown = 150000;
    }
    public void SetNatureReserveCooldown() {
        _NatureReserveCooldown = 200000;
    }
    public void SetMonsterHunterCooldown() {
        _MonsterHunterCooldown = 100000;
    }
    public void SetLakeExperimentCooldown() {
        _LakeExperimentCooldown = 150000;
    }
    /// <summary>
    /// Restarts the gate that blocks every event ready check except the tour group's.
    /// </summary>
    public void SetEventInterval() {
        _EventInterval = 57600;
    }
    /// <summary>
    /// Adds 1 toxicity to each tile GetTileAreaByCoordinate returns for this radius and asks for a
    /// toxic-effect refresh.
    /// </summary>
    void SpreadTourGroupPostion(int x,int y,int distance) {
        List<TileGround> grounds = Singleton<Player>.Instance.GetTileAreaByCoordinate(x, y, distance);
        foreach (var ground in grounds) {
            ground._TileGroundData._Toxic ++;
            Singleton<ToxicEffectControl>.Instance.SetToxicEffectDirty();
        }
    }

    //report
    public bool isTourGroupReady() {
        // Ignores _EventInterval. Ready when no tour group is active, events are enabled,
        // _CurrentWaterRank summed over the whole board reaches 400 and the cooldown has run out.
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.TourGroup) { return false; }
        }
        if (!isEventEnable) { return false; }
        int value = 0;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            value += tileGround._CurrentWaterRank;
        }
        if (value < 400) { return false; }
        return _TourGroupCooldown <= 0;
    }
    /// <summary>
    /// Places the group on the tile with the most water among heights 1 to 7, skipping area tags
    /// 5001, 4001 and 3001; the strict greater-than keeps the first of a tie, and a board with no
    /// such tile above 0 water falls back to (11,6). It neither checks readiness nor sets the
    /// cooldown, which starts when the group expires.
    /// </summary>
    public EventData AddTourGroupEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.TourGroup;
        int value = 0;
        TileGround coorTileGround = null;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            if (tileGround._TileGroundData._Water > value && tileGround._Height <= 7 && tileGround._Height >= 1) {
                if (tileGround._AreaTag == 5001 || tileGround._AreaTag == 4001 || tileGround._AreaTag == 3001) { continue; }
                coorTileGround = tileGround;
                value = tileGround._TileGroundData._Water;
            }
        }
        if (coorTileGround != null) { eventData.Coordinate_x = coorTileGround._CoorX; eventData.Coordinate_y = coorTileGround._CoorY; 
        }else {
            eventData.Coordinate_x = 11; eventData.Coordinate_y = 6;
        }
        _EventDataList.Add(eventData);
        // The reward and the achievement count are granted on arrival, not on completion.
        Singleton<Player>.Instance.gainGameCoin(Singleton<GlobalDefine>.Instance.DiamondPerTourGroupShip);
        Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.TourGuide] ++;
        Singleton<Player>.Instance.achievementChecker(AchievementCounter.TourGuide);
        return eventData;
    }



    /// <summary>
    /// The board condition is the water ranks summed over the radius-2 area around the fixed hotel
    /// site (17,3) reaching 80.
    /// </summary>
    public bool isHotelReady() {
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.Hotel) { return false; }
        }
        if (_EventInterval > 0) { return false; }
        if (!isEventEnable) { return false; }
        int value = 0;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetTileAreaByCoordinate(17, 3, 2)) {
            value += tileGround._CurrentWaterRank;
        }
        if (value < 80) { return false;  }
        return _HotelCooldown <= 0;
    }
    /// <summary>
    /// Earnings so far without collecting: ticks divided by the ticks per diamond (57600 /
    /// DiamondPerDayByHotel in integer division), capped at DiamondPerDayByHotel. Example: with 8
    /// per day a diamond takes 7200 ticks, so 20000 ticks shows 2.
    /// </summary>
    public int CurrentHotelDiamond() {
        EventData hotelData = GetEventData(IslandEventType.Hotel);
        if (hotelData == null) { return 0; }
        int value = hotelData._Ticks / (57600 / Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel);
        if (value > Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel) { value = Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel; }
        return value;
    }
    /// <summary>
    /// Pays out the same figure and keeps only the remainder ticks. Example with 8 per day: 20000
    /// ticks pays 2 and leaves 5600; 100000 ticks earns 13, pays the capped 8 and leaves 6400, so
    /// the other 5 are lost.
    /// </summary>
    public int GetHotelDiamond() {
        EventData hotelData = GetEventData(IslandEventType.Hotel);
        if (hotelData == null) { return 0; }
        int value = hotelData._Ticks / (57600 / Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel);
        if (value > Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel) { value = Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel; }
        if (value <= 0) { return 0; }
        Singleton<Player>.Instance.gainGameCoin(value);
        hotelData._Ticks = hotelData._Ticks % (57600/ Singleton<GlobalDefine>.Instance.DiamondPerDayByHotel);
        return value;
    }

    /// <summary>
    /// Marks the radius-2 area around (17,3), the same area isHotelReady measures, with the Hotel
    /// effect; AddApeEvent skips tiles carrying it.
    /// </summary>
    public EventData AddHotelEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.Hotel;
        eventData.Coordinate_x = 17;
        eventData.Coordinate_y = 3;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetTileAreaByCoordinate(17, 3, 2)) {
            tileGround.AddEffect(TileGroundEffectType.Hotel);
        }
        _EventDataList.Add(eventData);
        Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.Chairman]++;
        Singleton<Player>.Instance.achievementChecker(AchievementCounter.Chairman);
        return eventData;
    }
    /// <summary>
    /// Returns the first event of the type, or null when none is active.
    /// </summary>
    public EventData GetEventData(IslandEventType type) {
        foreach (EventData data in _EventDataList) {
            if (type == data._Type) { return data; }
        }
        return null;
    }
    /// <summary>
    /// Destroys the ground and sets fire on the radius-2 area at once; UpdateEvent clears the fire
    /// three updates later. Monsters within 4 world units of the impact tile's position are then
    /// killed, each counting toward The_Executioner.
    /// </summary>
    public void AddMeteorEvent(int x, int y) {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.MeteorFire;
        eventData.Coordinate_x = x;
        eventData.Coordinate_y = y;
        _EventDataList.Add(eventData);
        foreach (TileGround ground in Singleton<Player>.Instance.GetTileAreaByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y, 2)) {
            ground.DestroyGround();
            ground.AddEffect(TileGroundEffectType.Fire);
        }
        TileGround tile = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
        List<MonsterView> list = Singleton<MonsterViewManager>.Instance.MonsterOnArea(new Vector2(tile.transform.position.x, tile.transform.position.y), 4f);
        foreach(MonsterView m in list) {
            // Creatures already killed with their ground above were counted there.
            if (m._monsterData.isDead()) continue;
            m._monsterData.Die();
            Singleton<Player>.Instance._playerData.AchievementCounter[(int)AchievementCounter.The_Executioner]++;
            Singleton<Player>.Instance.achievementChecker(AchievementCounter.The_Executioner);
        }
    }

    /// <summary>
    /// Zeroes only the tour group, hotel and ape cooldowns and the shared interval; the other
    /// cooldowns and the ad recharge are left as they are.
    /// </summary>
    public void ResetCountdwon() {
       
        _TourGroupCooldown = 0;
        _HotelCooldown = 0;
        _ApeCooldown = 0;
        _EventInterval = 0;
    }


    //ape
    public bool isApeReady() {
        // The condition is the largest food value on any single tile, not a sum, reaching 80.
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.Ape) { return false; }
        }
        if (_EventInterval > 0) { return false; }
        if (!isEventEnable) { return false; }
        int value = 0;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            if ( value < tileGround._TileGroundData._Food) { value = tileGround._TileGroundData._Food;}
        }
        if (value < 80) {  return false; }
        return _ApeCooldown <= 0;
    }
    /// <summary>
    /// Chooses the highest-food tile at height 3, 4, 6 or 7, outside the excluded area tags and
    /// hotel tiles, keeping the first of a tie and falling back to (12,6). The ape spawned there
    /// ends the event in UpdateEvent once it is gone.
    /// </summary>
    public EventData AddApeEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.Ape;

        int value = 0;
        TileGround coorTileGround = null;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            if (tileGround._TileGroundData._Food > value && tileGround._Height <= 7 && tileGround._Height >= 3 && tileGround._Height != 5) {
                if (tileGround._AreaTag == 5001 || tileGround._AreaTag == 4001 || tileGround._AreaTag == 3001) { continue; }
                if (tileGround.HasEffect(TileGroundEffectType.Hotel)) { continue; }
                coorTileGround = tileGround;
                value = tileGround._TileGroundData._Food;
            }
        }
        if (coorTileGround != null) {
            eventData.Coordinate_x = coorTileGround._CoorX; eventData.Coordinate_y = coorTileGround._CoorY;
        }
        else {
            eventData.Coordinate_x = 12; eventData.Coordinate_y = 6;
            coorTileGround = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);
        }

        // The ape goes straight into the tile's monster list; the dirty flag below makes it
        // appear.
        MonsterData monsterData = MonsterData.CreateWithID(APE_ID, coorTileGround);
        coorTileGround._TileGroundData._monsters.Add(monsterData);

        foreach (TileGround ground in Singleton<Player>.Instance.GetTileAreaByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y, 1)) {
            ground.AddEffect(TileGroundEffectType.Ape);
        }
        coorTileGround.AddEffect(TileGroundEffectType.Ape);
        //force refresh
        Singleton<MonsterViewManager>.Instance.SetMonsterViewDirty();

        _EventDataList.Add(eventData);
        return eventData;
    }

    /// <summary>
    /// Ordinary ad rewards need the ad manager initialised and at least one capital left.
    /// </summary>
    public bool isGoodShipReady() {
        if (!Singleton<ADManager>.Instance.isInitialized()) { return false; }
        return _GoodShipCapital > 0;
    }
    /// <summary>
    /// One super reward per local day, without checking the ad manager; an unset
    /// _SuperGoodShipLastTime holds the default DateTime, whose date never equals today's.
    /// </summary>
    public bool isSuperGoodShipReady() {
        if (_GoodShipCapital <= 0) { return false; }
        if (_SuperGoodShipLastTime.Date == DateTime.Now.Date) { return false; }
        
        return true;
    }
    /// <summary>
    /// Spends one capital for any reward type, unknown ones included, and returns false with no
    /// reward when none is left. Energy tables are indexed by WindmillLevel - 1, so level 1 reads
    /// element 0.
    /// </summary>
    public bool OnConsumeAD(ADRewardType type) {
        if (_GoodShipCapital <= 0) { return false; }
        _GoodShipCapital--;
        switch (type) {
            case ADRewardType.Diamond:
                Singleton<Player>.Instance.gainGameCoin(Singleton<GlobalDefine>.Instance.DiamondPerADReward);
                break;
            case ADRewardType.Energy:
                Singleton<Player>.Instance.gainEnergy(Singleton<GlobalDefine>.Instance.EnergyPerADReward[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
                break;
            case ADRewardType.SuperEnergy:
                Singleton<Player>.Instance.gainEnergy(Singleton<GlobalDefine>.Instance.EnergyPerSuperGoodShip[Singleton<Player>.Instance._playerData.WindmillLevel - 1]);
                _SuperGoodShipLastTime = DateTime.Now;
                break;
            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// Needs a tile at height 7 or lower, other than 5, holding more than two monsters, plus the
    /// interval, enabled and cooldown checks.
    /// </summary>
    public bool isMonsterHunterReady() {
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.MonsterHunter) { return false; }
        }
        TileGround coorTileGround = null;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            if (tileGround._TileGroundData._monsters.Count > 2 && tileGround._Height <= 7 && tileGround._Height != 5) {
                coorTileGround = tileGround;
                break;
                }
        }
        if (coorTileGround == null) { return false; }
        if (_EventInterval > 0) { return false; }
        if (!isEventEnable) { return false; }
        return _MonsterHunterCooldown <= 0;
    }
    /// <summary>
    /// Takes the first tile in board order with more than one monster and the same height rules, so
    /// it can land on an earlier tile than the one that satisfied isMonsterHunterReady; with none
    /// it uses (8,4).
    /// </summary>
    public EventData AddMonsterHunterEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.MonsterHunter;
        TileGround coorTileGround = null;
        foreach (TileGround tileGround in Singleton<Player>.Instance.GetAllTileGround()) {
            if (tileGround._TileGroundData._monsters.Count > 1 && tileGround._Height <= 7 && tileGround._Height != 5) {
                coorTileGround = tileGround;
                break;
            }
        }
        if (coorTileGround!= null) {
            eventData.Coordinate_x = coorTileGround._CoorX; eventData.Coordinate_y = coorTileGround._CoorY;
        }
        else {
            eventData.Coordinate_x = 8; eventData.Coordinate_y = 4;
        }
        _EventDataList.Add(eventData);
        return eventData;
    }

    /// <summary>
    /// No board condition, only the active, interval, enabled and cooldown checks.
    /// </summary>
    public bool isNatureReserveReady() {
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.NatureReserve) { return false; }
        }
        if (_EventInterval > 0) { return false; }
        if (!isEventEnable) { return false; }
        return _NatureReserveCooldown <= 0;
    }
    /// <summary>
    /// Always sits at (9,4); the centre and its neighbours get the Reserve effect and water 999,
    /// which UpdateEvent reapplies with toxicity 0 every 57601 ticks.
    /// </summary>
    public EventData AddNatureReserveEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.NatureReserve;
        TileGround coorTileGround = null;
        eventData.Coordinate_x = 9; eventData.Coordinate_y = 4;
        coorTileGround = Singleton<Player>.Instance.GetTileByCoordinate(eventData.Coordinate_x, eventData.Coordinate_y);

        coorTileGround.AddEffect(TileGroundEffectType.Reserve);
        coorTileGround._TileGroundData._Water = 999;
        coorTileGround.SetGroundWaterDirty();
        foreach (TileGround near in coorTileGround.GetNearGrounds()) {
            near.AddEffect(TileGroundEffectType.Reserve);
            near._TileGroundData._Water = 999;
            near.SetGroundWaterDirty();
        }
        
        _EventDataList.Add(eventData);
        return eventData;
    }

    /// <summary>
    /// Ready when either fixed lake tile, (9,7) or (12,6), currently displays as a lake.
    /// </summary>
    public bool isLakeExperimentReady() {
        foreach (EventData eventData in _EventDataList) {
            if (eventData._Type == IslandEventType.LakeExperiment) { return false; }
        }
        if (_EventInterval > 0) { return false; }
        if (!isEventEnable) { return false; }
        TileGround lake1 = Singleton<Player>.Instance.GetTileByCoordinate(9,7);
        TileGround lake2 = Singleton<Player>.Instance.GetTileByCoordinate(12,6);
        if (lake1._DisplayGroundType != GroundType.EGT_Lake && lake2._DisplayGroundType != GroundType.EGT_Lake) {
            return false;
        }
        return _LakeExperimentCooldown <= 0;
    }
    /// <summary>
    /// Prefers (9,7) when it is a lake, otherwise (12,6) whether or not that is one; the
    /// coordinates choose the river UpdateEvent poisons. The diamond reward is paid at the start.
    /// </summary>
    public EventData AddLakeExperimentEvent() {
        EventData eventData = new EventData();
        eventData._Type = IslandEventType.LakeExperiment;
        TileGround lake1 = Singleton<Player>.Instance.GetTileByCoordinate(9, 7);
        TileGround lake2 = Singleton<Player>.Instance.GetTileByCoordinate(12, 6);
        if (lake1._DisplayGroundType == GroundType.EGT_Lake) {
            eventData.Coordinate_x = 9;
            eventData.Coordinate_y = 7;

        }else if (lake2._DisplayGroundType == GroundType.EGT_Lake) {
            eventData.Coordinate_x = 12;
            eventData.Coordinate_y = 6;
        }else {
            eventData.Coordinate_x = 12;
            eventData.Coordinate_y = 6;
        }
        Singleton<Player>.Instance.gainGameCoin(Singleton<GlobalDefine>.Instance.DiamondPerLakeExperiment);
        _EventDataList.Add(eventData);
        return eventData;
    }

    /// <summary>
    /// Same scan as GetEventData, returning whether a match exists.
    /// </summary>
    public bool HasEvent(IslandEventType type) {
        foreach (EventData data in _EventDataList) {
            if (type == data._Type) { 
                return true; 
            }
        }
        return false;
    }
}
