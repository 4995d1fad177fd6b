/*
 * Runs Zen-mode play on a 5x5 board: a swipe shifts tile indices along rows or columns, connected
 * same-type chains of four or more tiles are gathered as candidate groups and cleared, and new
 * tiles spawn from a strip of preview tiles. The board's true state is the set of Tile children
 * under gameField; UpdateTilesArrays rebuilds every grid, line, pool and free-cell list from it
 * and must run after any change of parent or index. The coroutines start animations through other
 * managers and then poll private flags until the matching *CompleteConfirmation method sets them.
 * Progress is written to PrefsCenter as compact strings by SaveGame and read back by LoadGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Tetraswipe;

public class GamePlayZen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static GamePlayZen Instance;

    /// <summary>
    /// The bonus currently armed; CancelAllBonuses sets it back to EMPTY.
    /// </summary>
    public BonusType currentBonus;
    /// <summary>
    /// When true, each move spawns two board tiles and every preview is shown full size; recomputed
    /// from board fill near the end of each move.
    /// </summary>
    public bool spawnSecondTile = true;
    public GameObject nextField;


    /// <summary>
    /// tilesPool parents reusable tiles that are off the board; gameField parents the tiles in
    /// play, and moving a tile between them is how it enters or leaves the board.
    /// </summary>
    public GameObject tilesPool, sortPool, gameField;

    public GridManager gridManager;
    public NextGridManager nextGridManager;
    public MatchManager matchManager;

    public GameObject buttonBonusMulticolor, buttonBonusRemove;


    /// <summary>
    /// Each flag is cleared before an animation starts and set by the matching confirmation method;
    /// the coroutines wait in yield loops until it turns true.
    /// </summary>
    private bool moveAnimationComplete;
    private bool matchAnimationComplete;
    private bool destroyAnimationComplete;
    private bool appearAnimationComplete;
    /// <summary>
    /// RemoveBonusCoroutine waits on this; it starts true and is cleared only when the remove bonus
    /// begins targeting.
    /// </summary>
    private bool bonusTargetingComplete;
    /// <summary>
    /// Counts swipes that changed at least one index (or hit a board with 25 pooled tiles); reset
    /// to zero by SetStartProperties.
    /// </summary>
    public int moveCounter;

    /// <summary>
    /// Indexed [row, col]; a null entry is a free cell. Rebuilt from scratch by UpdateTilesArrays.
    /// </summary>
    private Tile[,] allTiles = new Tile[5, 5];
    /// <summary>
    /// rows[i][j] is allTiles[i, j] and columns[i][j] is allTiles[j, i]; CalculateNewIndex edits
    /// the indices of the tiles these arrays hold, never the arrays themselves.
    /// </summary>
    private List<Tile[]> rows = new List<Tile[]>();
    private List<Tile[]> columns = new List<Tile[]>();


    /// <summary>
    /// Tiles under tilesPool, reset to empty; Generate and LoadGame take the last entry. CanMove
    /// treats a non-empty pool as room to play.
    /// </summary>
    private List<Tile> emptyTilesPool = new List<Tile>();
    /// <summary>
    /// Each entry stores a free cell as x = row, y = column.
    /// </summary>
    private List<Vector2> freeCells = new List<Vector2>();
    /// <summary>
    /// Filled once from nextField; UpdateTilesArrays keeps filled previews first and empty ones
    /// last.
    /// </summary>
    private List<TileNext> nextTilesList = new List<TileNext>();

    /// <summary>
    /// A separate [row, col] snapshot used only by FindTetraminos and its recursive CheckNeighbours
    /// search.
    /// </summary>
    private Tile[,] checkGamefield = new Tile[5, 5];
    /// <summary>
    /// Collects the tiles reached by one CheckNeighbours flood fill.
    /// </summary>
    private List<Tile> chainCurrent = new List<Tile>();


    private void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Every state refreshes the bonus buttons; all states except WaitingForBonusUsed (and unknown
    /// states) also cancel any armed bonus, so a bonus already running is not torn down by its own
    /// state change.
    /// </summary>
    public void UpdateState()
    {
        switch(GameManager.Instance.GetCurrentGameState())
        {
            case GameplayState.Playing:
                RefreshBonusButtons();
                CancelAllBonuses();
                break;
            case GameplayState.Paused:
                RefreshBonusButtons();
                CancelAllBonuses();
                break;
            case GameplayState.WaitingForMoveEnd:
                RefreshBonusButtons();
                CancelAllBonuses();
                break;
            case GameplayState.GameOver:
                RefreshBonusButtons();
                CancelAllBonuses();
                // GameOver additionally fires the UI animator trigger that shows the game-over
                // screen.
                UI_Manager.Instance.gameStateController.SetTrigger("ShowGameOver");
                break;
            case GameplayState.WaitingForBonusUsed:
                RefreshBonusButtons();
                break;
            default:
                RefreshBonusButtons();
                break;
        }
    }



    /// <summary>
    /// Resets score, stats and spawn probabilities for a fresh or reloaded game;
    /// UpdateProbabilities runs after ResetProbabilities so the first spawns use values derived
    /// from the reset state.
    /// </summary>
    private void SetStartProperties()
    {
        ScoreManager.Instance.ResetAllStats();

        TileContentHolder.Instance.ResetProbabilities();

        spawnSecondTile = true;
        moveCounter = 0;

        TileContentHolder.Instance.UpdateProbabilities();

        // Marks no remove-bonus targeting as pending.
        bonusTargetingComplete = true;
    }

    /// <summary>
    /// Returns every board tile, inactive ones included, to tilesPool and empties all previews;
    /// since allTiles is replaced first, UpdateFreeCells then lists all 25 cells as free.
    /// </summary>
    private void ClearGamefield()
    {
        allTiles = new Tile[5, 5];
        
        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>(true);

        foreach (Tile T in childTiles)
        {
            T.transform.SetParent(tilesPool.transform);
        }


        TileNext[] childNextTiles = nextField.GetComponentsInChildren<TileNext>(true);

        foreach (TileNext T in childNextTiles)
        {
            T.SetEmpty();
        }

        UpdateTilesPool();
        UpdateFreeCells();
    }

    /// <summary>
    /// Takes flagged tiles off the board, except an onion tile that is not fully destroyed: it
    /// takes its secondary params, stays in place with its indices and is marked to appear again.
    /// Flagged previews are emptied. The pool list is not rebuilt here, so callers follow with
    /// UpdateTilesArrays.
    /// </summary>
    private void RemoveDestroyedTiles()
    {
        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>();

        foreach(Tile T in childTiles)
        {
            if (T.destroyFlag == true)
            {
                // Any non-onion tile goes straight back to the pool when destroyed.
                if (T.GetComplexType() != TileComplexType.ONION)
                {
                    T.transform.SetParent(tilesPool.transform);
                }
                else
                {
                    if (T.destroyFullFlag == true)
                    {
                        T.transform.SetParent(tilesPool.transform);
                    }
                    else if(T.GetComplexType() == TileComplexType.ONION)
                    {
                        // A partly destroyed onion loses its outer layer: it becomes the tile
                        // described by its secondary params and is cleared for destruction so it
                        // survives this pass.
                        T.SetParamsSet(T.GetSecondaryParamsSet());

                        T.appearFlag = true;
                        T.destroyFlag = false;

                        T.anchorTile = false;
                    }
                }
            }
        }

        foreach(TileNext T in nextTilesList)
        {
            if (T.destroyFlag == true)
            {
                T.SetEmpty();
            }
        }
    }

    /// <summary>
    /// Rebuilds the board model from gameField children, reorders the previews, then refreshes the
    /// pool, the free cells and the grid view, in that order because UpdateFreeCells reads the new
    /// allTiles.
    /// </summary>
    private void UpdateTilesArrays()
    {
        allTiles = new Tile[5, 5];
        rows.Clear();
        columns.Clear();

        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>();

        foreach (Tile T in childTiles)
        {
            // Each tile's indRow and indCol must lie in 0..4; two tiles with the same indices
            // would leave only the last one seen in allTiles.
            allTiles[T.indRow, T.indCol] = T;
        }

        //creating row storage
        for (int i = 0; i < allTiles.GetLength(0); i++)
        {
            Tile[] tempRow = new Tile[allTiles.GetLength(1)];
            for (int j = 0; j < allTiles.GetLength(1); j++)
            {
                tempRow[j] = allTiles[i, j];
            }
            rows.Add(tempRow);
        }

        //creating column storage
        for (int i = 0; i < allTiles.GetLength(1); i++)
        {
            Tile[] tempColumn = new Tile[allTiles.GetLength(0)];
            for (int j = 0; j < allTiles.GetLength(0); j++)
            {
                tempColumn[j] = allTiles[j, i];
            }
            columns.Add(tempColumn);
        }

        // The preview list is gathered lazily the first time, including inactive previews.
        if (nextTilesList.Count == 0)
        {
            TileNext[] childNextTiles = nextField.GetComponentsInChildren<TileNext>(true);

            foreach (TileNext T in childNextTiles)
            {
                nextTilesList.Add(T);
            }
        }

        // Stable partition: filled previews keep their order at the front and empty ones move to
        // the back, e.g. [empty, X, Y] becomes [X, Y, empty], so Generate and PreGenerate treat
        // index 0 as the next tile to place.
        List<TileNext> nextTilesListTemp = new List<TileNext>();

        foreach (TileNext T in nextTilesList)
        {
            nextTilesListTemp.Add(T);
        }

        nextTilesList.Clear();


        List<TileNext> emptyNextTiles = new List<TileNext>();

        foreach (TileNext T in nextTilesListTemp)
        {
            if (T.GetComplexType() != TileComplexType.EMPTY)
            {
                nextTilesList.Add(T);
            }
            else
            {
                emptyNextTiles.Add(T);
            }             
        }
        
        foreach(TileNext T in emptyNextTiles)
        {
            nextTilesList.Add(T);
        }

        // ind is renumbered to match the new list order.
        for (int i = 0; i < nextTilesList.Count; i++)
        {
            nextTilesList[i].ind = i;
        }

        UpdateTilesPool();
        UpdateFreeCells();
        gridManager.UpdateGrid();
    }

    /// <summary>
    /// Rebuilds emptyTilesPool from every tile under tilesPool, inactive ones included, clearing
    /// content, indices (to 0,0) and animation state so a reused tile carries nothing from its last
    /// placement.
    /// </summary>
    private void UpdateTilesPool()
    {
        emptyTilesPool.Clear();

        Tile[] childTiles = tilesPool.GetComponentsInChildren<Tile>(true);

        foreach (Tile T in childTiles)
        {
            if(T.GetComplexType() != TileComplexType.EMPTY) T.SetEmpty();

            T.indCol = 0;
            T.indRow = 0;

            T.ResetAnimation();

            emptyTilesPool.Add(T);
        }
    }

    /// <summary>
    /// Lists every null cell of allTiles; on an empty board this yields all 25 cells.
    /// </summary>
    private void UpdateFreeCells()
    {
        freeCells.Clear();

        for (int i = 0; i < allTiles.GetLength(0); i++)
        {
            for (int j = 0; j < allTiles.GetLength(1); j++)
            {
                if (allTiles[i, j] == null)
                {
                    freeCells.Add(new Vector2(i, j));
                }
            }
        }
    }



    /// <summary>
    /// True when at least one matchable group was handed to matchManager.
    /// </summary>
    private bool CheckResult()
    {
        return FindTetraminos();
    }

    /// <summary>
    /// Snapshots the board, clears each tile's checked and destroy flags, then repeatedly
    /// flood-fills from every non-multicolor tile and registers chains of four or more as
    /// TileGroups. Passes repeat while TileGroupComparator.FindConcurentGroups returns true; each
    /// pass hands matchable groups to matchManager and resets the comparator. Multicolor tiles are
    /// never used as a start cell.
    /// </summary>
    private bool FindTetraminos()
    {
        bool result = false;

        //filling checkGamefield 2D data model
        checkGamefield = new Tile[5, 5];

        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>();


        foreach (Tile T in childTiles)
        {
            T.checkedFlag = false;
            T.destroyFlag = false;
            checkGamefield[T.indRow, T.indCol] = T;
        }

        // Called before TileGroupComparator.Instance is used below.
        TileGroupComparator.GetInstance();
        matchManager.Reset();

        bool isCheckingDone = false;
        while (!isCheckingDone)
        {
            //iterating through all gamefield groups
            for (int i = 0; i < checkGamefield.GetLength(0); i++)
            {
                for (int j = 0; j < checkGamefield.GetLength(1); j++)
                {
                    if (checkGamefield[i, j] != null)
                    {
                        chainCurrent = new List<Tile>();
                        TileComplexType checkComplexType = checkGamefield[i, j].GetComplexType();
                        TileSimpleType checkPrimaryType = checkGamefield[i, j].GetPrimaryType();

                        if (checkComplexType != TileComplexType.MULTICOLOR)
                        {
                            CheckNeighbours(checkGamefield[i, j], checkComplexType, checkPrimaryType);

                            // A chain of four tiles, such as a 2x2 square of one type, is the
                            // smallest that becomes a group.
                            if (chainCurrent.Count >= 4)
                            {                         
                                TileGroup tileGroup = new TileGroup();

                                foreach (Tile T in chainCurrent)
                                {
                                    tileGroup.AddTile(T);
                                }

                                TileGroupComparator.Instance.AddGroup(tileGroup);

                                destroyAnimationComplete = false;
                                matchAnimationComplete = false;
                            }

                            // Multicolor tiles are unmarked after each start cell so the same
                            // multicolor tile can join chains of several different types in one
                            // pass.
                            foreach (Tile T in childTiles)
                            {
                                if (T.GetComplexType() == TileComplexType.MULTICOLOR) T.checkedFlag = false;
                            }

                        }
                    }
                }
            }


            // Checked flags are cleared after each pass so the next pass can search the whole
            // board again.
            isCheckingDone = !TileGroupComparator.Instance.FindConcurentGroups();

            foreach (Tile T in childTiles)
            {
                T.checkedFlag = false;
            }

            foreach (TileGroup T in TileGroupComparator.Instance.tileGroups)
            {
                if (T.matchable == true)
                {
                    matchManager.AddMatchGroup(T);
                    result = true;
                }
            }

            //resetting Tile Group Comparrator

            TileGroupComparator.Instance.Reset();

        }


        //resetting Tile Group Comparrator
        TileGroupComparator.Instance.Reset();

        return result;
    }

    /// <summary>
    /// Depth-first search from currentTile, visiting up, right, down and left; a tile joins
    /// chainCurrent when CheckTypeMatch accepts it against the start tile's types, and checkedFlag
    /// stops it being counted twice. With at most 25 tiles the recursion is at most 25 deep.
    /// </summary>
    private void CheckNeighbours(Tile currentTile, TileComplexType checkComplexType, TileSimpleType checkPrimaryType)
    {
        //checks that current tile is empty
        if (currentTile == null) return;

        //checks if tile is already checked
        if (currentTile.checkedFlag == true) return;

        //checks if tile is already destroyed
        if (currentTile.destroyFlag == true) return;


        if (TileContentHolder.Instance.CheckTypeMatch(currentTile, checkComplexType, checkPrimaryType))
        {
            // The tile is reached through checkGamefield by its indices, which holds the same tile
            // FindTetraminos stored there.
            checkGamefield[currentTile.indRow, currentTile.indCol].checkedFlag = true;
            chainCurrent.Add(checkGamefield[currentTile.indRow, currentTile.indCol]);

            if (currentTile.indRow > 0)
                CheckNeighbours(checkGamefield[currentTile.indRow - 1, currentTile.indCol], checkComplexType, checkPrimaryType);

            if (currentTile.indCol < checkGamefield.GetLength(1) - 1)
                CheckNeighbours(checkGamefield[currentTile.indRow, currentTile.indCol + 1], checkComplexType, checkPrimaryType);

            if (currentTile.indRow < checkGamefield.GetLength(0) - 1)
                CheckNeighbours(checkGamefield[currentTile.indRow + 1, currentTile.indCol], checkComplexType, checkPrimaryType);

            if (currentTile.indCol > 0)
                CheckNeighbours(checkGamefield[currentTile.indRow, currentTile.indCol - 1], checkComplexType, checkPrimaryType);
        }
    }

    /// <summary>
    /// Plays one merge sound if any board tile is flagged for destruction (the loop stops at the
    /// first); the clip follows the combo multiplier: 1 to 6 pick Merge1 to Merge6, any other value
    /// picks MergeSuper.
    /// </summary>
    private void PlayMergeSound()
    {
        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>();

        int merge_counter = 0;

        foreach (Tile T in childTiles)
        {
            if (T.destroyFlag == true)
            {
                merge_counter++;
                break;
            }
        }

        if (merge_counter > 0)
        {
            switch (ScoreManager.Instance.GetComboMultiplicator())
            {
                case 1:
                    AudioManager.Instance.PlaySound("Merge1");
                    break;
                case 2:
                    AudioManager.Instance.PlaySound("Merge2");
                    break;
                case 3:
                    AudioManager.Instance.PlaySound("Merge3");
                    break;
                case 4:
                    AudioManager.Instance.PlaySound("Merge4");
                    break;
                case 5:
                    AudioManager.Instance.PlaySound("Merge5");
                    break;
                case 6:
                    AudioManager.Instance.PlaySound("Merge6");
                    break;
                default:
                    AudioManager.Instance.PlaySound("MergeSuper");
                    break;
            }
        }
    }

    /// <summary>
    /// Fills each empty preview with random params and sets sizes: the first preview is always full
    /// size, the rest are small unless spawnSecondTile is true. Previews that already hold a tile
    /// keep it.
    /// </summary>
    private void PreGenerate()
    {
        for (int i = 0; i < nextTilesList.Count; i++)
        {
            TileNext tile = nextTilesList[i];
            tile.ind = i;

            if (tile.GetComplexType() == TileComplexType.EMPTY)
            {
                TileParamsSet rndParamsSet = TileContentHolder.Instance.GenerateParamsSetForNewTile();

                tile.SetParamsSet(rndParamsSet);
                tile.appearFlag = true;
            }

            if (i == 0)
            {
                tile.isSmall = false;
            }
            else
            {
                if (spawnSecondTile == true)
                {
                    tile.isSmall = false;
                }
                else
                {
                    tile.isSmall = true;
                }
            }
        }
    }
    /// <summary>
    /// Like PreGenerate, but rerolls a new preview until its primary type is not in usedTypes;
    /// preview sizes are left unchanged.
    /// </summary>
    private void PreGenerate(List<TileSimpleType> usedTypes)
    {
        for (int i = 0; i < nextTilesList.Count; i++)
        {
            TileNext tile = nextTilesList[i];
            tile.ind = i;

            if (tile.GetComplexType() == TileComplexType.EMPTY)
            {
                bool typeMatch = false;

                // This first roll is always replaced, since the loop rolls again before testing.
                TileParamsSet rndParamsSet = TileContentHolder.Instance.GenerateParamsSetForNewTile();

                while (!typeMatch)
                {
                    rndParamsSet = TileContentHolder.Instance.GenerateParamsSetForNewTile();

                    typeMatch = true;

                    foreach (TileSimpleType T in usedTypes)
                    {
                        if (T == rndParamsSet.primaryType) typeMatch = false;
                    }
                }

                tile.SetParamsSet(rndParamsSet);
                tile.appearFlag = true;
            }
        }
    }

    /// <summary>
    /// Like PreGenerate, but every empty preview is forced to the given complex type.
    /// </summary>
    private void PreGenerateSpecific(TileComplexType specComplexType)
    {
        for (int i = 0; i < nextTilesList.Count; i++)
        {
            TileNext tile = nextTilesList[i];
            tile.ind = i;

            if (tile.GetComplexType() == TileComplexType.EMPTY)
            {
                TileParamsSet rndParamsSet = TileContentHolder.Instance.GenerateParamsSetForNewTile(specComplexType);

                tile.SetParamsSet(rndParamsSet);
                tile.appearFlag = true;
            }

            if (i == 0)
            {
                tile.isSmall = false;
            }
            else
            {
                if (spawnSecondTile == true)
                {
                    tile.isSmall = false;
                }
                else
                {
                    tile.isSmall = true;
                }
            }
        }
    }

    /// <summary>
    /// Places one tile: the last pooled tile receives the content of the first filled, unflagged
    /// preview (index 0 if none qualifies) at a random free cell. The preview is flagged so a
    /// second Generate picks the next one and RemoveDestroyedTiles later empties it. The pool and
    /// free cells are not updated here, so UpdateTilesArrays must run before another Generate or
    /// the same pooled tile and cell could be reused.
    /// </summary>
    private void Generate()
    {
        if (emptyTilesPool.Count > 0)
        {
            //get last free tile
            int currentFreeTileInd = emptyTilesPool.Count - 1;

            //get first element of nextTile list
            int currentNextTileInd = 0;

            for(int i = 0; i < nextTilesList.Count; i++)
            {
                if(!nextTilesList[i].destroyFlag && nextTilesList[i].GetComplexType() != TileComplexType.EMPTY)
                {
                    currentNextTileInd = i;
                    break;
                }
            }

            //get indexes of free cell
            int freeCellElement = UnityEngine.Random.Range(0, freeCells.Count);

            // freeCells stores row in x and column in y.
            int x = (int)freeCells[freeCellElement].x;
            int y = (int)freeCells[freeCellElement].y;

            emptyTilesPool[currentFreeTileInd].transform.SetParent(gameField.transform);

            TileContentHolder.Instance.CopyTileContent(nextTilesList[currentNextTileInd], emptyTilesPool[currentFreeTileInd]);
            emptyTilesPool[currentFreeTileInd].indCol = y;
            emptyTilesPool[currentFreeTileInd].indRow = x;

            emptyTilesPool[currentFreeTileInd].appearFlag = true;

            nextTilesList[currentNextTileInd].destroyFlag = true;
        }
    }


    /// <summary>
    /// Returns false only when tilesPool has no tile left to place.
    /// </summary>
    private bool CanMove()
    {
        // if gamefield has at least one free cell the gamer has the chance to move further
        if (emptyTilesPool.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Packs one row or column toward its high end (moveIndUp) or index 0 by changing tile indices;
    /// the array is left untouched, so every gap is judged on the original layout. Each empty slot
    /// shifts every tile on its far side by one. Example, moving up on [A, null, B, null, null]:
    /// slot 4 moves A to 1 and B to 3, slot 3 moves them to 2 and 4, slot 1 moves A to 3, giving A
    /// at 3 and B at 4. Returns true if any index changed.
    /// </summary>
    private bool CalculateNewIndex(Tile[] lineOfTiles, bool moveIndUp, bool isRow)
    {
        bool indexChanged = false;
        if (moveIndUp)
        {
            for (int currentTile = lineOfTiles.Length - 1; currentTile > 0; currentTile--)
            {
                if (lineOfTiles[currentTile] == null)
                {
                    for (int checkTile = 0; checkTile < currentTile; checkTile++)
                    {
                        if (lineOfTiles[checkTile] != null)
                        {
                            if (isRow)
                            {
                                lineOfTiles[checkTile].indCol++;
                            }
                            else
                            {
                                lineOfTiles[checkTile].indRow++;
                            }
                            indexChanged = true;
                        }
                    }
                }
            }
        }
        else
        {
            // Mirror case, e.g. [null, A, null, B, null]: slot 0 moves A to 0 and B to 2, slot 2
            // moves B to 1.
            for (int currentTile = 0; currentTile < (lineOfTiles.Length - 1); currentTile++)
            {
                if (lineOfTiles[currentTile] == null)
                {
                    for (int checkTile = (lineOfTiles.Length - 1); checkTile > currentTile; checkTile--)
                    {
                        if (lineOfTiles[checkTile] != null)
                        {
                            if (isRow)
                            {
                                lineOfTiles[checkTile].indCol--;
                            }
                            else
                            {
                                lineOfTiles[checkTile].indRow--;
                            }
                            indexChanged = true;
                        }
                    }
                }
            }
        }

        return indexChanged;
    }

    public void PauseGame()
    {
        GameManager.Instance.ChangeState(GameplayState.Paused);
    }

    public void UnPauseGame()
    {
        GameManager.Instance.ChangeState(GameplayState.Playing);
    }

    /// <summary>
    /// Resumes a saved unfinished game if one exists and saves it again at once, since loading
    /// clears the unfinished flag. Otherwise starts fresh: fills the previews, places two tiles
    /// from them, refills the emptied previews, animates the appearance, saves and enters Playing.
    /// </summary>
    public void StartANewGame()
    {
        if(Tetraswipe.PrefsCenter.SaveGameUnfinishedGame == true)
        {
            LoadNewGame();
            SaveGame();
        }
        else
        {
            SetStartProperties();

            ClearGamefield();
            // This first rebuild also fills nextTilesList, which PreGenerate needs.
            UpdateTilesArrays();
            PreGenerate();
            UpdateTilesArrays();
            nextGridManager.UpdateGrid();
            Generate();
            // The preview used by the first Generate is emptied and the pool rebuilt, so the
            // second Generate takes another pooled tile and the next preview.
            RemoveDestroyedTiles();

            UpdateTilesArrays();
            Generate();
            RemoveDestroyedTiles();

            UpdateTilesArrays();
            PreGenerate();
            UpdateTilesArrays();
            nextGridManager.UpdateGrid();

            appearAnimationComplete = false;
            AnimationManager.Instance.AnimateAppear();

            SaveGame();

            GameManager.Instance.ChangeState(GameplayState.Playing);

            RateManager.Instance.ShowRatePanel();
        }
    }
    /// <summary>
    /// Rebuilds the game from PrefsCenter: resets stats and board, reads the save, rebuilds the
    /// model and grids, animates the tiles in and enters Playing.
    /// </summary>
    public void LoadNewGame()
    {
        SetStartProperties();

        ClearGamefield();

        LoadGame();

        UpdateTilesArrays();

        nextGridManager.UpdateGrid();

        appearAnimationComplete = false;
        AnimationManager.Instance.AnimateAppear();


        GameManager.Instance.ChangeState(GameplayState.Playing);

        RateManager.Instance.ShowRatePanel();
    }

    /// <summary>
    /// Serializes the game into PrefsCenter. Each preview becomes four characters: complex letter
    /// (S, O or M), primary type, secondary type or "0", and "1"/"0" for small. Each board tile
    /// becomes five: complex letter, primary, secondary or "0", row digit, column digit; a simple A
    /// tile at row 2, column 3 is "SA023". Entries of any other complex type add no characters. The
    /// format relies on type names being single characters.
    /// </summary>
    public void SaveGame()
    {
        Quasarlog.Log("Save Game Data");

        //saving game move count
        int mMovesCount = GameManager.Instance.GetMovesCount();

        Quasarlog.Log("0. Moves: " + mMovesCount);

        //saving game bonuses

        int mMulticolorBonusPrice = 0;
        // Takes the price of the first shop entry of each bonus type, or 0 if the shop has none.
        foreach(BonusPrice BP in ScoreManager.Instance.bonusShop)
        {
            if (BP.bonusType == BonusType.MulticolorBonus)
            {
                mMulticolorBonusPrice = BP.currentPrice;
                break;
            }
        }

        Quasarlog.Log("0. MulticolorBonusPrice: " + mMulticolorBonusPrice);

        int mRemoveBonusPrice = 0;
        foreach (BonusPrice BP in ScoreManager.Instance.bonusShop)
        {
            if (BP.bonusType == BonusType.RemoveBonus)
            {
                mRemoveBonusPrice = BP.currentPrice;
                break;
            }
        }

        Quasarlog.Log("0. RemoveBonusPrice: " + mRemoveBonusPrice);

        //saving game score
        int mGameScore = ScoreManager.Instance.score;

        Quasarlog.Log("1. Score: " + mGameScore);

        //saving game next tiles
        string saveNextTilesList = string.Empty;

        foreach (TileNext T in nextTilesList)
        {
            TileParamsSet tempParamsSet = T.GetParamsSet();

            switch(tempParamsSet.tileComplexType)
            {
                case TileComplexType.SIMPLE:
                    saveNextTilesList = saveNextTilesList + "S";
                    saveNextTilesList = saveNextTilesList + tempParamsSet.primaryType.ToString();
                    saveNextTilesList = saveNextTilesList + "0";
                    saveNextTilesList = saveNextTilesList + (T.isSmall ? "1" : "0");
                    break;

                case TileComplexType.ONION:
                    saveNextTilesList = saveNextTilesList + "O";
                    saveNextTilesList = saveNextTilesList + tempParamsSet.primaryType.ToString();
                    saveNextTilesList = saveNextTilesList + tempParamsSet.secondaryType.ToString();
                    saveNextTilesList = saveNextTilesList + (T.isSmall ? "1" : "0");
                    break;

                case TileComplexType.MULTICOLOR:
                    saveNextTilesList = saveNextTilesList + "M";
                    saveNextTilesList = saveNextTilesList + "0";
                    saveNextTilesList = saveNextTilesList + "0";
                    saveNextTilesList = saveNextTilesList + (T.isSmall ? "1" : "0");
                    break;
            }
        }

        Quasarlog.Log("2. NextTiles: " + saveNextTilesList);

        //saving game tiles
        string saveTilesList = string.Empty;

        Tile[] childTiles = gameField.GetComponentsInChildren<Tile>();

        foreach (Tile T in childTiles)
        {
            TileParamsSet tempParamsSet = T.GetParamsSet();

            switch (tempParamsSet.tileComplexType)
            {
                case TileComplexType.SIMPLE:
                    saveTilesList = saveTilesList + "S";
                    saveTilesList = saveTilesList + tempParamsSet.primaryType.ToString();
                    saveTilesList = saveTilesList + "0"; //instead of secondary type
                    saveTilesList = saveTilesList + T.indRow.ToString();
                    saveTilesList = saveTilesList + T.indCol.ToString();
                    break;

                case TileComplexType.ONION:
                    saveTilesList = saveTilesList + "O";
                    saveTilesList = saveTilesList + tempParamsSet.primaryType.ToString();
                    saveTilesList = saveTilesList + tempParamsSet.secondaryType.ToString();
                    saveTilesList = saveTilesList + T.indRow.ToString();
                    saveTilesList = saveTilesList + T.indCol.ToString();
                    break;

                case TileComplexType.MULTICOLOR:
                    saveTilesList = saveTilesList + "M";
                    saveTilesList = saveTilesList + "0"; //instead of primary type
                    saveTilesList = saveTilesList + "0"; //instead of secondary type
                    saveTilesList = saveTilesList + T.indRow.ToString();
                    saveTilesList = saveTilesList + T.indCol.ToString();
                    break;
            }
        }

        Quasarlog.Log("3. Tiles: " + saveTilesList);

        //storing all data in prefs
        PrefsCenter.SaveGameMove = mMovesCount;
        PrefsCenter.SaveGameMulticolorBonus = mMulticolorBonusPrice;
        PrefsCenter.SaveGameRemoveBonus = mRemoveBonusPrice;
        PrefsCenter.SaveGameScore = mGameScore;
        PrefsCenter.SaveGameNextTiles = saveNextTilesList;
        PrefsCenter.SaveGameTiles = saveTilesList;
        // Marks a resumable game, which StartANewGame checks.
        PrefsCenter.SaveGameUnfinishedGame = true;
    }
    /// <summary>
    /// Reads the strings written by SaveGame and restores moves, bonus prices, score, previews and
    /// board tiles. Previews consume four characters each, board tiles five; letters outside the
    /// recognized sets leave that field at its TileParamsSet default, which is how the "0"
    /// placeholders are handled.
    /// </summary>
    public void LoadGame()
    {
        //reading all data from prefs
        int mMovesCount = PrefsCenter.SaveGameMove;
        int mMulticolorBonusPrice = PrefsCenter.SaveGameMulticolorBonus;
        int mRemoveBonusPrice = PrefsCenter.SaveGameRemoveBonus;
        int mGameScore = PrefsCenter.SaveGameScore;
        string loadNextTilesList = PrefsCenter.SaveGameNextTiles;
        string loadTilesList = PrefsCenter.SaveGameTiles;


        //loading game move count
        GameManager.Instance.SetMovesCount(mMovesCount);

        //loading game bonuses
        foreach (BonusPrice BP in ScoreManager.Instance.bonusShop)
        {
            if (BP.bonusType == BonusType.MulticolorBonus)
            {
                BP.currentPrice = mMulticolorBonusPrice;
                break;
            }
        }

        foreach (BonusPrice BP in ScoreManager.Instance.bonusShop)
        {
            if (BP.bonusType == BonusType.RemoveBonus)
            {
                BP.currentPrice = mRemoveBonusPrice;
                break;
            }
        }

        //loading game score
        ScoreManager.Instance.score = mGameScore;
        ScoreManager.Instance.scoreZen = mGameScore;
        ScoreManager.Instance.UpdateAllStats();

        //loading game next tiles

        if (nextTilesList.Count == 0)
        {
            TileNext[] childNextTiles = nextField.GetComponentsInChildren<TileNext>(true);

            foreach (TileNext T in childNextTiles)
            {
                nextTilesList.Add(T);
            }
        }

        // Every preview in nextTilesList reads one entry, so the saved string must hold an entry
        // for each of them.
        foreach (TileNext T in nextTilesList)
        {
            TileParamsSet tempParamsSet = new TileParamsSet();

            switch (loadNextTilesList[0].ToString())
            {
                case "S":
                    tempParamsSet.tileComplexType = TileComplexType.SIMPLE;
                    break;
                case "O":
                    tempParamsSet.tileComplexType = TileComplexType.ONION;
                    break;
                case "M":
                    tempParamsSet.tileComplexType = TileComplexType.MULTICOLOR;
                    break;
                default:
                    break;
            }

            loadNextTilesList = loadNextTilesList.Substring(1);

            switch (loadNextTilesList[0].ToString())
            {
                case "A":
                    tempParamsSet.primaryType = TileSimpleType.A;
                    break;

                case "B":
                    tempParamsSet.primaryType = TileSimpleType.B;
                    break;

                case "C":
                    tempParamsSet.primaryType = TileSimpleType.C;
                    break;

                case "D":
                    tempParamsSet.primaryType = TileSimpleType.D;
                    break;

                case "E":
                    tempParamsSet.primaryType = TileSimpleType.E;
                    break;

                case "F":
                    tempParamsSet.primaryType = TileSimpleType.F;
                    break;

                case "G":
                    tempParamsSet.primaryType = TileSimpleType.G;
                    break;

                case "H":
                    tempParamsSet.primaryType = TileSimpleType.H;
                    break;

                default:
                    break;
            }

            loadNextTilesList = loadNextTilesList.Substring(1);
            
            switch (loadNextTilesList[0].ToString())
            {
                case "A":
                    tempParamsSet.secondaryType = TileSimpleType.A;
                    break;

                case "B":
                    tempParamsSet.secondaryType = TileSimpleType.B;
                    break;

                case "C":
                    tempParamsSet.secondaryType = TileSimpleType.C;
                    break;

                case "D":
                    tempParamsSet.secondaryType = TileSimpleType.D;
                    break;

                case "E":
                    tempParamsSet.secondaryType = TileSimpleType.E;
                    break;

                case "F":
                    tempParamsSet.secondaryType = TileSimpleType.F;
                    break;

                case "G":
                    tempParamsSet.secondaryType = TileSimpleType.G;
                    break;

                case "H":
                    tempParamsSet.secondaryType = TileSimpleType.H;
                    break;

                default:
                    break;
            }

            loadNextTilesList = loadNextTilesList.Substring(1);

            bool tempIsSmall = false;

            switch (loadNextTilesList[0].ToString())
            {
                case "1":
                    tempIsSmall = true;
                    break;

                case "0":
                    tempIsSmall = false;
                    break;

                default:
                    break;
            }

            // On the last entry only its final character remains, so the string is not shortened
            // further.
            if (loadNextTilesList.Length > 1)
            {
                loadNextTilesList = loadNextTilesList.Substring(1);
            }

            TileParamsSet rndParamsSet = TileContentHolder.Instance.GenerateParamsSetForNewTile(tempParamsSet.tileComplexType, tempParamsSet.primaryType, tempParamsSet.secondaryType);

            T.SetParamsSet(rndParamsSet);
            T.appearFlag = true;
            T.isSmall = tempIsSmall;
            // A small preview was saved when only one tile spawns on the next move.
            if (tempIsSmall) spawnSecondTile = false;
        }

        //loading game tiles
        bool loadEndFlag = true;

        // An empty board string loads no tiles and skips the loop.
        if (loadTilesList.Length > 0) loadEndFlag = false;

        while (loadEndFlag == false)
        {
            TileParamsSet tempParamsSet = new TileParamsSet();

            switch (loadTilesList[0].ToString())
            {
                case "S":
                    tempParamsSet.tileComplexType = TileComplexType.SIMPLE;
                    break;
                case "O":
                    tempParamsSet.tileComplexType = TileComplexType.ONION;
                    break;
                case "M":
                    tempParamsSet.tileComplexType = TileComplexType.MULTICOLOR;
                    break;
                default:
                    break;
            }

            loadTilesList = loadTilesList.Substring(1);

            switch (loadTilesList[0].ToString())
            {
                case "A":
                    tempParamsSet.primaryType = TileSimpleType.A;
                    break;

                case "B":
                    tempParamsSet.primaryType = TileSimpleType.B;
                    break;

                case "C":
                    tempParamsSet.primaryType = TileSimpleType.C;
                    break;

                case "D":
                    tempParamsSet.primaryType = TileSimpleType.D;
                    break;

                case "E":
                    tempParamsSet.primaryType = TileSimpleType.E;
                    break;

                case "F":
                    tempParamsSet.primaryType = TileSimpleType.F;
                    break;

                case "G":
                    tempParamsSet.primaryType = TileSimpleType.G;
                    break;

                case "H":
                    tempParamsSet.primaryType = TileSimpleType.H;
                    break;

                default:
                    break;
            }

            loadTilesList = loadTilesList.Substring(1);

            switch (loadTilesList[0].ToString())
            {
                case "A":
                    tempParamsSet.secondaryType = TileSimpleType.A;
                    break;

                case "B":
                    tempParamsSet.secondaryType = TileSimpleType.B;
                    break;

                case "C":
                    tempParamsSet.secondaryType = TileSimpleType.C;
                    break;

                case "D":
                    tempParamsSet.secondaryType = TileSimpleType.D;
                    break;

                case "E":
                    tempParamsSet.secondaryType = TileSimpleType.E;
                    break;

                case "F":
                    tempParamsSet.secondaryType = TileSimpleType.F;
                    break;

                case "G":
                    tempParamsSet.secondaryType = TileSimpleType.G;
                    break;

                case "H":
                    tempParamsSet.secondaryType = TileSimpleType.H;
                    break;

                default:
                    break;
            }

            loadTilesList = loadTilesList.Substring(1);

            // Row and column are single digits, which fits the 0..4 range of the board.
            int tempIndRow = (int)char.GetNumericValue(loadTilesList[0]);

            loadTilesList = loadTilesList.Substring(1);

            int tempIndCol = (int)char.GetNumericValue(loadTilesList[0]);

            // When only the column digit is left, this was the last tile and the loop ends after
            // placing it.
            if (loadTilesList.Length > 1)
            {
                loadEndFlag = false;
                loadTilesList = loadTilesList.Substring(1);
            }
            else
            {
                loadEndFlag = true;
            }

            // Uses the last pooled tile; the UpdateTilesArrays at the end of the loop rebuilds the
            // pool so the next entry gets a different tile.
            int currentFreeTileInd = emptyTilesPool.Count - 1;
            emptyTilesPool[currentFreeTileInd].transform.SetParent(gameField.transform);

            emptyTilesPool[currentFreeTileInd].SetParamsSet(TileContentHolder.Instance.GenerateParamsSetForNewTile(tempParamsSet.tileComplexType, tempParamsSet.primaryType, tempParamsSet.secondaryType));
            emptyTilesPool[currentFreeTileInd].indCol = tempIndCol;
            emptyTilesPool[currentFreeTileInd].indRow = tempIndRow;

            emptyTilesPool[currentFreeTileInd].appearFlag = true;

            UpdateTilesArrays();
        }

        //seting game unfinished flag to false
        PrefsCenter.SaveGameUnfinishedGame = false;
    }

    /// <summary>
    /// Only the flag is cleared; the saved strings stay in PrefsCenter but StartANewGame no longer
    /// loads them.
    /// </summary>
    public void RemoveSavedGame()
    {
        PrefsCenter.SaveGameUnfinishedGame = false;	
    }


    public void MakeATilt(Vector2 dirVector, bool instantly)
    {
        gridManager.TiltGrid(dirVector, instantly);
    }

    public void TiltReset()
    {
        gridManager.TiltGridReset();
    }

    public void TiltCancel()
    {
        gridManager.TiltGridCancel();
    }

    /// <summary>
    /// Enters WaitingForMoveEnd before the coroutine starts, which also leaves any armed bonus
    /// cancelled through UpdateState if that is called on state change.
    /// </summary>
    public void MakeAMove(MoveDirection mMoveDirection)
    {
        GameManager.Instance.ChangeState(GameplayState.WaitingForMoveEnd);
        StartCoroutine(MakeAMoveCoroutine(mMoveDirection));
    }
    /// <summary>
    /// These confirmation methods are called when an animation finishes; each sets the flag a
    /// waiting coroutine polls.
    /// </summary>
    public void MoveAnimationCompleteConfirmation()
    {
        moveAnimationComplete = true;
    }
    public void MatchAnimationCompleteConfirmation()
    {
        matchAnimationComplete = true;
    }
    public void DestroyAnimationCompleteConfirmation()
    {
        destroyAnimationComplete = true;
    }
    public void AppearAnimationCompleteConfirmation()
    {
        appearAnimationComplete = true;
    }

    public void BonusTargetingCompleteConfirmation()
    {
        bonusTargetingComplete = true;
    }

    /// <summary>
    /// Runs one swipe end to end: shift indices, animate the move, resolve cascading matches, spawn
    /// one or two tiles, advance the previews, resolve matches again, decide next spawn count,
    /// refill previews, then save or end the game. If nothing shifted and the pool does not hold 25
    /// tiles, only the tilt is cancelled.
    /// </summary>
    private IEnumerator MakeAMoveCoroutine(MoveDirection mMoveDirection)
    {
        TileContentHolder.Instance.UpdateProbabilities();

        moveAnimationComplete = false;
        matchAnimationComplete = false;
        destroyAnimationComplete = false;
        appearAnimationComplete = false;

        bool indexChanged = false;
        bool checkSuccess = true;
        bool scoredThisMove = false;

        switch (mMoveDirection)
        {
            case MoveDirection.UP:
                // UP packs each column toward row 0, DOWN toward row 4, LEFT packs each row toward
                // column 0, RIGHT toward column 4.
                for (int i = 0; i < columns.Count; i++)
                {
                    if (CalculateNewIndex(columns[i], false, false) == true)
                    {
                        indexChanged = true;
                    }
                }
                break;

            case MoveDirection.DOWN:
                for (int i = 0; i < columns.Count; i++)
                {
                    if (CalculateNewIndex(columns[i], true, false) == true)
                    {
                        indexChanged = true;
                    }
                }
                break;

            case MoveDirection.LEFT:
                for (int i = 0; i < rows.Count; i++)
                {
                    if (CalculateNewIndex(rows[i], false, true) == true)
                    {
                        indexChanged = true;
                    }
                }
                break;

            case MoveDirection.RIGHT:
                for (int i = 0; i < rows.Count; i++)
                {
                    if (CalculateNewIndex(rows[i], true, true) == true)
                    {
                        indexChanged = true;
                    }
                }
                break;
            default:
                Debug.LogError("Cannot make a move!");
                break;
        }

        
        // A swipe that moves nothing still counts when the pool holds 25 tiles, so a swipe on that
        // board is not ignored.
        if (indexChanged == true || emptyTilesPool.Count == 25)
        {
            moveCounter++;
            AudioManager.Instance.PlaySound("Swipe");
  
            //move all tiles on field

            moveAnimationComplete = false;

            gridManager.MoveGrid();

            while (!moveAnimationComplete)
            {
                yield return null;
            }

            // The grid view is synced and the model rebuilt from the new indices before any match
            // search.
            gridManager.UpdateGrid();
            UpdateTilesArrays();

            checkSuccess = true;

            // Cascade loop: it always runs at least once, playing the match, destroy and appear
            // steps even when nothing matched, and repeats while matches are found because cleared
            // tiles and peeled onions can form new groups.
            while(checkSuccess)
            {
                checkSuccess = CheckResult();

                if(checkSuccess) scoredThisMove = true;

                PlayMergeSound();

                matchAnimationComplete = false;

                matchManager.Match();

                while (!matchAnimationComplete)
                {
                    yield return null;
                }

                destroyAnimationComplete = false;
                appearAnimationComplete = false;

                if (checkSuccess == true)
                {
                    ScoreManager.Instance.ShowComboMultiplicator();
                }

                AnimationManager.Instance.AnimateDestroy();

                while (!destroyAnimationComplete)
                {
                    yield return null;
                }

                // Removal and rebuild happen before the appear animation so peeled onions, now
                // marked to appear, are shown in their new layer.
                RemoveDestroyedTiles();
                UpdateTilesArrays();

                AnimationManager.Instance.AnimateAppear();

                while (!appearAnimationComplete)
                {
                    yield return null;
                }

                UpdateTilesArrays();
            }


            //gamefield tiles generation
            Generate();
            // The rebuild between the two Generate calls gives the second spawn a fresh pooled
            // tile and free cell.
            UpdateTilesArrays();

            if (spawnSecondTile == true)
            {
                Generate();
                UpdateTilesArrays();
            }


            destroyAnimationComplete = false;
            appearAnimationComplete = false;

            // Destroy animates the consumed previews while appear animates the new board tiles;
            // the loop waits until both report completion.
            AnimationManager.Instance.AnimateDestroy();
            AnimationManager.Instance.AnimateAppear();

            while (!destroyAnimationComplete || !appearAnimationComplete )
            {
                yield return null;
            }

            RemoveDestroyedTiles();
            UpdateTilesArrays();


            //move all next tiles on field
            moveAnimationComplete = false;

            // With one spawn the remaining previews slide along via MoveGrid; with two spawns the
            // strip is only redrawn.
            if (spawnSecondTile == false)
            {
                nextGridManager.MoveGrid();

                while (!moveAnimationComplete)
                {
                    yield return null;
                }
            }
            else
            {
                nextGridManager.UpdateGrid();
            }

            UpdateTilesArrays();

            checkSuccess = true;

            // Freshly spawned tiles can complete groups, so matches are resolved again with the
            // same cascade as after the move.
            while (checkSuccess)
            {
                checkSuccess = CheckResult();

                if (checkSuccess) scoredThisMove = true;

                PlayMergeSound();

                matchAnimationComplete = false;

                matchManager.Match();

                while (!matchAnimationComplete)
                {
                    yield return null;
                }

                destroyAnimationComplete = false;
                appearAnimationComplete = false;

                if (checkSuccess == true)
                {
                    ScoreManager.Instance.ShowComboMultiplicator();
                }

                AnimationManager.Instance.AnimateDestroy();

                while (!destroyAnimationComplete)
                {
                    yield return null;
                }

                RemoveDestroyedTiles();
                UpdateTilesArrays();

                AnimationManager.Instance.AnimateAppear();

                while (!appearAnimationComplete)
                {
                    yield return null;
                }

                UpdateTilesArrays();
            }


            //next tiles generation
            spawnSecondTile = (1.0f - emptyTilesPool.Count / 25.0f) < TileContentHolder.Instance.GetSingleTileThreshold() ? true : false;
            PreGenerate();

            appearAnimationComplete = false;

            AnimationManager.Instance.AnimateAppear();

            while (!appearAnimationComplete)
            {
                yield return null;
            }

            UpdateTilesArrays();


            // The combo multiplier resets only when no pass in this move found a match.
            if(scoredThisMove == false)
            {
                ScoreManager.Instance.ResetComboMultiplicator();
            }
        }
        else
        {
            gridManager.TiltGridCancel();
        }

        // Runs after every swipe, including one that moved nothing; an empty pool ends the game,
        // otherwise the game is saved and play resumes.
        if(!CanMove())
        {
            GameManager.Instance.ChangeState(GameplayState.GameOver);
        }
        else
        {
           SaveGame();
            GameManager.Instance.ChangeState(GameplayState.Playing);
        }

        ScoreManager.Instance.UpdateAllStats();
    }

    /// <summary>
    /// Stops any remove-bonus targeting and disarms the current bonus.
    /// </summary>
    public void CancelAllBonuses()
    {
        CancelRemoveBonus();

        currentBonus = BonusType.EMPTY;
    }

    /// <summary>
    /// Refreshes every ButtonToggleBonus under this object, then enables the multicolor and remove
    /// buttons only while ScoreManager reports that bonus as affordable.
    /// </summary>
    public void RefreshBonusButtons()
    {
        ButtonToggleBonus[] bonusTogles = this.GetComponentsInChildren<ButtonToggleBonus>();

        foreach (ButtonToggleBonus T in bonusTogles)
        {
            T.Refresh();
        }

        if (ScoreManager.Instance.CanBuyBonus(BonusType.MulticolorBonus))
        {
            buttonBonusMulticolor.GetComponent<Button>().interactable = true;
        }
        else
        {
            buttonBonusMulticolor.GetComponent<Button>().interactable = false;
        }

        if (ScoreManager.Instance.CanBuyBonus(BonusType.RemoveBonus))
        {
            buttonBonusRemove.GetComponent<Button>().interactable = true;
        }
        else
        {
            buttonBonusRemove.GetComponent<Button>().interactable = false;
        }
    }    

    /// <summary>
    /// Works only from Playing and only when the change bonus is affordable; the price is charged
    /// after the coroutine finishes.
    /// </summary>
    public void ActivateChangeBonus()
    {
        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed) return;        

        if (GameManager.Instance.GetCurrentGameState() == GameplayState.Playing)
        {
            Quasarlog.Log(" Change Bonus used.");

            if (ScoreManager.Instance.CanBuyBonus(BonusType.ChangeBonus))
            {
                currentBonus = BonusType.ChangeBonus;
                GameManager.Instance.ChangeState(GameplayState.WaitingForBonusUsed);
                StartCoroutine(ChangeBonusCoroutine());
            }
        }
    }

    /// <summary>
    /// Destroys simple and onion previews, records their primary types, slides the remaining
    /// previews along, then refills empty previews with types not in that record; multicolor
    /// previews are kept. Pays for the bonus, saves and refreshes the buttons only after returning
    /// to Playing.
    /// </summary>
    private IEnumerator ChangeBonusCoroutine()
    {
        moveAnimationComplete = false;
        destroyAnimationComplete = false;
        appearAnimationComplete = false;

        List<TileSimpleType> usedTypes = new List<TileSimpleType>();

        foreach (TileNext T in nextTilesList)
        {
            if(T.GetComplexType() == TileComplexType.SIMPLE || T.GetComplexType() == TileComplexType.ONION)
            {
                usedTypes.Add(T.GetPrimaryType());
                T.destroyFlag = true;
            } 
        }

        destroyAnimationComplete = false;
        appearAnimationComplete = false;

        AnimationManager.Instance.AnimateDestroy();

        while (!destroyAnimationComplete)
        {
            yield return null;
        }

        RemoveDestroyedTiles();
        UpdateTilesArrays();

        moveAnimationComplete = false;

        nextGridManager.MoveGrid();

        while (!moveAnimationComplete)
        {
            yield return null;
        }

        UpdateTilesArrays();

        PreGenerate(usedTypes);

        appearAnimationComplete = false;

        AnimationManager.Instance.AnimateAppear();

        while (!appearAnimationComplete)
        {
            yield return null;
        }

        UpdateTilesArrays();


        GameManager.Instance.ChangeState(GameplayState.Playing);

        ScoreManager.Instance.BuyBonus(BonusType.ChangeBonus);
        SaveGame();
        RefreshBonusButtons();
    }


    /// <summary>
    /// Works only from Playing when affordable; if every preview is already multicolor only a click
    /// plays and nothing is charged, though currentBonus has already been set.
    /// </summary>
    public void ActivateMulticolorBonus()
    {
        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed) return;

        if (GameManager.Instance.GetCurrentGameState() == GameplayState.Playing)
        {
            Quasarlog.Log("Multicolor Bonus used.");

            if (ScoreManager.Instance.CanBuyBonus(BonusType.MulticolorBonus))
            {
                currentBonus = BonusType.MulticolorBonus;

                bool nextColorableTilesExist = false;

                foreach (TileNext T in nextTilesList)
                {
                    if (T.GetComplexType() != TileComplexType.MULTICOLOR) nextColorableTilesExist = true;
                }

                if (nextColorableTilesExist)
                {
                    GameManager.Instance.ChangeState(GameplayState.WaitingForBonusUsed);

                    AudioManager.Instance.PlaySound("SkillActivation");

                    AnalyticsManager.Instance.Gameplay_Bonus_Multicolor();

                    StartCoroutine(MulticolorBonusCoroutine());
                }
                else
                {
                    AudioManager.Instance.PlaySound("Click");
                }
            }
        }
    }

    /// <summary>
    /// Destroys every preview, slides the strip, fills each emptied preview with a multicolor tile,
    /// then pays for the bonus and saves.
    /// </summary>
    private IEnumerator MulticolorBonusCoroutine()
    {
        moveAnimationComplete = false;
        destroyAnimationComplete = false;
        appearAnimationComplete = false;

        foreach (TileNext T in nextTilesList)
        {
            T.destroyFlag = true;
        }

        destroyAnimationComplete = false;
        appearAnimationComplete = false;

        AnimationManager.Instance.AnimateDestroy();

        while (!destroyAnimationComplete)
        {
            yield return null;
        }

        RemoveDestroyedTiles();
        UpdateTilesArrays();

        moveAnimationComplete = false;

        nextGridManager.MoveGrid();

        while (!moveAnimationComplete)
        {
            yield return null;
        }

        UpdateTilesArrays();

        PreGenerateSpecific(TileComplexType.MULTICOLOR);

        appearAnimationComplete = false;

        AnimationManager.Instance.AnimateAppear();

        while (!appearAnimationComplete)
        {
            yield return null;
        }

        UpdateTilesArrays();


        GameManager.Instance.ChangeState(GameplayState.Playing);

        ScoreManager.Instance.BuyBonus(BonusType.MulticolorBonus);

        SaveGame();
        RefreshBonusButtons();
    }

    /// <summary>
    /// Acts as a toggle: pressed again while the remove bonus is targeting, it cancels and returns
    /// to Playing; any other bonus in progress makes it do nothing. From Playing it starts
    /// targeting only if affordable and the board has tiles.
    /// </summary>
    public void ActivateRemoveBonus()
    {
        if(GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed)
        {
            if (currentBonus == BonusType.RemoveBonus)
            {
                Quasarlog.Log("Remove Bonus canceled.");
                CancelRemoveBonus();
                GameManager.Instance.ChangeState(GameplayState.Playing);
            }

            return;
        }

        if(GameManager.Instance.GetCurrentGameState() == GameplayState.Playing)
        {
            Quasarlog.Log("Remove Bonus used.");
            currentBonus = BonusType.RemoveBonus;

            if (ScoreManager.Instance.CanBuyBonus(BonusType.RemoveBonus))
            {
                Tile[] childTiles = gameField.GetComponentsInChildren<Tile>(true);

                if (childTiles.Length > 0)
                {
                    GameManager.Instance.ChangeState(GameplayState.WaitingForBonusUsed);                    
                    bonusTargetingComplete = false;
                    AudioManager.Instance.PlaySound("SkillActivation");
                    // Started by name so that StopCoroutine with the same name in
                    // CancelRemoveBonus can stop it; Unity's string form stops only coroutines
                    // started by string.
                    StartCoroutine("RemoveBonusCoroutine");                 
                }
                else
                {
                    AudioManager.Instance.PlaySound("Click");
                }
            }
        }              
    }

    /// <summary>
    /// Stops targeting, plays a click only if a bonus was waiting, marks targeting complete and
    /// stops every board tile shaking; each tile must carry a ShakeEffect component.
    /// </summary>
    public void CancelRemoveBonus()
    {
        StopCoroutine("RemoveBonusCoroutine");

        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed)
        {
            AudioManager.Instance.PlaySound("Click");
        }
            
        bonusTargetingComplete = true;

        Tile[] tilesOnGameField = gameField.GetComponentsInChildren<Tile>(true);

        foreach (Tile T in tilesOnGameField)
        {
            T.GetComponent<ShakeEffect>().StopShaking();
        }
    }

    /// <summary>
    /// Shakes all board tiles and waits until BonusTargetingCompleteConfirmation is called, then
    /// destroys the tiles flagged for destruction with a match effect on their bottom cells. Saving
    /// and refreshing the buttons happen whether or not a tile was removed.
    /// </summary>
    private IEnumerator RemoveBonusCoroutine()
    {
        Tile[] tilesOnGameFieldBefore = gameField.GetComponentsInChildren<Tile>(true);

        foreach (Tile T in tilesOnGameFieldBefore)
        {
            T.GetComponent<ShakeEffect>().StartShaking();
        }

        // The count before removal decides below whether the bonus is charged.
        int tilesCount = tilesOnGameFieldBefore.Length;



        while (!bonusTargetingComplete)
        {
            yield return null;
        }

        // A cancel or pause stops this coroutine through CancelRemoveBonus; a tile is removed only
        // while the state is still WaitingForBonusUsed.
        if (GameManager.Instance.GetCurrentGameState() == GameplayState.WaitingForBonusUsed)
        {
            foreach (Tile T in tilesOnGameFieldBefore)
            {
                T.GetComponent<ShakeEffect>().StopShaking();
            }

            destroyAnimationComplete = false;

            AudioManager.Instance.PlaySound("RemoveBonus");
            AnalyticsManager.Instance.Gameplay_Bonus_Remove();

            // A 0.06 second pause after the sound before the destroy animation starts.
            yield return new WaitForSeconds(0.06f);

            AnimationManager.Instance.AnimateDestroy();

            foreach (Tile T in tilesOnGameFieldBefore)
            {
                if (T.destroyFlag == true)
                {
                    matchManager.gridManagerBottom.GetTileBottomByIndex(T.indRow, T.indCol).PlayMatchEffect();
                }
            }

            while (!destroyAnimationComplete)
            {
                yield return null;
            }

            foreach (Tile T in tilesOnGameFieldBefore)
            {
                if (T.destroyFlag == true)
                {
                    matchManager.gridManagerBottom.GetTileBottomByIndex(T.indRow, T.indCol).StopMatchEffect();
                }
            }

            RemoveDestroyedTiles();
            UpdateTilesArrays();

            Tile[] tilesOnGameFieldAfter = gameField.GetComponentsInChildren<Tile>(true);

            // The bonus is charged only if the board lost a tile; an onion that only peels a layer
            // stays on the board, so its count does not drop and nothing is charged.
            if (tilesCount > tilesOnGameFieldAfter.Length)
            {
                ScoreManager.Instance.BuyBonus(BonusType.RemoveBonus);
            }

            GameManager.Instance.ChangeState(GameplayState.Playing);
        }

        SaveGame();
        RefreshBonusButtons();
    }
}
