using System;
using System.IO;
using System.Linq;
using StandIn;
using Tetraswipe;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the start program: a fresh engine, seeded Random and prefs file, the scene it builds
/// and its commands. A test fails if the game logged an exception.
/// </summary>
public sealed class GameFixture : IDisposable
{
    private readonly string prefsFile = Path.GetTempFileName();
    public Session session;

    public GameFixture(int seed = 1)
    {
        Host.Reset(prefsFile, seed);
    }

    public GameFixture Start()
    {
        session = new Session();
        return this;
    }

    /// <summary>Starts, then restarts on the same prefs file, as a player reopening the game.</summary>
    public void Restart()
    {
        Host.Reset(prefsFile, 2);
        Start();
    }

    /// <summary>
    /// Stores an unfinished game, from rows of cells ('.', a letter, two letters for an onion, '*'),
    /// and starts it with Play.
    /// </summary>
    public GameFixture Resume(string[] rows, string next = "SH00SH00", int score = 0, int coins = 126)
    {
        PrefsCenter.AppStartCount = 1;
        PrefsCenter.Coins = coins;
        PrefsCenter.SaveGameScore = score;
        PrefsCenter.SaveGameMulticolorBonus = 50;
        PrefsCenter.SaveGameRemoveBonus = 40;
        PrefsCenter.SaveGameNextTiles = next;
        PrefsCenter.SaveGameTiles = string.Concat(rows.SelectMany((row, r) => row.Split(' ').Select((cell, c) =>
            cell == "." ? "" : cell == "*" ? "M00" + r + c : (cell.Length == 1 ? "S" + cell + "0" : "O" + cell) + r + c)));
        PrefsCenter.SaveGameUnfinishedGame = true;
        Start();
        Run("play");
        return this;
    }

    public string Run(string command) => session.Run(command);

    public string[] Rows()
    {
        Tile[,] board = session.Board();
        return Enumerable.Range(0, 5).Select(r => string.Join(" ", Enumerable.Range(0, 5).Select(c =>
            board[r, c] == null ? "." : Session.Cell(board[r, c].GetComplexType(), board[r, c].GetPrimaryType(), board[r, c].GetSecondaryType())))).ToArray();
    }

    public int TileCount => session.Board().Cast<Tile>().Count(t => t != null);

    public int Count(string cell) => Rows().Sum(r => r.Split(' ').Count(c => c == cell));

    public string[] Told => session.scene.stateController.told.ToArray();

    public void Dispose()
    {
        File.Delete(prefsFile);
        Assert.Empty(Host.errors);
    }
}
