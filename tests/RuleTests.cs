/*
 * Checks the game rules by loading a saved board into a GameFixture, running text commands such as
 * moves, bonus choices and clicks, and then asserting on the tiles, the ScoreManager singleton and
 * the rendered screen text. Each test builds its own fixture in a using block. Boards are strings
 * of space-separated cells with rows split by '/', and "." marks an empty cell.
 */
using System.Linq;
using StandIn;
using Tetraswipe;
using Xunit;

/// <summary>The rules the features rest on, played out on saved boards.</summary>
public class RuleTests
{
    /// <summary>
    /// Pads a short board to five rows, so "A . . . B" becomes that row over four empty rows. Any
    /// rows past the fifth are dropped.
    /// </summary>
    private static string[] Board(string rows)
    {
        return (rows + "/. . . . ./. . . . ./. . . . ./. . . . .").Split('/').Take(5).ToArray();
    }

    /// <summary>
    /// The cell colour is counted after the move, and score is the expected ScoreManager score
    /// after it.
    /// </summary>
    [Theory]
    [InlineData("A A A . A", "left", "A", 0, 4)]                                  // a line of four
    [InlineData(". . . . ./. . . . ./. . . . ./A . . . ./A A . A .", "left", "A", 0, 4)] // an L
    [InlineData("A A . A .", "left", "A", 3, 0)]                                  // three stay
    [InlineData("B B B * ./. . . . ./. . . . ./. . . . ./. . C . .", "up", "B", 0, 4)]  // multicolour completes a group
    [InlineData("A A * B B/A . . . B/. . . . ./. . . . ./. . C . .", "up", "B", 3, 4)]  // the first group keeps a shared multicolour
    public void GroupsOfFourOrMoreMerge(string rows, string move, string cell, int left, int score)
    {
        using GameFixture g = new GameFixture().Resume(Board(rows));
        g.Run(move);

        Assert.Equal(left, g.Count(cell));
        Assert.Equal(score, ScoreManager.Instance.score);
        // An empty combo label means a single merge with no cascade shows no combo.
        Assert.Equal("", ScoreManager.Instance.comboMultiplicatorText.text);
    }

    [Fact]
    public void AnOnionPeelsToItsInnerColourButTheRemoveBonusTakesItWhole()
    {
        using GameFixture g = new GameFixture().Resume(Board("AB A A . A/. . . . ./. . . . ./. . . . ./. . . . AC"));
        // Moving left merges the four A tiles, so the onion at the front is left as its inner B.
        g.Run("left");
        Assert.Equal("B", g.Rows()[0].Split(' ')[0]);
        Assert.Equal(0, g.Count("A"));

        // The remove bonus then clicks the cell at 4 0, which holds AC, and neither AC nor C may
        // remain.
        g.Run("bonus remove");
        g.Run("click 4 0");
        Assert.Equal(0, g.Count("AC") + g.Count("C"));
    }

    [Fact]
    public void ACascadeRaisesTheComboUntilAMoveWithoutAMerge()
    {
        using GameFixture g = new GameFixture().Resume(Board("AB A A . A/B B B . ."));
        g.Run("left");

        // The first merge counts four tiles at multiplier 1, and the B row completed by the
        // cascade counts four at multiplier 2. That gives 4 + 8 = 12.
        Assert.Equal(4 * 1 + 4 * 2, ScoreManager.Instance.score);
        Assert.Equal(3, ScoreManager.Instance.maxComboMultiplicator);
        Assert.Contains("combo x2\n", g.session.Screen());

        // A move with no merge resets the multiplier to 1 and the label to "combo -".
        g.Run("right");
        Assert.Equal(1, ScoreManager.Instance.GetComboMultiplicator());
        Assert.Contains("combo -\n", g.session.Screen());
    }

    [Fact]
    public void BonusesCostCoinsAndDisableWhenUnaffordable()
    {
        using GameFixture g = new GameFixture().Resume(Board("A . . . B"), coins: 60);
        Assert.Contains("bonus: ChangeBonus 25 on, MulticolorBonus 50 on, RemoveBonus 40 on\n", g.session.Screen());

        g.Run("bonus multicolor");
        // After buying the multicolour bonus for 50 of 60 coins, its price shows as 100. Both it
        // and RemoveBonus show as off.
        Assert.Contains("bonus: ChangeBonus 25 on, MulticolorBonus 100 off, RemoveBonus 40 off\n", g.session.Screen());

        g.Run("bonus change");
        g.Run("bonus remove");
        // Coins stay at 10 and the change price at 25, so the later bonus commands spend nothing
        // here.
        Assert.Equal(10, ScoreManager.Instance.coins);
        Assert.Equal(25, ScoreManager.Instance.GetBonusPrice(BonusType.ChangeBonus));
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
    }

    [Theory]
    [InlineData("A . . . B", 2)]
    [InlineData("A C A C A/B D B D B/C A . . .", 1)]
    public void TheNextMoveSpawnsTwoTilesUntilTheBoardIsHalfFull(string rows, int spawns)
    {
        using GameFixture g = new GameFixture().Resume(Board(rows));
        g.Run("down");
        int tiles = g.TileCount;
        // The "next:" line ends in "(small)" exactly when a single spawn is expected.
        Assert.Equal(spawns == 1, g.session.Screen().Split('\n').Single(l => l.StartsWith("next: ")).EndsWith("(small)"));

        g.Run("up");
        Assert.Equal(tiles + spawns, g.TileCount);
    }

    [Theory]
    [InlineData("A . B . .", "right", 3, 4)]
    [InlineData(". A . . B", "left", 0, 1)]
    [InlineData("A . B . .", "down", 3, 4)]
    [InlineData(". A . . B", "up", 0, 1)]
    public void AMovePacksEachLineTowardsItsEnd(string line, string move, int a, int b)
    {
        string[] cells = line.Split(' ');
        bool column = move == "up" || move == "down";
        // For a column move, each cell of the line starts its own row, so the line runs down
        // column 0.
        string[] rows = column ? cells.Select(c => c + " . . . .").ToArray() : Board(line);

        using GameFixture g = new GameFixture().Resume(rows);
        g.Run(move);

        string[] after = column ? g.Rows().Select(r => r.Split(' ')[0]).ToArray() : g.Rows()[0].Split(' ');
        Assert.Equal("A", after[a]);
        Assert.Equal("B", after[b]);
    }

    [Fact]
    public void ASavedGameLoadsAndSavesBackTheSameStrings()
    {
        using GameFixture g = new GameFixture().Resume(Board("AB C . . ./. . * . ."), next: "OCD0M001", score: 12);

        // The saved strings are compared verbatim, and the next-tiles string must come back
        // exactly as it was passed in.
        Assert.Equal("OAB00SC001M0012", PrefsCenter.SaveGameTiles);
        Assert.Equal("OCD0M001", PrefsCenter.SaveGameNextTiles);
        Assert.Equal(12, PrefsCenter.SaveGameScore);
        Assert.True(PrefsCenter.SaveGameUnfinishedGame);
        Assert.Contains("next: CD  *(small)\n   AB C  .  .  .  \n   .  .  *  .  .  \n", g.session.Screen());
        Assert.Contains("score 12 ", g.session.Screen());
    }
}
