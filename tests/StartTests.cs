/*
 * Tests start-up and saving: a new game going through sign-in, the restore offer and the opening;
 * a continued game credited for time away, capped at a day; a cloud save restored after the local
 * prefs are gone; saves made each minute, on pause and on coin gains; and a round trip of many
 * saved values. A test builds its save in one Scene, then Scene.Start(keepSave: true) rebuilds the
 * program on the same folder. EditSave rewrites the stored save between runs to fake the time that
 * has passed.
 */
using System;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameGoesFromSignInThroughTheRestoreOfferAndOpeningToTheTutorial()
    {
        Scene.Start();
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Auth, Scene.Game.CurrentGameState);
        Assert.True(Social.localUser.authenticated);
        Assert.True(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());
        Scene.Do("call TextPopUp TextPopUp.OnClickBackground");
        // Tapping the background does not dismiss the restore offer; only its answers do.
        Assert.True(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());

        Scene.Do("call TextPopUp TextPopUp.noActionFunc");
        Scene.Run(0.5f);
        Assert.Equal(GameState.EGS_Opening, Scene.Game.CurrentGameState);
        // Declining the offer starts the opening and records an analytics screen hit for it.
        Assert.Contains("screen Opening", GoogleAnalyticsV4.Hits);
        Scene.Do("tap Tile_4_0");
        // Tapping a tile during the opening does not count toward the Gardener achievement.
        Assert.Equal(0, Scene.Data.AchievementCounter[(int)AchievementCounter.Gardener]);

        Scene.Run(11);
        Assert.Equal(GameState.EGS_Newbie, Scene.Game.CurrentGameState);
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        // After the opening the tutorial begins with no control mode, and the opening object is
        // released.
        Assert.Null(Scene.Game.OpeningObject);
        Scene.NoErrors();
    }

    [Fact]
    public void ContinueCreditsAtMostADayOfflineClosesLoadingAfterTheTicksAndCountsTheStreak()
    {
        Scene.Gameplay();
        Scene.Data.Energy = 1000;
        // Game time three days back and last login one day back set up both the offline cap and a
        // streak extended by one day.
        Scene.Data.GameTime = DateTime.Now.AddDays(-3);
        Scene.Data.lastLoginTime = DateTime.Now.AddDays(-1);
        Scene.Data.continousLoginDays = 3;
        Scene.Data.GameUpdateTimer = 0;
        // The save is made through the console command, so the restart reads these exact values.
        Scene.Do("call Player Player.SaveRecord");

        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Load, Scene.Game.CurrentGameState);
        Assert.True(Singleton<UIManager>.Instance.isLoadingOpened());
        // A local save exists, so the restart shows the loading screen instead of the restore
        // offer.
        Assert.False(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());

        // The 22 seconds let the catch-up ticks finish and the loading screen close.
        Scene.Run(22);
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Assert.False(Singleton<UIManager>.Instance.isLoadingOpened());
        // one energy a tick at level 1: 24 h are 57600 ticks (three days would be 172800), plus the 23 s run
        Assert.InRange(Scene.Data.Energy - 1000, 57600, 57616);
        Assert.True(Scene.Ui<TimeLineUIController>(UITAG.Timeline).isOpened());
        // Logging in a day after the last login extends the streak from 3 to 4, and Public_Servant
        // follows it.
        Assert.Equal(4, Scene.Data.continousLoginDays);
        Assert.Equal(4, Scene.Data.AchievementCounter[(int)AchievementCounter.Public_Servant]);
        Scene.NoErrors();
    }

    [Fact]
    public void AFreshInstallRestoresTheCloudSaveWhenThePlayerSaysYes()
    {
        Scene.Gameplay();
        Scene.Player.gainGameCoin(7);
        Scene.Run(0.1f);
        // Deleting PlayerPrefs.json makes the restart start without a local save, as a fresh
        // install does, while the folder still holds the cloud copy.
        File.Delete(Path.Combine(Scene.Dir, "PlayerPrefs.json"));

        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Auth, Scene.Game.CurrentGameState);
        Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
        // Answering yes loads the cloud save and goes straight to play, skipping the opening.
        Scene.Run(4);
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Assert.Equal(7, Scene.Data.GameCoin);
        Assert.Null(Scene.Game.OpeningObject);
        Scene.NoErrors();
    }

    [Fact]
    public void SavesOnTheMinutePauseAndCoinsToPrefsAndCloudAndARestartGoesOn()
    {
        Scene.Gameplay();
        string cloud = Path.Combine(Scene.Dir, "cloud", "SaveData");
        // Nothing is saved before the first minute; after 61 seconds the prefs and the cloud file
        // hold the same text.
        Assert.False(PlayerPrefs.HasKey("Save"));
        Scene.Run(61);
        Assert.Equal(PlayerPrefs.GetString("Save"), File.ReadAllText(cloud));
        // A score of 0 has been posted to the leaderboard by then.
        Assert.Equal(0, PlayGamesPlatform.Scores["YOUR_LEADERBOARD_ID"]);

        Scene.Player.gainGameCoin(5);
        // A single frame after a coin gain is enough for the save to hold it.
        Scene.Run(1f / 30);
        Assert.Equal(5, SaveSystem.load(false, null).playerData.GameCoin);
        Scene.Data.WindmillLevel = 3;
        // A pause writes the save at once, to the prefs and to the cloud file alike.
        Scene.Do("pause");
        Assert.Equal(3, SaveSystem.load(false, null).playerData.WindmillLevel);
        Assert.Equal(PlayerPrefs.GetString("Save"), File.ReadAllText(cloud));

        Scene.Start(keepSave: true);
        Scene.Run(4);
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Assert.Equal(5, Scene.Data.GameCoin);
        Assert.Equal(3, Scene.Data.WindmillLevel);
        Scene.NoErrors();
    }

    /// <summary>
    /// Loads the save, applies the change, serializes it with protobuf-net and stores it as Base64
    /// under SaveData.savePrefix, so the next Scene.Start loads the edited values.
    /// </summary>
    static void EditSave(Action<SaveData> change)
    {
        SaveData save = SaveSystem.load(false, null);
        change(save);
        MemoryStream ms = new MemoryStream();
        ProtoBuf.Serializer.Serialize(ms, save);
        PlayerPrefs.SetString(SaveData.savePrefix, Convert.ToBase64String(ms.ToArray()));
    }

    [Fact]
    public void OfflineTimeIsCreditedUpToADayAndAClockSetBackAddsNothing()
    {
        Scene.Gameplay();
        Scene.Data.GameUpdateTimer = 0;
        Scene.Player.SaveRecord();
        // 2 hours in the past credits 7200 seconds; 5 hours in the future, a clock set back,
        // credits nothing.
        foreach (var (hoursAgo, credit) in new[] { (2.0, 7200f), (-5.0, 0f) })
        {
            EditSave(s => s.playerData.GameTime = DateTime.Now.AddHours(-hoursAgo));
            Scene.Start(keepSave: true);
            Scene.Run(1f / 30);
            // After one frame the game is still loading, so the timer holds the offline credit and
            // has not yet been spent.
            Assert.Equal(GameState.EGS_Load, Scene.Game.CurrentGameState);
            Assert.InRange(Scene.Data.GameUpdateTimer, credit, credit + 1);
        }
        // resumed after a pause: the same cap
        Scene.Run(3);
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Scene.Data.GameTime = DateTime.Now.AddHours(-30);
        float timer = Scene.Data.GameUpdateTimer;
        Scene.Do("resume");
        // 30 hours away is credited as 86400 seconds, the 24-hour cap.
        Assert.InRange(Scene.Data.GameUpdateTimer - timer, 86400, 86401);
        Scene.NoErrors();
    }

    [Fact]
    public void SaveAndLoadKeepEveryValueIncludingZerosOverNonZeroInitializers()
    {
        Scene.Gameplay();
        EventManager events = Scene.Player._EventManager;
        // These private cooldowns are zeroed by reflection to check that saved zeros are not
        // replaced by non-zero starting values when the save loads.
        string[] zeroed = { "_HotelCooldown", "_ApeCooldown", "_GoodShipCapital", "_MonsterHunterCooldown", "_NatureReserveCooldown", "_LakeExperimentCooldown", "_EventInterval" };
        foreach (string name in zeroed)
            typeof(EventManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(events, 0);
        // One cooldown gets a non-zero value so that a load which zeroed every field would also
        // fail.
        typeof(EventManager).GetField("_TourGroupCooldown", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(events, 12);
        PlayerData d = Scene.Data;
        d.GameUpdateTimer = 0;
        d.WindmillLevel = 2;
        d.currentLanguage = SystemLanguage.Korean;
        d.DNAStorage[4] = 2;
        d.missionData.currentMission = MissionType.Letter;
        TileGround tile = Scene.Tile(9, 5);
        tile._TileGroundData._Toxic = 3;
        tile._TileGroundData._Effects.Add(TileGroundEffectType.Ape);
        MonsterData beetle = MonsterData.CreateWithID(1, tile);
        beetle.SetDying(true);
        // A dying creature with a part-used tick count checks that both dying fields survive the
        // save.
        beetle._DyingTickCount = 7;
        tile._TileGroundData._monsters.Add(beetle);
        d.NextMonsterData = MonsterData.CreateWithID(3, Scene.Tile(2, 2));
        Scene.Player.monsterIllustration[1].currentState = MonsterState.Discover;
        Scene.Player.monsterIllustration[1].fileList.Add("0");
        DateTime when = DateTime.Now.AddMinutes(-5);
        TimeLineManager.Instance.add(when, TimeLineEvent.NewMonster, "1");
        Scene.Player.SaveRecord();

        Scene.Start(keepSave: true);
        // Only one frame runs, so the values are read just as they were loaded.
        Scene.Run(1f / 30);
        events = Scene.Player._EventManager;
        foreach (string name in zeroed)
            Assert.Equal(0, typeof(EventManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(events));
        Assert.Equal(12, typeof(EventManager).GetField("_TourGroupCooldown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(events));
        d = Scene.Data;
        Assert.Equal(2, d.WindmillLevel);
        Assert.Equal(SystemLanguage.Korean, d.currentLanguage);
        Assert.Equal(2, d.DNAStorage[4]);
        Assert.Equal(MissionType.Letter, d.missionData.currentMission);
        Assert.Equal(3, d.NextMonsterData._MonsterID);
        Assert.Equal(2002, d.NextMonsterData._AreaTag);
        tile = Scene.Tile(9, 5);
        Assert.Equal(3, tile._TileGroundData._Toxic);
        Assert.Equal(new[] { TileGroundEffectType.Ape }, tile._TileGroundData._Effects);
        beetle = Assert.Single(tile._TileGroundData._monsters);
        Assert.True(beetle._dying);
        Assert.Equal(7, beetle._DyingTickCount);
        // After loading, the creature's parent is the same tile object the map returns, not a
        // separate copy.
        Assert.Same(tile, beetle._Parent);
        // The creature's table data is found again from its id when it loads.
        Assert.Equal("Sand Beetle", beetle._MonsterTableData.Name);
        Assert.Equal(MonsterState.Discover, Scene.Player.monsterIllustration[1].currentState);
        Assert.Equal(new[] { "0" }, Scene.Player.monsterIllustration[1].fileList);
        // The timeline entry is found under the same DateTime key it was added with.
        Assert.Equal(6015, TimeLineManager.Instance.timeLineDic[when].textId);
        Scene.NoErrors();
    }
}
