/*
 * Drives a new game through the tutorial steps, then the camera and the album, only through Scene
 * commands ("tap", "call", "key") and timed runs. After each command it checks what the player
 * sees: the step, the cloud text, the control state, files on disk and counters. The static
 * properties look up the UI and the game state again on every read, so they follow the current
 * objects after each new game. ToPhotoStep and Photo are shared setups that the later tests build
 * on.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TutorialCameraTests
{
    static NewbieStepType Step { get { return Scene.Game.newbieManager.CurrentNewbieStep; } }
    static string CloudTalk { get { return Scene.Ui<UICloudTalkDialog>(UITAG.CloudTalk).talkText.text; } }
    static UICamera Camera { get { return Scene.Ui<UICamera>(UITAG.Camrea); } }
    static UIAlbum Album { get { return Scene.Ui<UIAlbum>(UITAG.Album); } }
    /// <summary>
    /// The illustration entry for creature 1, the one tapped as Monster_1.
    /// </summary>
    static MonsterIllustrationData Beetle { get { return Scene.Player.monsterIllustration[1]; } }

    // Rain on the dry tile (5,5) through the watering mode and its ground panel.
    static void Rain()
    {
        // The order matters: watering mode is turned on, the tile is tapped to open its ground
        // panel, and rain is clicked on that panel.
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle true");
        Scene.Do("tap Tile_5_5");
        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickRain");
        // The one-second run lets the rain take effect before the caller checks the step.
        Scene.Run(1);
    }

    // A new game through the tutorial up to its photo step (creature 1 born on (5,5)).
    static void ToPhotoStep()
    {
        Scene.NewGame();
        Scene.Do("tap Cloud");
        // Three windmill taps during step 2 are what move the full walkthrough on to step 3.
        for (int i = 0; i < 3; i++)
            Scene.Do("tap windmill");
        Scene.Run(0.5f);
        Rain();
        // Watering mode is switched off again, as in the full walkthrough, before the camera is
        // used.
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle false");
        Assert.Equal(NewbieStepType.Step5_CollectAnimal, Step);
    }

    static void Photo()
    {
        Scene.Do("tap Monster_1");
        // 2.5 seconds lets the snapshot finish, so its caption, file and counters can be read
        // afterwards.
        Scene.Run(2.5f);
    }

    [Fact]
    public void NewGameWalksTheTutorialStepsToGameplay()
    {
        Scene.NewGame();
        NewbieManager newbie = Scene.Game.newbieManager;
        Assert.Null(Scene.Game.OpeningObject);
        Assert.Equal(NewbieStepType.Step1_WaitClickCloud, Step);
        Assert.Equal(Scene.Text(5001), CloudTalk);

        Scene.Do("tap Cloud");
        Scene.Run(0.5f);
        Assert.Equal(NewbieStepType.Step2_GainEnergy, Step);
        Assert.Equal(Scene.Text(5002), CloudTalk);
        Assert.Equal(50, Scene.Data.Energy);
        // Rain during step 2 does nothing: the water stays 0 and the energy stays 50.
        Rain();
        Assert.Equal(0, Scene.Tile(5, 5)._TileGroundData._Water);
        Assert.Equal(50, Scene.Data.Energy);

        for (int i = 0; i < 3; i++)
            Scene.Do("tap windmill");
        Scene.Run(0.5f);
        Assert.Equal(NewbieStepType.Step3_Rain, Step);
        Assert.Equal(Scene.Text(5003), CloudTalk);

        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickRain");
        // In step 3 the same click applies at once, before any run, and sets the water to 64.
        Assert.Equal(64, Scene.Tile(5, 5)._TileGroundData._Water);
        Scene.Run(1);
        // One second later the flow is at step 5 and a creature has been born on (5,5).
        Assert.Equal(NewbieStepType.Step5_CollectAnimal, Step);
        Assert.Equal(Scene.Text(5005), CloudTalk);
        Assert.Null(Scene.Data.NextMonsterData);
        Assert.Single(Scene.Tile(5, 5).GetMonsterData());

        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle false");
        Scene.Do("call Camrea UICamera.OpenUI");
        Photo();
        Assert.Equal(GameState.EGS_Gameplay, Scene.Game.CurrentGameState);
        Assert.Equal(Scene.Text(5006), CloudTalk);
        // The manager field is cleared, and the kept reference also compares equal to null through
        // Unity's destroyed-object equality.
        Assert.Null(Scene.Game.newbieManager);
        Assert.True(newbie == null);
        Scene.Run(4.5f);
        // The final cloud text closes by itself within 4.5 seconds.
        Assert.False(Scene.Ui<UICloudTalkDialog>(UITAG.CloudTalk).isOpened());
        Scene.NoErrors();
    }

    [Fact]
    public void EachTutorialStepWaitsForItsOwnGoal()
    {
        Scene.NewGame();
        // A windmill tap before the cloud is clicked does not advance step 1.
        Scene.Do("tap windmill");
        Scene.Run(1);
        Assert.Equal(NewbieStepType.Step1_WaitClickCloud, Step);

        Scene.Do("tap Cloud");
        Scene.Do("tap windmill");
        Scene.Run(1);
        Assert.Equal(NewbieStepType.Step2_GainEnergy, Step);

        Scene.Do("tap windmill");
        Scene.Run(0.5f);
        Assert.Equal(NewbieStepType.Step3_Rain, Step);
        // Tapping the cloud again in step 3 changes nothing, and the Loner counter stays 0.
        Scene.Do("tap Cloud");
        Scene.Run(1);
        Assert.Equal(NewbieStepType.Step3_Rain, Step);
        Assert.Equal(0, Scene.Data.AchievementCounter[(int)AchievementCounter.Loner]);

        Rain();
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle false");
        Scene.Run(5);
        Assert.Equal(NewbieStepType.Step5_CollectAnimal, Step);
        Assert.Equal(GameState.EGS_Newbie, Scene.Game.CurrentGameState);
        // Tapping the creature while the camera is closed neither ends step 5 nor counts as a
        // photo.
        Scene.Do("tap Monster_1");
        Scene.Run(1);
        Assert.Equal(NewbieStepType.Step5_CollectAnimal, Step);
        Assert.Equal(0, Scene.Data.AchievementCounter[(int)AchievementCounter.Photographer]);
        Scene.NoErrors();
    }

    [Fact]
    public void CameraPhotographsInSnapshotModeAndDiscoversOnlyOnce()
    {
        ToPhotoStep();
        Assert.Equal(MonsterState.Appear, Beetle.currentState);
        Scene.Do("call Camrea UICamera.OpenUI");
        // Opening the camera enters snapshot mode. While in that mode, the lake creature click
        // leaves IsLakeMonsterAvailable false; after the camera closes, the same click sets it.
        Assert.Equal(ControlState.ECS_Snapshot, Scene.Game.CurrentControlState);
        Singleton<EventViewManager>.Instance.LakeTile = Scene.Tile(12, 6);
        Scene.Do("call EventViewManager EventViewManager.OnClickLakeMonster");
        Assert.False(Scene.Data.IsLakeMonsterAvailable);

        Scene.Do("tap Monster_1");
        AudioManager audio = Singleton<AudioManager>.Instance;
        // The shutter sound starts right on the tap, before any frame runs.
        Assert.Same(audio.CameraSound, audio.EffectSoundSource.clip);
        Assert.True(audio.EffectSoundSource.isPlaying);
        Scene.Run(2.5f);
        string caption = Camera.GetComponentInChildren<SnapShotEffect>().signature.typeText.text;
        // The first photo of a species gets the "New species:" prefix. The second photo's caption
        // drops it, and both end with a date line.
        Assert.Matches(new Regex("^New species: Sand Beetle\n +\\d+/\\d+/\\d+$"), caption);
        Assert.Equal(MonsterState.Discover, Beetle.currentState);
        // fileList holds photo indices as strings, and each file is named creatureId_index.png
        // under SnapShot.
        Assert.Equal(new[] { "0" }, Beetle.fileList);
        Assert.True(File.Exists(Path.Combine(Scene.Dir, "SnapShot", "1_0.png")));
        Assert.Equal(1, Scene.Data.AchievementCounter[(int)AchievementCounter.Photographer]);

        Photo();
        caption = Camera.GetComponentInChildren<SnapShotEffect>().signature.typeText.text;
        Assert.Matches(new Regex("^Sand Beetle\n +\\d+/\\d+/\\d+$"), caption);
        Assert.Equal(MonsterState.Discover, Beetle.currentState);
        Assert.Equal(new[] { "0", "1" }, Beetle.fileList);
        Assert.Equal(2, Scene.Data.AchievementCounter[(int)AchievementCounter.Photographer]);
        Scene.Run(1);
        // The snapshot effect object is gone one second after the photo.
        Assert.Null(Camera.GetComponentInChildren<SnapShotEffect>());

        Scene.Do("key escape");
        Scene.Run(0.1f);
        Assert.False(Camera.isOpened());
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        Scene.Do("call EventViewManager EventViewManager.OnClickLakeMonster");
        Assert.True(Scene.Data.IsLakeMonsterAvailable);
        Scene.NoErrors();
    }

    [Fact]
    public void AlbumSelectsSetsCoverAndDeletes()
    {
        ToPhotoStep();
        Scene.Do("call Camrea UICamera.OpenUI");
        Photo();
        Photo();
        Photo();
        Scene.Do("key escape");
        Scene.Run(0.1f);
        Scene.Do("call Album UIAlbum.OpenAlbum 1");
        Scene.Run(0.1f);
        Assert.True(Album.isOpened());
        AlbumItem[] items = Album.itemRoot.GetComponentsInChildren<AlbumItem>();
        // Items come out in index order 0, 1, 2, and only the first shows the cover pin, since the
        // cover index starts at 0.
        Assert.Equal(new[] { 0, 1, 2 }, System.Array.ConvertAll(items, i => i.index));
        Assert.True(items[0].pin.activeSelf);
        Assert.False(items[1].pin.activeSelf);
        Assert.False(Album.generalButtons.activeSelf);

        Scene.Do("call AlbumItem_0 AlbumItem.onClickItemFunction");
        Assert.True(Album.generalButtons.activeSelf);
        // The set-cover button stays hidden while the selected item is already the cover.
        Assert.False(Album.setCoverButton.activeSelf);
        Scene.Do("call AlbumItem_1 AlbumItem.onClickItemFunction");
        Assert.True(Album.setCoverButton.activeSelf);
        // Selecting item 1 swaps the backgrounds: it shows the selected sprite and item 0 goes
        // back to the unselected one.
        Assert.Same(items[1].selectBackground, items[1].background.sprite);
        Assert.Same(items[0].unSelectBackground, items[0].background.sprite);

        // Function 0 sets the selected photo as the cover, and function 1, used below, deletes it.
        Scene.Do("call Album UIAlbum.onClickFunction 0");
        Assert.Equal(1, Beetle.coverIndex);
        Assert.True(items[1].pin.activeSelf);
        Assert.False(items[0].pin.activeSelf);
        Assert.Equal("", items[0].coverText.text);
        Assert.False(Album.setCoverButton.activeSelf);

        Scene.Do("call AlbumItem_2 AlbumItem.onClickItemFunction");
        Scene.Do("call Album UIAlbum.onClickFunction 1");
        Assert.Equal(new[] { "0", "1" }, Beetle.fileList);
        Assert.False(File.Exists(Path.Combine(Scene.Dir, "SnapShot", "1_2.png")));
        // The deleted item's object is destroyed, so Unity's equality reports it as null.
        Assert.True(items[2] == null);
        Assert.Equal(2, Album.itemRoot.GetComponentsInChildren<AlbumItem>().Length);
        Assert.False(Album.generalButtons.activeSelf);

        // Deleting the cover keeps its index; a new photo takes an index no kept photo has.
        Scene.Do("call AlbumItem_1 AlbumItem.onClickItemFunction");
        Scene.Do("call Album UIAlbum.onClickFunction 1");
        Assert.Equal(1, Beetle.coverIndex);
        Scene.Do("key escape");
        Scene.Run(0.1f);
        Scene.Do("call Camrea UICamera.OpenUI");
        Photo();
        // Trace: after deleting index 2 and then cover index 1, only "0" was kept. The new photo
        // takes 1 again, 1_0.png is still on disk, and coverIndex 1 now points at the new photo,
        // so its pin shows.
        Assert.Equal(new[] { "0", "1" }, Beetle.fileList);
        Assert.True(File.Exists(Path.Combine(Scene.Dir, "SnapShot", "1_0.png")));
        Scene.Do("key escape");
        Scene.Run(0.1f);
        Scene.Do("call Album UIAlbum.OpenAlbum 1");
        Scene.Run(0.1f);
        items = Album.itemRoot.GetComponentsInChildren<AlbumItem>();
        Assert.Equal(2, items.Length);
        Assert.True(items[1].pin.activeSelf);
        Scene.NoErrors();
    }
}
