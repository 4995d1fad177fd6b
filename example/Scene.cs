/*
 * Builds the whole game scene in code and hands back the pieces the host needs to drive and read
 * it. Every object hangs under one root that stays inactive while components are added, inspector
 * fields are set and managers are cross-linked. Those links include the shared state controller,
 * the grids and their bottom layers, the score texts and the bonus buttons. The root is activated
 * only at the end. The public fields keep the objects that Session later clicks, reads or logs
 * from. Small private helpers build the shapes that repeat: tiles, panels, number texts, bonus
 * buttons and prices.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.calroRix.VkUnityPlugin;

/// <summary>
/// The game's scene, built in code as the engine would load it: one root, inactive while its
/// objects get their inspector values, then activated so that every Awake runs.
/// </summary>
public class Scene
{
    /// <summary>
    /// The single parent of the scene; it is inactive for all of Build, so no component under it
    /// wakes before its fields are filled in.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// One Animator shared by UI_Manager and GameStateParametersManager; Session prints the entries
    /// of its told list.
    /// </summary>
    public Animator stateController;
    /// <summary>
    /// The source AudioManager plays through; Session prints the entries of its played list.
    /// </summary>
    public AudioSource audioSource;
    /// <summary>
    /// Session finds the board's Tile children under this object, and the preview's TileNext
    /// children under nextField.
    /// </summary>
    public GameObject gameField;
    public GameObject nextField;
    /// <summary>
    /// The three bonus buttons also parent their price texts, which Session uses to get back from a
    /// price to its button.
    /// </summary>
    public Button buttonBonusChange, buttonBonusMulticolor, buttonBonusRemove, buttonDoubleCoins;
    public PanelGameOverManager panelGameOver;
    public Timer timer;
    public Downloader downloader;

    /// <summary>
    /// A null parent leaves the new object unparented; otherwise it becomes a child of parent.
    /// </summary>
    private static GameObject Make(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Returns the added component rather than the object, so callers reach the object through its
    /// gameObject.
    /// </summary>
    private static T Make<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Sets size and anchored position on the object's RectTransform; x and y default to 0, e.g.
    /// Rect(field, 1000, 1000, 540, 960) gives a 1000 by 1000 rect anchored at (540, 960).
    /// </summary>
    private static RectTransform Rect(GameObject go, float width, float height, float x = 0, float y = 0)
    {
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    /// <summary>A number text as the score panels use it.</summary>
    private static TextMeshProUGUI Number(string name, GameObject parent)
    {
        TextMeshProUGUI text = Make<TextMeshProUGUI>(name, parent);
        // The changer sits on the same object as the text it drives.
        text.gameObject.AddComponent<UI_CurveNumberChanger>();
        return text;
    }

    private static GameObject Panel(string name, GameObject parent)
    {
        GameObject panel = Make(name, parent);
        // Each screen panel carries its own Animator.
        panel.AddComponent<Animator>();
        return panel;
    }

    /// <summary>The children that Tile and TileNext look up in Awake.</summary>
    private static GameObject TileBody(string name, GameObject parent)
    {
        GameObject tile = Make(name, parent);
        Make<Image>("primaryImage", tile);
        GameObject secondary = Make("secondary", tile);
        // Both of these sit under "secondary", not directly under the tile, so anything looking
        // them up needs that path.
        Make<Image>("secondaryImage", secondary);
        Make<Image>("secondaryBorder", secondary);
        tile.AddComponent<Animator>();
        return tile;
    }

    /// <summary>
    /// The listener is added once at build time; every later click calls onClick.
    /// </summary>
    private static Button Button(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Make<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    public static Scene Build()
    {
        Scene s = new Scene();
        s.root = new GameObject("Scene");
        // Deactivated before anything is added, so the Awake calls wait until the final
        // SetActive(true).
        s.root.SetActive(false);

        // The camera gets no settings.
        Make<Camera>("Main Camera", s.root);
        // No game is running until Play starts one, so the moves wait.
        Make<GameManager>("GameManager", s.root).gameState = GameplayState.Paused;

        // UI
        UI_Manager ui = Make<UI_Manager>("UI_Manager", s.root);
        // The Animator goes on UI_Manager's own object and the same reference is handed to
        // GameStateParametersManager, so both work against one controller.
        s.stateController = ui.gameObject.AddComponent<Animator>();
        ui.gameStateController = s.stateController;
        Make<GameStateParametersManager>("GameStateParametersManager", s.root).gameStateController = s.stateController;

        // Three canvases under UI_Manager: gameplay, message screens and UI effects, the last
        // holding the timer.
        ui.canvasGameplayZen = Make("CanvasGameplayZen", ui.gameObject);
        ui.canvasMessages = Make("CanvasMessages", ui.gameObject);
        ui.canvasUIEffects = Make("CanvasUIEffects", ui.gameObject);

        // Gameplay: board, preview, pools and bonus buttons
        GamePlayZen zen = Make<GamePlayZen>("GamePlayZen", ui.canvasGameplayZen);
        // The same object is stored in the scene and in GamePlayZen.
        s.gameField = zen.gameField = Make("gameField", zen.gameObject);
        Rect(s.gameField, 1000, 1000, 540, 960);
        GridManager grid = zen.gridManager = s.gameField.AddComponent<GridManager>();
        grid.curveBasedMoveTween = s.gameField.AddComponent<CurveBasedMoveTween>();
        // A 5 by 5 board; Session's Board array and its click range of 0 to 4 assume this size.
        grid.countRow = 5;
        grid.countCol = 5;

        GameObject fieldBottom = Make("gameFieldBottom", zen.gameObject);
        Rect(fieldBottom, 1000, 1000, 540, 960);
        // The bottom layer matches the board at 5 by 5.
        GridManagerBottom gridBottom = fieldBottom.AddComponent<GridManagerBottom>();
        gridBottom.countRow = 5;
        gridBottom.countCol = 5;
        // 25 = 5 × 5 cells, each with its own matchEffect particle child; changing countRow or
        // countCol needs this count changed with it.
        for (int i = 0; i < 25; i++)
        {
            GameObject cell = Make("TileBottom", fieldBottom);
            cell.AddComponent<TileBottom>();
            Make<ParticleSystem>("matchEffect", cell);
        }

        s.nextField = zen.nextField = Make("nextField", zen.gameObject);
        Rect(s.nextField, 400, 200, 540, 1600);
        // The preview holds two tiles.
        NextGridManager nextGrid = zen.nextGridManager = s.nextField.AddComponent<NextGridManager>();
        nextGrid.curveBasedMoveTween = s.nextField.AddComponent<CurveBasedMoveTween>();
        nextGrid.count = 2;
        GameObject nextBottom = Make("nextFieldBottom", zen.gameObject);
        Rect(nextBottom, 400, 200, 540, 1600);
        NextGridManagerBottom nextGridBottom = nextBottom.AddComponent<NextGridManagerBottom>();
        // One row of two bottom cells, one under each preview tile.
        nextGridBottom.countRow = 1;
        nextGridBottom.countCol = 2;
        // Each pass adds one preview tile body and its bottom cell, so both layers stay at two.
        for (int i = 0; i < 2; i++)
        {
            TileBody("TileNext", s.nextField).AddComponent<TileNext>();
            Make<TileNextBottom>("TileNextBottom", nextBottom);
        }

        zen.tilesPool = Make("tilesPool", zen.gameObject);
        // 25 pooled tiles, enough to fill every cell of the 5 by 5 board.
        for (int i = 0; i < 25; i++)
        {
            GameObject body = TileBody("Tile", zen.tilesPool);
            ShakeEffect shake = body.AddComponent<ShakeEffect>();
            // The shake rotates only the primaryImage child, not the whole tile.
            shake.objRectTransform = body.transform.Find("primaryImage").GetComponent<RectTransform>();
            shake.shakeRot = true;
            shake.curveBasedRot = true;
            // The rotation follows a curve from -1 to 1, with a period of 0.3 s varied by 0.2 and
            // at most 5 degrees of angle.
            shake.curveRot = AnimationCurve.EaseInOut(0, -1, 1, 1);
            shake.periodBaseRot = 0.3f;
            shake.periodVarianceRot = 0.2f;
            shake.maxAngleRot = 5f;
            shake.randomizeRot = true;
            // The Tile component must exist before its ClickEventAction can be bound to the tile's
            // own Button.
            Tile tile = body.AddComponent<Tile>();
            body.AddComponent<Button>().onClick.AddListener(tile.ClickEventAction);
        }
        zen.sortPool = Make("sortPool", zen.gameObject);

        // Each bonus button's click calls the matching GamePlayZen activation method.
        s.buttonBonusChange = BonusButton("ButtonBonusChange", zen.gameObject, BonusType.ChangeBonus, zen.ActivateChangeBonus);
        s.buttonBonusMulticolor = BonusButton("ButtonBonusMulticolor", zen.gameObject, BonusType.MulticolorBonus, zen.ActivateMulticolorBonus);
        s.buttonBonusRemove = BonusButton("ButtonBonusRemove", zen.gameObject, BonusType.RemoveBonus, zen.ActivateRemoveBonus);
        // GamePlayZen is given only the multicolour and remove button objects; the change button
        // is reached through the scene only.
        zen.buttonBonusMulticolor = s.buttonBonusMulticolor.gameObject;
        zen.buttonBonusRemove = s.buttonBonusRemove.gameObject;

        MatchManager match = zen.matchManager = Make<MatchManager>("MatchManager", s.root);
        match.curveBasedMatchTween = match.gameObject.AddComponent<CurveBasedMatchTween>();
        // The match manager works against the board's bottom layer.
        match.gridManagerBottom = gridBottom;

        AnimationManager animations = Make<AnimationManager>("AnimationManager", s.root);
        animations.gameField = s.gameField;
        animations.nextField = s.nextField;

        BuildContent(Make<TileContentHolder>("TileContentHolder", s.root));

        // Score texts and the bonus shop
        ScoreManager score = Make<ScoreManager>("ScoreManager", s.root);
        // Each text goes into both the general and the Zen field, so either reference updates the
        // same text.
        score.scoreText = score.scoreTextZen = Number("ScoreText", ui.canvasGameplayZen);
        score.hiScoreText = score.hiScoreTextZen = Number("BestText", ui.canvasGameplayZen);
        score.coinsText = score.coinsTextZen = Number("CoinsText", ui.canvasGameplayZen);
        score.comboMultiplicatorText = score.comboMultiplicatorTextZen = Make<TextMeshProUGUI>("ComboText", ui.canvasGameplayZen);
        score.comboMultiplicatorTextZen.gameObject.AddComponent<Animator>();
        // coinsCurve takes whatever coinsCurveZen holds at this point; Build does not set it.
        score.coinsCurve = score.coinsCurveZen;
        // Three prices of 25, 50 and 40 coins; each current price starts at its base price.
        score.bonusShop = new[]
        {
            Price(BonusType.ChangeBonus, 25, s.buttonBonusChange),
            Price(BonusType.MulticolorBonus, 50, s.buttonBonusMulticolor),
            Price(BonusType.RemoveBonus, 40, s.buttonBonusRemove)
        };

        // Screens
        ui.gameplayPause = Panel("GameplayPause", ui.canvasMessages);
        ui.gameplayGameOver = Panel("GameplayGameOver", ui.canvasMessages);
        ui.gameplayRate = Panel("GameplayRate", ui.canvasMessages);
        ui.menuSocialStartupLogin = Panel("MenuSocialStartupLogin", ui.canvasMessages);
        ui.menuMain = Panel("MenuMain", ui.canvasMessages);
        ui.menuSettings = Panel("MenuSettings", ui.canvasMessages);
        ui.menuAbout = Panel("MenuAbout", ui.canvasMessages);
        ui.menuTutorial = Panel("MenuTutorial", ui.canvasMessages);
        ui.menuVK = Panel("MenuVK", ui.canvasMessages);
        ui.menuVKFriends = Panel("MenuVKFriends", ui.canvasMessages);
        ui.messageYesNo = Panel("MessageYesNo", ui.canvasMessages);

        // The main menu has its own best and coins texts, separate from the gameplay ones.
        score.hiScoreTextMainMenu = Number("BestText", ui.menuMain);
        score.coinsTextMainMenu = Number("CoinsText", ui.menuMain);

        // The game over manager lives on the game over panel and gets the panel's texts and button
        // as children.
        s.panelGameOver = ui.gameplayGameOver.AddComponent<PanelGameOverManager>();
        s.panelGameOver.panelNewBest = Make("PanelNewBest", ui.gameplayGameOver);
        s.panelGameOver.scoreTextGameover = Number("ScoreText", ui.gameplayGameOver);
        // The best text here is a plain text, without the number changer the other game over texts
        // carry.
        s.panelGameOver.hiScoreTextGameover = Make<TextMeshProUGUI>("BestText", ui.gameplayGameOver);
        s.panelGameOver.coinsEarnedText = Number("CoinsEarnedText", ui.gameplayGameOver);
        // Pressing the double coins button calls the panel's TryDoubleCoins.
        s.buttonDoubleCoins = Button("ButtonDoubleCoins", ui.gameplayGameOver, s.panelGameOver.TryDoubleCoins);
        s.panelGameOver.buttonDoubleCoins = s.buttonDoubleCoins.gameObject;

        MessageYesNoController yesNo = ui.messageYesNo.AddComponent<MessageYesNoController>();
        yesNo.headerText = Make<Text>("Header", ui.messageYesNo);
        // These two strings are the header texts the yes/no message can show.
        yesNo.quitConfirmText = "Quit the game?";
        yesNo.clearScoreConfirmText = "Delete all progress?";

        ButtonToggleAudio audioToggle = Make<ButtonToggleAudio>("ButtonAudio", ui.menuSettings);
        // Each toggle gets an on and an off child; its Refresh shows exactly one of them.
        audioToggle.iconOn = Make("On", audioToggle.gameObject);
        audioToggle.iconOff = Make("Off", audioToggle.gameObject);
        ButtonToggleGPGS gpgsToggle = Make<ButtonToggleGPGS>("ButtonGPGS", ui.menuSettings);
        gpgsToggle.iconSignedIn = Make("SignedIn", gpgsToggle.gameObject);
        gpgsToggle.iconSignedOut = Make("SignedOut", gpgsToggle.gameObject);

        VKManager vk = Make<VKManager>("VKManager", s.root);
        // Both login visuals are children of the VK menu.
        vk.loggedInVisual = Make("LoggedIn", ui.menuVK);
        vk.loggedOutVisual = Make("ButtonLogin", ui.menuVK);

        // Services, input and helpers
        AudioManager audio = Make<AudioManager>("AudioManager", s.root);
        // The same AudioSource goes to the manager and to the scene.
        s.audioSource = audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        // One clip per name; PlaySound matches clips by name, so a sound missing from this list is
        // only logged.
        audio.clips = new[] { "Merge1", "Merge2", "Merge3", "Merge4", "Merge5", "Merge6", "MergeSuper", "Swipe", "SkillActivation", "Click", "RemoveBonus" }
            .Select(n => new AudioClip(n)).ToArray();
        // These components are added with no fields set.
        Make<AnalyticsManager>("AnalyticsManager", s.root);
        Make<LeaderBoardManager>("LeaderBoardManager", s.root);
        Make<RateManager>("RateManager", s.root);
        Make<InputManager>("InputManager", s.root);
        Make<InputManager_Touch>("InputManager_Touch", s.root);
        Make<InputManager_Mouse>("InputManager_Mouse", s.root);
        Make<ErrorUI>("ErrorUI", s.root);

        s.timer = Make<Timer>("Timer", ui.canvasUIEffects);
        s.timer.timerText = Make<Text>("TimerText", s.timer.gameObject);
        s.timer.timerAnim = s.timer.gameObject.AddComponent<Animator>();
        // The countdown starts from 60 by default, with 5 as the danger zone and 0.05 as the tick
        // time step.
        s.timer.tickPerfectTuneDeltaTime = 0.05f;
        s.timer.defaultDuration = 60;
        s.timer.dangerZone = 5;
        s.downloader = Make<Downloader>("Downloader", s.root);

        // Every Awake under the root runs here, with all the fields above already set.
        s.root.SetActive(true);
        return s;
    }

    /// <summary>
    /// ButtonToggleBonus shows the "Active" child while the game waits for this button's bonus to
    /// be used.
    /// </summary>
    private static Button BonusButton(string name, GameObject parent, BonusType bonusType, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Button(name, parent, onClick);
        ButtonToggleBonus toggle = button.gameObject.AddComponent<ButtonToggleBonus>();
        toggle.bonusType = bonusType;
        toggle.activeState = Make("Active", button.gameObject);
        return button;
    }

    private static BonusPrice Price(BonusType bonusType, int basePrice, Button button)
    {
        // The price text is made a child of the button; Session's Screen relies on that parent to
        // read the button's state.
        return new BonusPrice { bonusType = bonusType, basePrice = basePrice, currentPrice = basePrice, bonusText = Number("Price", button.gameObject) };
    }

    /// <summary>
    /// ZEN: simple tiles always, onions and multicolour tiles more often as the moves add up, and
    /// four colours at first, up to all eight by move 300.
    /// </summary>
    private static void BuildContent(TileContentHolder content)
    {
        // All three chances are curves over the move count from 0 to 300. SIMPLE stays at 100,
        // ONION rises from 0 to 30 and MULTICOLOR from 3 to 10. An EaseInOut curve is symmetric,
        // so at move 150 ONION is at 15 and MULTICOLOR at 6.5.
        content.gameModesContents = new[]
        {
            new GameModeContent
            {
                gameMode = GameMode.ZEN,
                complexTypesCurves = new[]
                {
                    new TileComplexTypeProbabilityCurve { tileComplexType = TileComplexType.SIMPLE, probabilityByMovesCurve = AnimationCurve.EaseInOut(0, 100, 300, 100) },
                    new TileComplexTypeProbabilityCurve { tileComplexType = TileComplexType.ONION, probabilityByMovesCurve = AnimationCurve.EaseInOut(0, 0, 300, 30) },
                    new TileComplexTypeProbabilityCurve { tileComplexType = TileComplexType.MULTICOLOR, probabilityByMovesCurve = AnimationCurve.EaseInOut(0, 3, 300, 10) }
                },
                simpleTypes = (TileSimpleType[])Enum.GetValues(typeof(TileSimpleType)),
                simpleTypesCountByMovesCurve = AnimationCurve.EaseInOut(0, 0.5f, 300, 1),
                singleTileThreshold = 0.5f
            }
        };
        // One content entry per non-empty complex type, each with a sprite named after the type,
        // white colour and probability 100.
        content.tileComplexContents = new[] { TileComplexType.SIMPLE, TileComplexType.ONION, TileComplexType.MULTICOLOR }
            .Select(t => new TileComplexContent { tileComplexType = t, tSprite = new Sprite(t.ToString()), tColor = new Color(1, 1, 1), probability = 100 })
            .ToArray();
        // Colours come from the type's index i: red i/8, green 1 − i/8 and blue 0.5. For example,
        // i = 2 gives (0.25, 0.75, 0.5).
        content.tileSimpleContents = ((TileSimpleType[])Enum.GetValues(typeof(TileSimpleType)))
            .Select((t, i) => new TileSimpleContent { tileSimpleType = t, tSprite = new Sprite(t.ToString()), tColor = new Color(i / 8f, 1 - i / 8f, 0.5f), probability = 100 })
            .ToArray();
    }
}
