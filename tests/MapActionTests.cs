/*
 * Drives player actions on the island map through Scene, by tapping objects and by calling UI
 * handlers by name. It covers rain and sun on a tile through the ground info panel, the windmill,
 * planting, the cloud, boosting the next creature, and achievement and hint announcements. Most
 * tests start with Play, which reaches gameplay and closes the tutorial's last talk. Results are
 * read back from the panel, the game data, the audio sources and the floating messages. Rain and
 * sun costs are checked against the water rank table of the tile's height, which Ranks reads.
 */
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapActionTests
{
    // A new game whose tutorial reached its last step: it hands over to gameplay and its talk closes.
    static void Play()
    {
        Scene.Gameplay();
        Scene.Do("call CloudManager CloudManager.EndTalk");
    }

    /// <summary>
    /// Gives the rank boundaries for the tile's height in ascending order; the table-edge test
    /// takes the first entry equal to 2500 as the top.
    /// </summary>
    static int[] Ranks(TileGround t) => Singleton<TableManager>.Instance.GetWaterRankTableByID(t._Height).WaterRank;
    static UIGroundInfoPanel Panel => Scene.Ui<UIGroundInfoPanel>(UITAG.GroundInfo);
    static AudioManager Audio => Singleton<AudioManager>.Instance;
    static UIHintLabel Hint => Singleton<UIManager>.Instance.hintLabel;
    static CloudManager Cloud => Singleton<CloudManager>.Instance;
    /// <summary>
    /// Returns null while the talk dialog is closed, so text left from an earlier talk never
    /// matches.
    /// </summary>
    static string Talk { get { UICloudTalkDialog d = Scene.Ui<UICloudTalkDialog>(UITAG.CloudTalk); return d.isOpened() ? d.talkText.text : null; } }
    /// <summary>
    /// Takes the text of the last TextMessage object in Host.AllObjects as the newest floating
    /// message, or null if there is none.
    /// </summary>
    static string Floating => Host.AllObjects.Where(g => g.name == "TextMessage").Select(g => g.GetComponent<Text>().text).LastOrDefault();

    [Fact]
    public void RainModeOpensTheTilesPanelAndItsRainRaisesTheWaterOneRank()
    {
        Play();
        TileGround tile = Scene.Tile(8, 4);
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle true");
        Scene.Run(1);
        Assert.Equal(ControlState.ECS_ControlRain, Scene.Game.CurrentControlState);
        // Rain mode shows the world map grid, so at least one grid cell must be active.
        Assert.Contains(Singleton<UIManager>.Instance.worldMapGrid._Grids.Values, g => g.gameObject.activeSelf);

        Scene.Do("tap Tile_8_4");
        Assert.Same(tile, Panel.tagetInfoTileGround);
        Assert.Equal("Desert_1", Panel.groundText.text);
        // The cost is read before raining, so the energy drop and the panel's cost text are
        // checked against the same number.
        int cost = tile.GetRainEnergyRequirement(), energy = Scene.Data.Energy;
        Assert.Equal(cost.ToString(), Panel.rainCostText.text);

        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickRain");
        Assert.Equal(energy - cost, Scene.Data.Energy);
        // One rain sets the desert tile's water to Ranks(tile)[1] − 1, one below the second
        // boundary; after the 2.5 s run, the panel shows Desert_2.
        Assert.Equal(Ranks(tile)[1] - 1, tile._TileGroundData._Water);
        Assert.Equal("RainAnimation(Clone)", tile.WeatherAnimation.name);
        Assert.Same(Audio.RainSound, Audio.LongEffectSoundSource.clip);
        Scene.Run(2.5f);
        Assert.Equal("Desert_2", Panel.groundText.text);
        Scene.NoErrors();
    }

    [Fact]
    public void RainRefusalsAndWaysOutOfRainMode()
    {
        Play();
        GameObject map = Program.Find("WorldMap", false);
        Vector3 at = Scene.Tile(8, 4).transform.position;
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle true");
        // Neither the moving drag nor the still one opens the panel; only a tap does.
        Host.Drag(map, at, at + new Vector3(2, 0, 0), 1);
        Host.Drag(map, at, at, 2);
        Assert.False(Panel.isOpened());

        Scene.Tile(17, 3).AddEffect(TileGroundEffectType.Hotel);
        Scene.Tile(9, 4).AddEffect(TileGroundEffectType.Reserve);
        Scene.Do("tap Tile_17_3");
        // In rain mode, a hotel tile answers the tap with floating text 2042 and a reserve tile
        // with 2066.
        Assert.Equal(Scene.Text(2042), Floating);
        Scene.Do("tap Tile_9_4");
        Assert.Equal(Scene.Text(2066), Floating);

        Scene.Do("tap Tile_8_4");
        Scene.Data.Energy = 10;
        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickRain");
        Assert.Equal(Scene.Text(2061), Talk);
        // At 1500 water, which Rain reports as UPPERBOUND in the error-code test, the same 10
        // energy gives floating text 2150 instead of the talk, so the water limit is checked
        // first.
        Scene.Water(Scene.Tile(8, 4), 1500);
        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickRain");
        Assert.Equal(Scene.Text(2150), Floating);

        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle false");
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        Assert.False(Panel.isOpened());
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle true");
        Scene.Do("tap Tile_8_4");
        // Tapping a ship while the panel is open also leaves rain mode and closes the panel.
        Scene.Do("tap TourGroupShip");
        Assert.Equal(ControlState.ECS_None, Scene.Game.CurrentControlState);
        Assert.False(Panel.isOpened());
        Scene.NoErrors();
    }

    [Fact]
    public void SunIsOfferedOnceUnlockedAndLowersTheTileOneRank()
    {
        Play();
        TileGround tile = Scene.Tile(8, 4);
        Scene.Water(tile, 100);
        Scene.Data.SunAvailable = true;
        Scene.Do("call FunctionButton UIFunctionButton.OnWateringToggle true");
        Scene.Do("tap Tile_8_4");
        Assert.True(Panel.sunButton.activeSelf);
        // The sun costs twice the water above 64: 2 × (100 − 64) = 72, and it lowers the water to
        // exactly 64.
        Assert.Equal((2 * (100 - 64)).ToString(), Panel.sunCostText.text);

        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickSun");
        Assert.Equal(64, tile._TileGroundData._Water);
        // 300 is the energy a game from Play starts with, as the windmill test's 307 also shows,
        // so 300 − 72 = 228.
        Assert.Equal(300 - 72, Scene.Data.Energy);
        Assert.Equal("SunAnimation(Clone)", tile.WeatherAnimation.name);
        // At water 0 the sun is refused with floating text 2151.
        Scene.Water(tile, 0);
        Scene.Do("call GroundInfo UIGroundInfoPanel.OnClickSun");
        Assert.Equal(Scene.Text(2151), Floating);
        Scene.NoErrors();
    }

    [Fact]
    public void WindmillTapGivesTheLevelsEnergyOnlyInGameplayAndNormalOrRainMode()
    {
        Scene.Start();
        Scene.Run(1);
        int energy = Scene.Data.Energy;
        // Before gameplay, a windmill tap gives nothing.
        Scene.Do("tap windmill");
        Assert.Equal(energy, Scene.Data.Energy);

        Play();
        Scene.Data.WindmillLevel = 3;
        Scene.Do("tap windmill");
        // At level 3, one tap gives 7 energy (300 to 307) and adds the same 7 to the
        // Power_With_Love counter; in meteor mode, a further tap gives nothing.
        Assert.Equal(307, Scene.Data.Energy);
        Assert.Equal(7, Scene.Data.AchievementCounter[(int)AchievementCounter.Power_With_Love]);
        Assert.NotEmpty(Singleton<UIManager>.Instance.gainEffectArea.GetComponentsInChildren<GainEffectIcon>());
        Assert.Same(Audio.WindmillSound, Audio.LongEffectSoundSource.clip);
        Scene.Game.CurrentControlState = ControlState.ECS_ControlMeteor;
        Scene.Do("tap windmill");
        Assert.Equal(307, Scene.Data.Energy);
        Scene.NoErrors();
    }

    [Fact]
    public void TileTapInNormalModePlantsWithWaveAndSoundExceptOnDesert()
    {
        Play();
        Scene.Run(1);
        // The plant sprites of (4,0) start at unit scale, and a tap there must change at least one
        // scale within 0.1 s.
        SpriteRenderer[] plants = Scene.Tile(4, 0).GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("Plant")).ToArray();
        Assert.All(plants, p => Assert.Equal(Vector3.one, p.transform.localScale));
        Scene.Do("tap Tile_4_0");
        Scene.Run(0.1f);
        Assert.Contains(plants, p => !p.transform.localScale.Equals(Vector3.one));
        Assert.Same(Audio.PlantSound, Audio.EffectSoundSource.clip);
        Audio.EffectSoundSource.Stop();
        // The desert tile (8,4) plays no sound, yet the Gardener counter still counts both taps,
        // giving 2.
        Scene.Do("tap Tile_8_4");
        Assert.False(Audio.EffectSoundSource.isPlaying);
        Assert.Equal(2, Scene.Data.AchievementCounter[(int)AchievementCounter.Gardener]);
        Scene.NoErrors();
    }

    [Fact]
    public void CloudTapShowsTipOrHelloAndCountsLonerThenWandersSleepsAndTalks()
    {
        Play();
        Scene.Do("tap Cloud");
        // The first tap either shows one of the tips 7001 to 7009 or greets in the Hello state,
        // and it counts one Loner tap.
        Assert.True(Talk != null && Enumerable.Range(7001, 9).Any(id => Scene.Text(id) == Talk) || Cloud.CloudObject.CurrentState == "Hello");
        Assert.Equal(1, Scene.Data.AchievementCounter[(int)AchievementCounter.Loner]);

        Scene.Do("call CloudManager CloudManager.EndTalk");
        Scene.Run(1.1f);
        // With cloudTipsCount at 1 the tap greets. Another tap straight after still counts, and
        // one more after 1.1 s brings the count to 3.
        Singleton<GlobalDefine>.Instance.cloudTipsCount = 1;
        Scene.Do("tap Cloud");
        Assert.Equal("Hello", Cloud.CloudObject.CurrentState);
        Scene.Do("tap Cloud");
        Assert.Equal(2, Scene.Data.AchievementCounter[(int)AchievementCounter.Loner]);
        Scene.Run(1.1f);
        Scene.Do("tap Cloud");
        Assert.Equal(3, Scene.Data.AchievementCounter[(int)AchievementCounter.Loner]);

        Vector3 start = Cloud.CloudObject.transform.position;
        bool talked = false;
        // Waits up to 120 s for the cloud to have said 7000 and to be asleep, then checks that it
        // moved more than 1 unit from where it stood.
        for (int i = 0; i < 120 && !(talked && Cloud.CloudObject.GetBool("Sleep")); i++)
        {
            Scene.Run(1);
            talked |= Talk == Scene.Text(7000);
        }
        Assert.True(talked && Cloud.CloudObject.GetBool("Sleep"));
        Assert.True((start - Cloud.CloudObject.transform.position).magnitude > 1);
        Scene.NoErrors();
    }

    [Fact]
    public void BoostingTheNextCreatureCostsItsRemainingTimeAndIsRefusedWhenShort()
    {
        Play();
        Scene.Data.NextMonsterData = MonsterData.CreateWithID(1, Scene.Tile(8, 4));
        // 100 ticks = 150 s: 3 diamonds of 60 s, or 100 energy a diamond.
        foreach (bool diamonds in new[] { true, false })
            for (int cost = diamonds ? 3 : 300, held = cost - 1; held <= cost; held++)
            {
                Scene.Data.NextMonsterTick = 100;
                if (diamonds) Scene.Data.GameCoin = held; else Scene.Data.Energy = held;
                Scene.Do("call Player Player.BoostMonsterWith" + (diamonds ? "Diamond" : "Energy"));
                Assert.Equal(held < cost ? 100 : 0, Scene.Data.NextMonsterTick);
                Assert.Equal(held < cost ? held : 0, diamonds ? Scene.Data.GameCoin : Scene.Data.Energy);
            }
        Scene.NoErrors();
    }

    [Fact]
    public void AchievementLevelIsAnnouncedOnceQueuedBehindAnotherAndReported()
    {
        Play();
        UIHintLabel hint = Hint;
        // The counters are set just below their first level, so one windmill tap and one tile tap
        // each reach level 1, and each is reported to Play Games as 1 at once.
        Scene.Data.AchievementCounter[(int)AchievementCounter.Power_With_Love] = 95;
        Scene.Data.AchievementCounter[(int)AchievementCounter.Gardener] = 9;
        Scene.Do("tap windmill");
        Scene.Do("tap Tile_8_4");
        // The second windmill tap must not announce the level again. The hint keeps the windmill
        // text past 2 s and shows the gardener's text by 3.5 s, queued behind it.
        Scene.Do("tap windmill");
        string mill = Scene.Text(3005) + "1", garden = Scene.Text(3011) + "1";
        Assert.Equal(mill, hint.label.text);
        Assert.Equal(1, PlayGamesPlatform.Achievements["achievement_power_with_love"]);
        Assert.Equal(1, PlayGamesPlatform.Achievements["achievement_gardener"]);
        Scene.Run(2);
        Assert.Equal(mill, hint.label.text);
        Scene.Run(1.5f);
        Assert.Equal(garden, hint.label.text);
        Scene.NoErrors();
    }

    [Fact]
    public void RainAndSunRequirementsAtTheTablesEdges()
    {
        Play();
        TileGround tile = Scene.Tile(8, 4);
        int[] r = Ranks(tile);
        // top is the first index holding 2500, and from r[top − 1] upwards the rain cost is 0 and
        // the tile counts as top rank.
        int top = Enumerable.Range(0, 25).First(i => r[i] == 2500);
        // Each row is (water, rain cost, half the sun cost). Water r[0] − 1 costs r[1] − r[0] to
        // rain up to r[1] − 1. At water r[0], the sun costs 2 × 1 and drops the water to r[0] − 1.
        // From 2499, the sun costs 2 × (2500 − r[top − 1]) and lands on r[top − 1] − 1. Water 0
        // gives a sun cost of 0.
        int[,] cases = { { 0, r[1] - 1, 0 }, { r[0] - 1, r[1] - r[0], 0 }, { r[0], r[2] - 1 - r[0], 1 },
            { r[top - 1] - 1, r[top - 1] - r[top - 2] + 1, r[top - 1] - r[top - 2] }, { r[top - 1], 0, 1 }, { 2499, 0, 2500 - r[top - 1] } };
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            Scene.Water(tile, cases[i, 0]);
            Assert.Equal(cases[i, 1], tile.GetRainEnergyRequirement());
            Assert.Equal(2 * cases[i, 2], tile.GetSunEnergyRequirement());
            // A zero rain cost and IsTopWaterRank agree in every row.
            Assert.Equal(cases[i, 1] == 0, tile.IsTopWaterRank());
        }
        Scene.NoErrors();
    }

    [Fact]
    public void RainAndSunErrorCodesComeInTheirOrderAndRefusalsCostNothing()
    {
        Scene.NewGame();
        TileGround tile = Scene.Tile(8, 4);
        Scene.Game.newbieManager.CurrentNewbieStep = NewbieStepType.Step2_GainEnergy;
        // Outside the tutorial's rain step, both actions answer WRONG_STATE.
        Assert.Equal(ERROR_CODE.WRONG_STATE, tile.Rain());
        Assert.Equal(ERROR_CODE.WRONG_STATE, tile.Sun());
        Scene.Game.newbieManager.CurrentNewbieStep = NewbieStepType.Step3_Rain;

        Scene.Data.Energy = 0;
        // At 0 energy, the sun answers LOWERBOUND. Rain answers ENERGY_NOT_ENOUGH even with
        // reserve and hotel effects present, so energy is checked before effects.
        Assert.Equal(ERROR_CODE.LOWERBOUND, tile.Sun());
        Assert.Equal(ERROR_CODE.ENERGY_NOT_ENOUGH, tile.Rain());
        tile.AddEffect(TileGroundEffectType.Reserve);
        tile.AddEffect(TileGroundEffectType.Hotel);
        Assert.Equal(ERROR_CODE.ENERGY_NOT_ENOUGH, tile.Rain());
        Scene.Data.Energy = 5000;
        // With energy, HOTEL_EFFECT comes before RESERVE. Once the hotel is gone, 1500 water makes
        // rain answer UPPERBOUND ahead of RESERVE, while the sun still answers RESERVE.
        Assert.Equal(ERROR_CODE.HOTEL_EFFECT, tile.Rain());
        tile.RemoveEffect(TileGroundEffectType.Hotel);
        Assert.Equal(ERROR_CODE.RESERVE, tile.Rain());
        Scene.Water(tile, 1500);
        Assert.Equal(ERROR_CODE.UPPERBOUND, tile.Rain());
        Assert.Equal(ERROR_CODE.RESERVE, tile.Sun());
        // None of the refusals spent any energy.
        Assert.Equal(5000, Scene.Data.Energy);
        Scene.NoErrors();
    }

    [Fact]
    public void HintQueueShowsMessagesOneAtATimeInOrder()
    {
        Scene.NewGame();
        UIHintLabel hint = Hint;
        foreach (string m in new[] { "a", "b" })
            hint.addEvent(m);
        Assert.Equal("a", hint.label.text);
        // Each message shows for less than 2.7 s. Once the queue is empty, a new message shows at
        // once.
        Scene.Run(2.7f);
        Assert.Equal("b", hint.label.text);
        Scene.Run(2.7f);
        hint.addEvent("d");
        Assert.Equal("d", hint.label.text);
        Scene.NoErrors();
    }
}
