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

        Scene.Do("call TextPopUp TextPopUp.noActionFunc");
        Scene.Run(0.5f);
        Assert.Equal(GameState.EGS_Opening, Scene.Game.CurrentGameState);

        Scene.Run(11);
        Assert.Equal(GameState.EGS_Newbie, Scene.Game.CurrentGameState);
        Assert.Null(Scene.Game.OpeningObject);
        Scene.NoErrors();
    }

    [Fact]
    public void ContinueCreditsAtMostADayOfflineClosesLoadingAfterTheTicksAndCountsTheStreak()
    {
        Scene.Gameplay();
        Scene.Data.Energy = 1000;
        Scene.Data.GameTime = DateTime.Now.AddDays(-3);
        Scene.Data.lastLoginTime = DateTime.Now.AddDays(-1);
        Scene.Data.continousLoginDays = 3;
        Scene.Data.GameUpdateTimer = 0;
        Scene.Do("call Player Player.SaveRecord");

        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Load, Scene.Game.CurrentGameState);
        Assert.True(Singleton<UIManager>.Instance.isLoadingOpened());
        Assert.False(Scene.Ui<TextPopUp>(UITAG.TextPopUp).isOpened());

        Scene.Run(22);
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Assert.False(Singleton<UIManager>.Instance.isLoadingOpened());
        // one energy a tick at level 1: 24 h are 57600 ticks (three days would be 172800), plus the 23 s run
        Assert.InRange(Scene.Data.Energy - 1000, 57600, 57616);
        Assert.True(Scene.Ui<TimeLineUIController>(UITAG.Timeline).isOpened());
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
        File.Delete(Path.Combine(Scene.Dir, "PlayerPrefs.json"));

        Scene.Start(keepSave: true);
        Scene.Run(1);
        Assert.Equal(GameState.EGS_Auth, Scene.Game.CurrentGameState);
        Scene.Do("call TextPopUp TextPopUp.yesActionFunc");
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
        Assert.False(PlayerPrefs.HasKey("Save"));
        Scene.Run(61);
        Assert.Equal(PlayerPrefs.GetString("Save"), File.ReadAllText(cloud));
        Assert.Equal(0, PlayGamesPlatform.Scores["YOUR_LEADERBOARD_ID"]);

        Scene.Player.gainGameCoin(5);
        Scene.Run(1f / 30);
        Assert.Equal(5, SaveSystem.load(false, null).playerData.GameCoin);
        Scene.Data.WindmillLevel = 3;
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
}
