using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds the example's scene in a fresh save folder and drives it with the console's commands.
/// </summary>
public static class Scene
{
    public static string Dir;
    public static List<string> Log = new List<string>();

    // A new install (fresh folder), or a restart of the program on the same folder (keepSave).
    public static void Start(bool keepSave = false)
    {
        Host.Reset();
        if (!keepSave || Dir == null)
            Dir = Path.Combine(Path.GetTempPath(), "island-test-" + Guid.NewGuid().ToString("N"));
        Host.DataPath = Dir;
        Log = new List<string>();
        Host.Log = line => Log.Add(line);
        UnityEngine.Random.InitState(1);
        SceneBuilder.Build();
    }

    // One console command, e.g. "tap windmill" or "call TextPopUp TextPopUp.yesActionFunc".
    public static void Do(string command)
    {
        Program.Execute(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 30); i++)
            Host.Frame(1f / 30f);
    }

    // A new game: the restore offer declined, the opening skipped: the tutorial begins.
    public static void NewGame()
    {
        Start();
        Run(1);
        Do("call TextPopUp TextPopUp.noActionFunc");
        Run(0.5f);
        Do("tap Opening");
        Run(0.5f);
        Assert.Equal(GameState.EGS_Newbie, Game.CurrentGameState);
    }

    // A new game past the tutorial, as its last step leaves it, with 300 energy to spend.
    public static void Gameplay()
    {
        NewGame();
        Data.Energy = 300;
        Game.CurrentGameState = GameState.EGS_Gameplay;
        Run(0.5f);
    }

    public static GameController Game { get { return Singleton<GameController>.Instance; } }
    public static Player Player { get { return Singleton<Player>.Instance; } }
    public static PlayerData Data { get { return Singleton<Player>.Instance._playerData; } }

    public static T Ui<T>(UITAG tag) where T : BasicUIController
    {
        return Singleton<UIManager>.Instance.GetUIController<T>(tag);
    }

    // The English text of a Localization.csv id.
    public static string Text(int id)
    {
        return Singleton<TableManager>.Instance._LocalizationTextTable[id].textDic[SystemLanguage.English];
    }

    // Sets a tile's water and lets its ground follow at once.
    public static TileGround Water(TileGround tile, int water)
    {
        tile._TileGroundData._Water = water;
        tile.SetGroundWaterDirty();
        tile.changeGround();
        return tile;
    }

    public static TileGround Tile(int x, int y)
    {
        return Singleton<Player>.Instance.GetTileByCoordinate(x, y);
    }

    // Nothing the game ran threw (the engine stand-in logs exceptions and goes on).
    public static void NoErrors()
    {
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }
}
