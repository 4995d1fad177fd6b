/*
 * Drives the built scene from typed lines. The constructor builds the scene, runs one frame, opens
 * the main menu and lets the game settle. Each Run splits a line and hands it to Execute, which
 * turns it into simulated keys, touches and button clicks, or into direct calls on the managers.
 * Run then runs frames until the game is idle and returns the gathered notes followed by Screen's
 * text dump. Screen reads the active panels, the score texts, the preview and the board. From the
 * controller, sound and service logs it prints only the entries added since the last print,
 * tracked by three counters.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using com.calroRix.VkUnityPlugin;

/// <summary>
/// The host's part in play: starts the scene on the main menu, turns typed commands into key
/// presses, touches and button presses, runs frames until the game waits again, and prints the
/// screen as text.
/// </summary>
public class Session
{
    /// <summary>
    /// Run returns this text for any line Execute rejects.
    /// </summary>
    public const string Usage = "commands: up | down | left | right | esc | swipe X1 Y1 X2 Y2 | drag X1 Y1 X2 Y2 | release | play | pause | resume"
        + " | button PAUSE|CONTINUE|HOME | bonus change|multicolor|remove | click ROW COL | double | delete | ui STATE | wait SECONDS"
        + " | timer SECONDS | download URL | quit";

    public readonly Scene scene;

    /// <summary>
    /// Lines gathered during a command, such as download results and the tilt report; they are
    /// printed ahead of the screen and cleared after each Run.
    /// </summary>
    private readonly StringBuilder notes = new StringBuilder();
    /// <summary>
    /// The number of entries already printed from each log, so each entry appears once.
    /// </summary>
    private int toldShown, playedShown, askedShown;
    /// <summary>
    /// Kept after a drag, so that release ends the touch where the drag stopped; before any drag it
    /// is (0, 0).
    /// </summary>
    private Vector2 dragEnd;
    /// <summary>
    /// Set only by drag, so Run reports tile offsets once the frames have settled.
    /// </summary>
    private bool showTilt;

    public Session()
    {
        scene = Scene.Build();
        // One frame runs before the UI is switched to the main menu.
        Host.Frame();
        // The state controller's entry state.
        UI_Manager.Instance.ChangeUIByGameMode();
        UI_Manager.Instance.ChangeActiveUI("MenuMain");
        Host.RunUntilIdle();
    }

    /// <summary>
    /// Runs one command and the frames after it, and returns what to print: the screen, or the
    /// usage line for a command it does not know. Null means quit.
    /// </summary>
    public string Run(string line)
    {
        // Blank or whitespace-only input gives no words and just reprints the screen.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return Screen();
        if (words[0] == "quit")
            return null;
        try
        {
            // A rejected command returns the usage text at once, and no frames run.
            if (!Execute(words))
                return Usage;
        }
        catch (Exception e)
        {
            // As in the engine, a fault in a handler is logged and the game goes on.
            Host.Fail(e);
        }
        // Frames run even after a handler threw, so the game carries on from the same state.
        Host.RunUntilIdle();
        if (showTilt)
            notes.AppendLine(Tilt());
        showTilt = false;
        string printed = notes + Screen();
        notes.Clear();
        return printed;
    }

    /// <summary>
    /// Every word after the first is parsed with the invariant culture; a word that fails becomes
    /// NaN. The result is true only when there are exactly count values, all non-negative. For
    /// example, "click 2 3" passes for count 2, while "click 2" and "wait -1" fail.
    /// </summary>
    private static bool Numbers(string[] words, int count, out float[] values)
    {
        values = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
        return values.Length == count && values.All(v => !float.IsNaN(v) && v >= 0);
    }

    private bool Execute(string[] words)
    {
        // An argument is taken only when the line has exactly two words.
        string arg = words.Length == 2 ? words[1] : null;
        float[] n;
        // Commands that take no argument reject any extra word, so "up 3" prints the usage text.
        if (words.Length != 1 && new[] { "up", "down", "left", "right", "esc", "release", "play", "pause", "resume", "double", "delete" }.Contains(words[0]))
            return false;
        switch (words[0])
        {
            case "up": Host.PressKey(KeyCode.UpArrow); return true;
            case "down": Host.PressKey(KeyCode.DownArrow); return true;
            case "left": Host.PressKey(KeyCode.LeftArrow); return true;
            case "right": Host.PressKey(KeyCode.RightArrow); return true;
            case "esc": Host.PressKey(KeyCode.Escape); return true;
            // Ten Moved steps at tenths of the path follow Began. For example, "swipe 0 0 100 0"
            // moves to x = 10, 20 and so on up to 100. Only swipe adds Ended; drag leaves the
            // finger down.
            case "swipe":
            case "drag":
                if (!Numbers(words, 4, out n))
                    return false;
                Vector2 dragStart = new Vector2(n[0], n[1]);
                dragEnd = new Vector2(n[2], n[3]);
                // A finger moves over several frames, so the board tilts before the swipe is long
                // enough to confirm its direction.
                Host.Touch(TouchPhase.Began, dragStart);
                for (int step = 1; step <= 10; step++)
                    Host.Touch(TouchPhase.Moved, dragStart + (dragEnd - dragStart) * (step / 10f));
                if (words[0] == "swipe")
                    Host.Touch(TouchPhase.Ended, dragEnd);
                showTilt = words[0] == "drag";
                return true;
            case "release":
                // The touch ends at the last drag end point.
                Host.Touch(TouchPhase.Ended, dragEnd);
                return true;
            case "play":
                UI_Manager.Instance.ChangeActiveUI("GameplayMain");
                GameManager.Instance.ChangeMode(GameMode.ZEN);
                GameManager.Instance.StartANewGame();
                return true;
            case "pause":
                GameManager.Instance.PauseGame();
                UI_Manager.Instance.ChangeActiveUI("GameplayPause");
                return true;
            case "resume":
                GameManager.Instance.UnPauseGame();
                UI_Manager.Instance.ChangeActiveUI("GameplayMain");
                return true;
            case "button":
                if (arg != "PAUSE" && arg != "CONTINUE" && arg != "HOME")
                    return false;
                UI_Manager.Instance.ReactOnButton(arg);
                return true;
            case "bonus":
                Button bonus = arg == "change" ? scene.buttonBonusChange : arg == "multicolor" ? scene.buttonBonusMulticolor : arg == "remove" ? scene.buttonBonusRemove : null;
                if (bonus == null)
                    return false;
                Host.Click(bonus);
                return true;
            case "click":
                // Rows and columns run from 0 to 4, and a fractional value is truncated, so 2.7
                // picks row 2. A cell with no tile does nothing but still counts as a known
                // command.
                if (!Numbers(words, 2, out n) || n[0] > 4 || n[1] > 4)
                    return false;
                Tile tile = scene.gameField.GetComponentsInChildren<Tile>().FirstOrDefault(t => t.indRow == (int)n[0] && t.indCol == (int)n[1]);
                if (tile != null)
                    Host.Click(tile.GetComponent<Button>());
                return true;
            case "double":
                Host.Click(scene.buttonDoubleCoins);
                return true;
            case "delete":
                GameManager.Instance.DeleteProgress();
                return true;
            case "ui":
                // The argument must match a UI_State name exactly, including its case.
                if (arg == null || !Enum.GetNames(typeof(UI_State)).Contains(arg))
                    return false;
                UI_Manager.Instance.ChangeActiveUI(arg);
                return true;
            case "wait":
                if (!Numbers(words, 1, out n))
                    return false;
                Host.RunSeconds(n[0]);
                return true;
            case "timer":
                if (!Numbers(words, 1, out n))
                    return false;
                // The seconds are truncated to whole numbers before the countdown starts.
                scene.timer.SetTimer((int)n[0]);
                scene.timer.StartCountdown();
                return true;
            case "download":
                if (arg == null)
                    return false;
                // The callback writes to notes, so its result is printed with the screen of the
                // Run during which it fires.
                scene.downloader.download(new DownloadRequest
                {
                    url = arg,
                    onFinished = d => notes.AppendLine(d.DownloadResult.error != null
                        ? "download failed: " + d.DownloadResult.error
                        : "downloaded " + d.DownloadResult.bytes.Length + " bytes: " + d.DownloadResult.text.Trim())
                });
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// SIMPLE shows the primary type's name, ONION joins the primary and secondary names,
    /// MULTICOLOR shows "*", and any other type shows ".".
    /// </summary>
    public static string Cell(TileComplexType type, TileSimpleType primary, TileSimpleType secondary)
    {
        switch (type)
        {
            case TileComplexType.SIMPLE: return primary.ToString();
            case TileComplexType.ONION: return primary.ToString() + secondary;
            case TileComplexType.MULTICOLOR: return "*";
            default: return ".";
        }
    }

    public Tile[,] Board()
    {
        // The array is indexed by each tile's indRow and indCol; cells with no tile stay null.
        Tile[,] board = new Tile[5, 5];
        foreach (Tile t in scene.gameField.GetComponentsInChildren<Tile>())
            board[t.indRow, t.indCol] = t;
        return board;
    }

    /// <summary>Each board tile's offset from the centre of its cell.</summary>
    private string Tilt()
    {
        Vector2 cell = GamePlayZen.Instance.gridManager.GetCellSize();
        // Tiles are listed row by row, ordered by row × 5 + column.
        return "tilt (each tile's offset from its cell):" + string.Concat(scene.gameField.GetComponentsInChildren<Tile>().OrderBy(t => t.indRow * 5 + t.indCol).Select(t =>
        {
            // A cell's centre is expected at (width × (col + 0.5), −height × (row + 0.5)), with
            // rows going down. For example, with 200 by 200 cells, row 1, column 2 is expected at
            // (500, −300).
            Vector2 offset = t.GetComponent<RectTransform>().anchoredPosition - new Vector2(cell.x * (0.5f + t.indCol), -cell.y * (0.5f + t.indRow));
            return " " + Cell(t.GetComplexType(), t.GetPrimaryType(), t.GetSecondaryType()) + "@" + t.indRow + "," + t.indCol + offset;
        }));
    }

    private static string Since<T>(System.Collections.Generic.List<T> list, ref int shown)
    {
        // Only the entries from shown onward are joined; then shown moves to the list's count.
        string text = string.Join(", ", list.Skip(shown));
        shown = list.Count;
        return text;
    }

    public string Screen()
    {
        UI_Manager ui = UI_Manager.Instance;
        ScoreManager score = ScoreManager.Instance;
        StringBuilder s = new StringBuilder();
        GameObject[] screens = { ui.canvasGameplayZen, ui.gameplayPause, ui.gameplayGameOver, ui.gameplayRate, ui.menuSocialStartupLogin, ui.menuMain,
            ui.menuSettings, ui.menuAbout, ui.menuTutorial, ui.menuVK, ui.menuVKFriends, ui.messageYesNo };
        // The "on" part lists the names of whichever of these screens are active.
        s.AppendLine("state: " + GameManager.Instance.GetCurrentGameState() + "   screen: " + ui.currentState
            + "   on: " + string.Join(" ", screens.Where(g => g.activeSelf).Select(g => g.name)));
        if (ui.menuMain.activeSelf)
            s.AppendLine("menu: best " + score.hiScoreTextMainMenu.text + "  coins " + score.coinsTextMainMenu.text);
        if (ui.messageYesNo.activeSelf)
            s.AppendLine("message: " + ui.messageYesNo.GetComponent<MessageYesNoController>().headerText.text);
        if (ui.gameplayGameOver.activeSelf)
        {
            PanelGameOverManager p = scene.panelGameOver;
            s.AppendLine("game over: score " + p.scoreTextGameover.text + "  best " + p.hiScoreTextGameover.text + "  coins earned " + p.coinsEarnedText.text
                + (p.panelNewBest.activeSelf ? "  NEW BEST" : "") + (p.buttonDoubleCoins.activeSelf ? "  [double coins]" : ""));
        }
        // The timer line is printed only while the timer text is not empty.
        if (scene.timer.timerText.text.Length > 0)
            s.AppendLine("timer: " + scene.timer.timerText.text);
        if (ui.canvasGameplayZen.activeSelf)
        {
            s.AppendLine("score " + score.scoreText.text + "  best " + score.hiScoreText.text + "  coins " + score.coinsText.text
                + "  combo " + (score.comboMultiplicatorText.text.Length > 0 ? score.comboMultiplicatorText.text : "-"));
            s.AppendLine("bonus: " + string.Join(", ", score.bonusShop.Select(b =>
            {
                // The button is the price text's parent, as Scene's Price builds it.
                GameObject button = b.bonusText.transform.parent.gameObject;
                return b.bonusType + " " + b.bonusText.text + (button.GetComponent<Button>().interactable ? " on" : " off")
                    + (button.GetComponent<ButtonToggleBonus>().activeState.activeSelf ? " (in use)" : "");
            })));
            // Preview tiles are ordered by ind; an empty one shows as "-".
            s.AppendLine("next: " + string.Join("  ", scene.nextField.GetComponentsInChildren<TileNext>().OrderBy(t => t.ind).Select(t =>
                (t.GetComplexType() == TileComplexType.EMPTY ? "-" : Cell(t.GetComplexType(), t.GetPrimaryType(), t.GetSecondaryType())) + (t.isSmall ? "(small)" : ""))));
            Tile[,] board = Board();
            for (int r = 0; r < 5; r++)
            {
                s.Append("   ");
                for (int c = 0; c < 5; c++)
                    s.Append((board[r, c] == null ? "." : Cell(board[r, c].GetComplexType(), board[r, c].GetPrimaryType(), board[r, c].GetSecondaryType())).PadRight(3));
                s.AppendLine();
            }
        }
        // These three lines show only what each log gained since the last screen.
        s.AppendLine("controller: " + Since(scene.stateController.told, ref toldShown));
        s.AppendLine("sounds: " + Since(scene.audioSource.played, ref playedShown));
        s.Append("asked: " + Since(Services.asked, ref askedShown));
        return s.ToString();
    }
}
