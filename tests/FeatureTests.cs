/*
 * Each test starts a game through GameFixture, either from a fresh prefs file with Start or from a
 * stored unfinished game with Resume. It then drives the game with text commands through Run.
 * Assertions read the returned screen text, the board rows, the singleton managers, the
 * PrefsCenter values, the service calls recorded in Services.asked and the triggers each Animator
 * was told. Tests share static engine state, so GameFixture resets it for each test, and its
 * Dispose fails the test if the game logged an error.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using StandIn;
using Tetraswipe;
using UnityEngine;
using Xunit;

/// <summary>One test for each feature, played through the start program's scene and commands.</summary>
public class FeatureTests
{
    /// <summary>
    /// Five rows of five cells, top row first: simple tile A sits in the top-left corner, B in the
    /// top-right, and every other cell is empty.
    /// </summary>
    private static readonly string[] TwoTiles = { "A . . . B", ". . . . .", ". . . . .", ". . . . .", ". . . . ." };

    [Fact]
    public void FirstLaunchOpensTheMainMenuWith126CoinsAndNoBest()
    {
        using GameFixture g = new GameFixture().Start();

        // A fresh prefs file starts at 126 coins and best 0; the start itself counts one app
        // launch and signs in to the leaderboard.
        Assert.Contains("menu: best 0  coins 126", g.session.Screen());
        Assert.Equal(UI_State.MenuMain, UI_Manager.Instance.currentState);
        Assert.Equal(1, PrefsCenter.AppStartCount);
        Assert.Contains("leaderboard sign in", Services.asked);
    }

    [Fact]
    public void PlayStartsANewGameWithTwoTilesAndAFullPreview()
    {
        using GameFixture g = new GameFixture().Start();
        g.Run("play");

        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
        Assert.Equal(2, g.TileCount);
        // Every preview tile is filled. On a fresh prefs file the first play also tells the state
        // controller ShowTutorial and marks the game unfinished at once.
        Assert.All(g.session.scene.nextField.GetComponentsInChildren<TileNext>(), t => Assert.NotEqual(TileComplexType.EMPTY, t.GetComplexType()));
        Assert.Contains("ShowTutorial", g.Told);
        Assert.True(PrefsCenter.SaveGameUnfinishedGame);
    }

    [Fact]
    public void AnArrowKeySlidesTheTilesToTheEdgeAndSpawnsFromThePreview()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles);
        g.Run("right");

        // Row 0 goes from "A . . . B" to ". . . A B": A slides to column 3, stopped by B at the
        // edge. The two H tiles of the default preview SH00SH00 appear elsewhere on the board.
        Assert.Equal(new[] { "A", "B" }, g.Rows()[0].Split(' ').Skip(3));
        Assert.Equal(2, g.Count("H"));
        Assert.Equal(1, GameManager.Instance.GetMovesCount());
        Assert.Contains("Swipe", g.session.scene.audioSource.played);
    }

    [Fact]
    public void ADragTiltsTheBoardAndItsReleaseOrASwipeMakesTheMove()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles);

        // A 160-pixel drag to the right, not yet released, offsets only tiles that can move: A at
        // 0,0 gets a positive x offset, while B, already at the right edge, stays at 0.0, 0.0.
        string tilt = g.Run("drag 540 960 700 960");
        Assert.Matches(@"A@0,0\(\d+\.\d, 0\.0\)", tilt);
        Assert.DoesNotMatch(@"A@0,0\(0\.0", tilt);
        Assert.Contains("B@0,4(0.0, 0.0)", tilt);

        // Releasing the drag completes the same right move, so A lands in column 3.
        g.Run("release");
        Assert.Equal("A", g.Rows()[0].Split(' ')[3]);

        // A 260-pixel vertical swipe makes the second move; column 4 then reads, top to bottom,
        // three empty cells, B and an H.
        g.Run("swipe 540 960 540 700");
        Assert.Equal(2, GameManager.Instance.GetMovesCount());
        Assert.Equal(new[] { ".", ".", ".", "B", "H" }, g.Rows().Select(r => r.Split(' ')[4]));

        // A flick whose first step already passes the threshold moves too.
        g.Run("swipe 540 1400 540 400");
        Assert.Equal(3, GameManager.Instance.GetMovesCount());
    }

    [Fact]
    public void PauseSavesTheGameAndHoldsTheMovesUntilResumed()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles);
        // Cleared first, so that the later true can only come from the pause itself.
        PrefsCenter.SaveGameUnfinishedGame = false;

        g.Run("pause");
        Assert.True(PrefsCenter.SaveGameUnfinishedGame);
        Assert.Equal(GameplayState.Paused, GameManager.Instance.gameState);
        Assert.Equal(UI_State.GameplayPause, UI_Manager.Instance.currentState);
        // A move while paused is ignored: the count stays at the two tiles of TwoTiles.
        g.Run("down");
        Assert.Equal(2, g.TileCount);

        g.Run("resume");
        // After resuming, the same move goes through and spawns the two preview tiles, 2 + 2 = 4.
        g.Run("down");
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
        Assert.Equal(4, g.TileCount);
    }

    [Fact]
    public void AnUnfinishedGameResumesAfterARestart()
    {
        using GameFixture g = new GameFixture().Start();
        g.Run("play");
        g.Run("up");
        g.Run("left");
        // Only the screen text before the "controller:" marker is compared.
        string before = g.session.Screen().Split("controller:")[0];

        // Restart reseeds Random with 2 on the same prefs file, so matching text shows the board
        // came from the saved game rather than from the new seed.
        g.Restart();
        g.Run("play");

        Assert.Equal(before, g.session.Screen().Split("controller:")[0]);

        // A small second preview was saved for a move that spawns one tile.
        using GameFixture one = new GameFixture().Resume(TwoTiles, next: "SH00SH01");
        one.Run("right");
        Assert.Equal(1, one.Count("H"));
    }

    [Fact]
    public void AFullBoardEndsTheGameAndTheGameOverPanelPaysCoinsOnceDoubled()
    {
        // No two neighbours share a colour; moving right leaves two cells for the two spawns.
        using GameFixture g = new GameFixture().Resume(new[] { "A C A C .", "B D B D .", "C A C A C", "D B D B D", "A C A C A" }, score: 50);
        g.Run("right");

        Assert.Equal(GameplayState.GameOver, GameManager.Instance.gameState);
        Assert.Contains("ShowGameOver", g.Told);
        Assert.False(PrefsCenter.SaveGameUnfinishedGame);
        Assert.Equal(1, PrefsCenter.GamesCompleteQTY);
        Assert.Contains("achievement ACHIEVEMENT_ID_BEGINNER 100", Services.asked);
        Assert.Contains("score 50 to LEADERBOARD_ZEN", Services.asked);

        // The game over panel pays 100 coins for score 50. No best was stored before, so 50 is a
        // new best.
        g.Run("ui GameplayGameOver");
        Assert.Contains("game over: score 50  best 50  coins earned 100  NEW BEST  [double coins]", g.session.Screen());
        // Double is pressed twice but pays once: 126 + 100 doubled to 200 gives 326 coins, with a
        // single rewarded video.
        g.Run("double");
        g.Run("double");
        Assert.Contains("coins earned 200  NEW BEST\n", g.session.Screen());
        Assert.Equal(326, PrefsCenter.Coins);
        Assert.Single(Services.asked, a => a.StartsWith("rewarded video"));

        // The interstitial waits for the third completed game.
        Assert.DoesNotContain("interstitial show", Services.asked);
        // The game over above counts as the first game, and each play followed by HOME adds one.
        // So nothing shows after the first HOME, and the ad shows after the second.
        g.Run("play");
        g.Run("button HOME");
        Assert.DoesNotContain("interstitial show", Services.asked);
        g.Run("play");
        g.Run("button HOME");
        Assert.Contains("interstitial show", Services.asked);

        // The next one was loaded when the first showed, and shows three games later.
        for (int game = 0; game < 3; game++)
        {
            g.Run("play");
            g.Run("button HOME");
        }
        Assert.Equal(2, Services.asked.Count(a => a == "interstitial show"));
    }

    [Fact]
    public void TheChangeBonusRecoloursThePreviewForItsPrice()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles, next: "SA00SB00");
        // The preview starts as A and B, and the change gives neither colour back. The bonus costs
        // 25 here, 126 to 101, and its price then rises to 50.
        g.Run("bonus change");

        TileNext[] next = g.session.scene.nextField.GetComponentsInChildren<TileNext>();
        Assert.All(next, t => Assert.DoesNotContain(t.GetPrimaryType(), new[] { TileSimpleType.A, TileSimpleType.B }));
        Assert.Equal(101, ScoreManager.Instance.coins);
        Assert.Equal(50, ScoreManager.Instance.GetBonusPrice(BonusType.ChangeBonus));
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
    }

    [Fact]
    public void TheMulticolorBonusMakesThePreviewMulticolour()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles);
        // Resume stores the multicolor price as 50, so coins fall from 126 to 76 and the price
        // doubles to 100; both preview tiles print as *.
        g.Run("bonus multicolor");

        Assert.Contains("next: *  *\n", g.session.Screen());
        Assert.Equal(76, ScoreManager.Instance.coins);
        Assert.Equal(100, ScoreManager.Instance.GetBonusPrice(BonusType.MulticolorBonus));
        Assert.Contains("analytics Gameplay_Bonus_Multicolor", Services.asked);
    }

    [Fact]
    public void TheRemoveBonusTakesTheClickedTileAndASecondPressCancelsIt()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles);

        // The first press arms the bonus and the second disarms it, so the click at 0,0 that
        // follows removes nothing and costs nothing.
        g.Run("bonus remove");
        Assert.Equal(GameplayState.WaitingForBonusUsed, GameManager.Instance.gameState);
        g.Run("bonus remove");
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
        g.Run("click 0 0");
        Assert.Equal(2, g.TileCount);
        Assert.Equal(126, ScoreManager.Instance.coins);

        // Armed again, the click takes A off 0,0 for the stored price 40, 126 to 86, and the price
        // doubles to 80.
        g.Run("bonus remove");
        g.Run("click 0 0");
        Assert.Equal(". . . . B", g.Rows()[0]);
        Assert.Equal(86, ScoreManager.Instance.coins);
        Assert.Equal(80, ScoreManager.Instance.GetBonusPrice(BonusType.RemoveBonus));
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
    }

    [Theory]
    [InlineData("MenuSocialStartupLogin", "MenuSocialStartupLogin MenuMain", "MenuSocialStartupLogin:Hide")]
    [InlineData("MenuMain", "MenuMain", "UI_Manager:Bool_Quit=True")]
    [InlineData("MenuSettings", "MenuMain MenuSettings", "MenuSettings:Hide")]
    [InlineData("MenuAbout", "MenuMain MenuAbout", "MenuAbout:Hide")]
    [InlineData("MenuTutorial", "CanvasGameplayZen MenuTutorial", "MenuTutorial:Hide")]
    [InlineData("MenuVK", "MenuVK", "UI_Manager:HideVK")]
    [InlineData("MenuVKFriends", "MenuVKFriends", "UI_Manager:HideVKFriends")]
    [InlineData("GameplayPrepare", "", "")]
    [InlineData("GameplayNewGame", "CanvasGameplayZen", "")]
    [InlineData("GameplayMain", "CanvasGameplayZen", "UI_Manager:ShowPause")]
    [InlineData("GameplayPause", "CanvasGameplayZen GameplayPause", "GameplayPause:Hide")]
    [InlineData("GameplayGameOver", "CanvasGameplayZen GameplayGameOver", "UI_Manager:Bool_ToMainMenu=True")]
    [InlineData("GameplayRate", "CanvasGameplayZen GameplayRate", "GameplayRate:Hide")]
    [InlineData("ClearScoreConfirm", "MenuMain MenuSettings MessageYesNo", "MessageYesNo:NO")]
    [InlineData("QuitConfirm", "MenuMain MessageYesNo", "MessageYesNo:NO")]
    public void EachScreenShowsItsPanelsAndTheBackButtonLeavesIt(string state, string on, string back)
    {
        using GameFixture g = new GameFixture().Start();
        g.Run("play");

        // Run returns the screen, whose "on:" line lists the visible panels for the chosen UI
        // state. Play runs first for every state.
        Assert.Contains("on: " + on + "\n", g.Run("ui " + state));
        UI_Manager ui = UI_Manager.Instance;
        Animator[] animators = new[] { ui.gameObject, ui.gameplayPause, ui.gameplayGameOver, ui.gameplayRate, ui.menuSocialStartupLogin, ui.menuMain,
            ui.menuSettings, ui.menuAbout, ui.menuTutorial, ui.menuVK, ui.menuVKFriends, ui.messageYesNo }.Select(s => s.GetComponent<Animator>()).ToArray();
        // Each animator's trigger count is taken before the back key, so only triggers fired by
        // esc are compared. An empty back, as for GameplayPrepare, means esc fires none.
        int[] before = animators.Select(a => a.told.Count).ToArray();
        g.Run("esc");

        // Each new trigger is written as the animator's object name, a colon and the trigger, in
        // the order of the animators array.
        string told = string.Join(" ", animators.SelectMany((a, i) => a.told.Skip(before[i]).Select(t => a.gameObject.name + ":" + t)));
        Assert.Equal(back, told);
    }

    [Fact]
    public void TheBackButtonPausesAndUnpausesPlay()
    {
        using GameFixture g = new GameFixture().Start();
        g.Run("play");
        g.Run("esc");
        Assert.Equal(GameplayState.Paused, GameManager.Instance.gameState);
        // To resume, the UI is first switched to GameplayPause, whose back key hides the pause and
        // play goes on.
        g.Run("ui GameplayPause");
        g.Run("esc");
        Assert.Equal(GameplayState.Playing, GameManager.Instance.gameState);
    }

    [Theory]
    [InlineData("ClearScoreConfirm", "Delete all progress?")]
    [InlineData("QuitConfirm", "Quit the game?")]
    public void TheYesNoDialogAsksItsQuestion(string state, string header)
    {
        using GameFixture g = new GameFixture().Start();

        // The screen returned by Run carries the dialog's header on its "message:" line.
        Assert.Contains("message: " + header + "\n", g.Run("ui " + state));
    }

    [Fact]
    public void DeleteProgressResetsCoinsBestAndTheSavedGame()
    {
        using GameFixture g = new GameFixture().Resume(TwoTiles, score: 30, coins: 500);
        // Resume stored 30 as the score and 500 coins, and the main menu shows that 30 as the
        // best.
        g.Run("ui MenuMain");
        Assert.Contains("menu: best 30  coins 500", g.session.Screen());

        // Delete goes back to first-launch values, coins 126 and best 0, yet AppStartCount stays
        // 1.
        g.Run("delete");

        Assert.Contains("menu: best 0  coins 126", g.session.Screen());
        Assert.False(PrefsCenter.SaveGameUnfinishedGame);
        Assert.Equal(1, PrefsCenter.AppStartCount);
    }

    [Fact]
    public void TheTimerCountsDownInTenthsNearTheEndAndExpires()
    {
        using GameFixture g = new GameFixture().Start();
        Timer timer = g.session.scene.timer;
        // Early on the timer shows whole seconds: after 2.5 s of 10, the 7.5 left shows as 7.
        // After another 3.15 s, the 4.35 left shows in tenths as 4.3.
        g.Run("timer 10");
        g.Run("wait 2.5");
        Assert.Contains("timer: 7\n", g.session.Screen());
        g.Run("wait 3.15");
        Assert.Contains("timer: 4.3\n", g.session.Screen());
        Assert.False(timer.GetExpiredStatus());
        // Another 5 s passes the end, 10.65 s in all; the display stops at 0.0, after one Tick for
        // each of the 10 seconds.
        g.Run("wait 5");

        Assert.Contains("timer: 0.0\n", g.session.Screen());
        Assert.True(timer.GetExpiredStatus());
        Assert.Equal(10, timer.timerAnim.told.Count(t => t == "Tick"));

        // Added or removed seconds move the next tick with them: one tick a second.
        g.Run("timer 10");
        // Ten ticks came before. Adding 5 s after half a second, then waiting 1 s, gives the 11th;
        // removing 10 s and waiting 1 s gives the 12th.
        g.Run("wait 0.5");
        timer.AddTime(5);
        g.Run("wait 1");
        Assert.Equal(11, timer.timerAnim.told.Count(t => t == "Tick"));
        timer.RemoveTime(10);
        g.Run("wait 1");
        Assert.Equal(12, timer.timerAnim.told.Count(t => t == "Tick"));
    }

    [Fact]
    public void TheDownloaderFetchesAFileAndALocalServerAndReportsAnError()
    {
        using GameFixture g = new GameFixture().Start();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "from a file");
        // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
        // HttpListener can take that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // Answers exactly one request with the 13 bytes of "from a server", then closes the
        // response.
        Task serve = Task.Run(() =>
        {
            HttpListenerContext context = server.GetContext();
            byte[] body = System.Text.Encoding.UTF8.GetBytes("from a server");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });

        // Each download command waits for the load and reports the byte count and text: "from a
        // file" is 11 bytes, "from a server" 13.
        Assert.StartsWith("downloaded 11 bytes: from a file\n", g.Run("download file://" + file));
        Assert.StartsWith("downloaded 13 bytes: from a server\n", g.Run("download http://127.0.0.1:" + port + "/data"));
        // A missing file makes File.ReadAllBytes throw, and its exception message becomes the
        // download error.
        Assert.StartsWith("download failed: ", g.Run("download file://" + file + ".missing"));
        File.Delete(file);
    }
}
