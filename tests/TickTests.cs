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
}
