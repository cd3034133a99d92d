using System.Linq;
using UnityEngine;
using Xunit;

public class TickTests
{
    [Fact]
    public void TicksUseWaterChangeGroundFeedRaiseAndKillCreaturesAndGiveEnergy()
    {
        Scene.Gameplay();
        TileGround tile = Scene.Tile(9, 5), dirty = Scene.Tile(3, 2);
        dirty._TileGroundData._Toxic = 5;
        dirty._TileGroundData._ToxicTickCount = 0;
        Scene.Do("call Player Player.RainByCoordinate 9 5");
        Assert.Equal(64, tile._TileGroundData._Water);
        int energy = Scene.Data.Energy;

        Scene.Do("call ParameterFacade ParameterFacade.GameUpdate 100");
        Scene.Run(1);
        Assert.InRange(Scene.Data.Energy - energy, 100, 101);
        Assert.Equal(GroundType.EGT_Desert_2, tile._TileGroundData._CurrentGroundType);
        Assert.Equal(3, tile._TileGroundData._Food);
        Assert.True(tile._TileGroundData._Water < 64);
        Assert.Equal(2, dirty._TileGroundData._Toxic);
        MonsterData beetle = Assert.Single(tile._TileGroundData._monsters);
        Assert.Equal(1, beetle._MonsterID);
        Assert.NotNull(Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(beetle));
        Assert.Equal(MonsterState.Appear, Scene.Player.monsterIllustration[1].currentState);
        Assert.Contains(TimeLineManager.Instance.timeLineDic.Values, t => t.textId == 6015 && t.note == "1");

        // Flooded to forest: no stage of its last four suits the beetle; it dies after DyingTicks.
        tile._TileGroundData._Water = 1000;
        tile.SetGroundWaterDirty();
        Scene.Do("call ParameterFacade ParameterFacade.GameUpdate 2450");
        Scene.Run(1);
        Assert.True(beetle._homeless && beetle.isDead());
        Assert.DoesNotContain(beetle, tile._TileGroundData._monsters);
        Assert.Null(Singleton<MonsterViewManager>.Instance.GetMonsterViewByMonsterData(beetle));
        Scene.NoErrors();
    }

    // A new install past its start with one tick run (every tile has its first ground).
    static void Begin()
    {
        Scene.Start();
        Scene.Run(0.2f);
        Scene.Do("call Player Player.GameUpdate 1");
    }

    static MonsterData Put(TileGround tile, int id)
    {
        MonsterData m = MonsterData.CreateWithID(id, tile);
        tile._TileGroundData._monsters.Add(m);
        return m;
    }

    [Fact]
    public void TheWaterRankIsTheFirstThresholdAboveTheWaterAndPicksTheGroundOfItsHeight()
    {
        Begin();
        // height 4: thresholds 30, 65, ... 1430, then 2500 (MaxWater) = the top rank 15
        Assert.Equal(GroundType.EGT_Desert_1, Scene.Water(Scene.Tile(9, 5), 29)._TileGroundData._CurrentGroundType);
        TileGround tile = Scene.Water(Scene.Tile(9, 5), 30);
        Assert.Equal(GroundType.EGT_Desert_2, tile._TileGroundData._CurrentGroundType);
        Assert.Equal(1, tile._CurrentWaterRank);
        Assert.False(tile.IsTopWaterRank());
        tile._TileGroundData._Water = 64;
        Assert.False(tile.changeGround());                       // not dirty
        tile.SetGroundWaterDirty();
        Assert.False(tile.changeGround());                       // same rank, same ground
        Assert.Equal(GroundType.EGT_Grassland_1, Scene.Water(Scene.Tile(9, 5), 229)._TileGroundData._CurrentGroundType);
        tile = Scene.Water(Scene.Tile(9, 5), 1500);
        Assert.Equal(GroundType.EGT_Forest_4, tile._TileGroundData._CurrentGroundType);
        Assert.True(tile.IsTopWaterRank());
        Assert.Equal(GroundType.EGT_IceMountain_1, Scene.Water(Scene.Tile(3, 10), 0)._TileGroundData._CurrentGroundType);
        Assert.Equal(GroundType.EGT_Rock, Scene.Water(Scene.Tile(3, 8), 59)._TileGroundData._CurrentGroundType);
        Assert.Equal(GroundType.EGT_Snow, Scene.Water(Scene.Tile(3, 8), 60)._TileGroundData._CurrentGroundType);

        // timeline: desert straight to bush grows a bush; the river head turning lake
        int entries = TimeLineManager.Instance.timeLineDic.Count;
        Scene.Water(Scene.Tile(10, 5), 600);
        Scene.Water(Scene.Tile(9, 7), 2000);
        Assert.Equal(GroundType.EGT_Lake, Scene.Tile(9, 7)._TileGroundData._CurrentGroundType);
        Assert.Equal(new[] { 6010, 6007 }, TimeLineManager.Instance.timeLineDic.Values.Skip(entries).Select(t => t.textId));

        // a hotel keeps its ground
        tile = Scene.Tile(11, 5);
        tile.AddEffect(TileGroundEffectType.Hotel);
        tile._TileGroundData._Water = 600;
        tile.SetGroundWaterDirty();
        Assert.False(tile.changeGround());
        Assert.Equal(GroundType.EGT_Desert_3, tile._TileGroundData._CurrentGroundType);

        // water use: grassland uses 2, x1.5 +2 beside a desert, and toxicity 8 doubles it
        tile = Scene.Water(Scene.Tile(9, 3), 229);
        tile.waterConsume();
        Assert.Equal(224, tile._TileGroundData._Water);
        tile._TileGroundData._Toxic = 8;
        tile.waterConsume();
        Assert.Equal(216, tile._TileGroundData._Water);
        Scene.NoErrors();
    }

    [Fact]
    public void BirthsNeedMoreFoodThanEatenTheRightHeightAndConditionAndRespectTheCaps()
    {
        Begin();
        TileGround tile = Scene.Water(Scene.Tile(9, 5), 64);                       // desert 2: the sand beetle's
        tile._TileGroundData._Food = 1;
        Assert.Null(tile.MonsterBorn());                          // eats 1: needs more than 1
        tile._TileGroundData._Food = 2;
        Assert.Equal(1, tile.MonsterBorn()._MonsterID);
        tile.AddEffect(TileGroundEffectType.Hotel);
        Assert.Null(tile.MonsterBorn());

        // three beetles on the island: no fourth; a crab would fit the food but not height 4
        TileGround other = Scene.Water(Scene.Tile(10, 5), 64);
        for (int i = 0; i < 3; i++)
            Put(other, 1);
        TileGround shore = Scene.Water(Scene.Tile(8, 4), 0), coast = Scene.Water(Scene.Tile(2, 2), 0);   // seaside 1, heights 4 and 2
        shore._TileGroundData._Food = coast._TileGroundData._Food = 3;
        Assert.Null(shore.MonsterBorn());
        Assert.Equal(3, coast.MonsterBorn()._MonsterID);
        Put(coast, 3); Put(coast, 4); Put(coast, 7);
        coast._TileGroundData._Food = 100;
        Assert.Null(coast.MonsterBorn());                          // a tile holds three

        // the lake creature: only once the lake is known, and only one on the island
        TileGround lake = Scene.Water(Scene.Tile(9, 7), 2000);
        lake._TileGroundData._Food = 20;
        Assert.Null(lake.MonsterBorn());
        Scene.Data.IsLakeMonsterAvailable = true;
        Assert.Equal(15, lake.MonsterBorn()._MonsterID);
        Put(Scene.Tile(12, 6), 15);
        Assert.Null(lake.MonsterBorn());

        // condition 1 never (ape, snowman: event creatures); 2 all desert or rock within two tiles
        Assert.False(tile.IsSpecialConditionMatch(1));
        Assert.True(Scene.Tile(4, 4).IsSpecialConditionMatch(2));
        Scene.Water(Scene.Tile(4, 2), 300);
        Assert.False(Scene.Tile(4, 4).IsSpecialConditionMatch(2));
        Scene.NoErrors();
    }

    [Fact]
    public void HungerMarksEveryCreatureALostHomeMarksAllAndTheDeadLeaveTheirTile()
    {
        Begin();
        TileGround tile = Scene.Water(Scene.Tile(9, 5), 64);
        MonsterData beetle = Put(tile, 1), fox = Put(tile, 2);
        tile._TileGroundData._Food = 3;                           // 3 - 1 - 4 < 0
        tile.MonsterUpdate();
        Assert.True(beetle._hungry && beetle._dying && beetle._DyingTickCount == 1);
        Assert.True(fox._hungry && fox._dying);
        tile._TileGroundData._Food = 10;
        tile.MonsterUpdate();                                     // fed and at home: recovers
        Assert.False(beetle._hungry || beetle._dying || beetle._DyingTickCount != 0);

        // the ape starves only when the tile's food is below its own; the creature after it still starves
        TileGround forest = Scene.Water(Scene.Tile(4, 4), 600);
        MonsterData ape = Put(forest, EventManager.APE_ID);
        MonsterData other = Put(forest, 1);
        forest._TileGroundData._Food = 30;
        forest.MonsterUpdate();
        Assert.False(ape._dying);
        Assert.True(other._hungry && other._dying);

        // home = any of the last four stages: rank 5 still has desert 3, rank 8 none
        Scene.Water(Scene.Tile(9, 5), 300);
        tile.MonsterUpdate();
        Assert.False(beetle._homeless);
        Scene.Water(Scene.Tile(9, 5), 600);
        tile.MonsterUpdate();
        Assert.True(beetle._homeless && fox._homeless && beetle._dying);
        beetle._DyingTickCount = MonsterData.DyingTicks - 2;
        tile.MonsterUpdate();
        Assert.Contains(beetle, tile._TileGroundData._monsters);
        tile.MonsterUpdate();
        Assert.True(beetle.isDead());
        Assert.Equal(new[] { fox }, tile._TileGroundData._monsters);
        fox.Die();
        Assert.Contains(fox, tile._TileGroundData._monsters);     // Die leaves removal to the update
        tile.MonsterUpdate();
        Assert.Empty(tile._TileGroundData._monsters);
        Scene.NoErrors();
    }
}
