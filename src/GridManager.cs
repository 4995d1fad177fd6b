/*
 * Lays out the direct children of this RectTransform as a countRow × countCol grid of cells. Each
 * tile is placed by its Tile.indRow and indCol rather than by child order. UpdateGrid snaps tiles
 * into place, while MoveGrid tweens them there with CurveBasedMoveTween and then confirms to
 * GameManager. TiltGrid and TiltGridCancel slide the tiles toward an edge and back. cellSize is
 * shared state set by the layout passes and read by the tilt methods, which also need
 * tileRectsToMove filled first by TiltGridReset or MoveGrid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridManager : GridClass  
{

    private RectTransform _transform;

    private RectTransform[,] tileRects;

    public CurveBasedMoveTween curveBasedMoveTween;

    public int countRow;
    public int countCol;

    public float verticalShift;

    private float gridX;
    private float gridY;
    private Vector2 cellSize;

    private void Awake()
    {
        _transform = transform.GetComponent<RectTransform>();
        tileRects = new RectTransform[countRow, countCol];
    }

    private void Start()
    {
        UpdateGrid();

        if (curveBasedMoveTween == null)
        {
            curveBasedMoveTween = GetComponent<CurveBasedMoveTween>();
        }

    }

    private void FillChildrenArray()
    {
        // An index outside countRow or countCol throws, a repeated index pair keeps the later
        // child, and cells without a tile stay null.
        tileRects = new RectTransform[countRow, countCol];

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                Tile tile = transf.GetComponent<Tile>();

                int indRow = tile.indRow;
                int indCol = tile.indCol;

                tileRects[indRow, indCol] = transf;
            }
        }
    }

    /// <summary>
    /// Refreshed only by TiltGridReset and the move coroutine, so children added later are not
    /// tilted until one of them runs.
    /// </summary>
    private List<RectTransform> tileRectsToMove = new List<RectTransform>();
    private void FillTileRectsToMoveList() //основной грид
    {
        tileRectsToMove.Clear();

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                tileRectsToMove.Add(transf);
            }
        }
    }

    public void UpdateGrid()
    {
        FillChildrenArray();

        gridX = _transform.rect.size.x; 
        gridY = _transform.rect.size.y;

        // Zero counts skip layout and keep the old cellSize. Example: a 400×600 rect with 4
        // columns and 6 rows gives 100×100 cells, so row 1, column 2 is centred at (250, -150 +
        // verticalShift).
        if (countCol != 0 && countRow != 0)
        {
            cellSize = new Vector2(gridX / countCol, gridY / countRow);

            for (int i = 0; i < countRow; i++)
            {
                for (int j = 0; j < countCol; j++)
                {
                    if (tileRects[i, j] != null)
                    {
                        tileRects[i, j].sizeDelta = cellSize;
                        tileRects[i, j].anchoredPosition = 
                            new Vector2(
                                cellSize.x * (0.5f + j),
                                -cellSize.y * (0.5f + i) + verticalShift);

                    }

                }
            }
        }
    }


    public void MoveGrid()
    {
        StartCoroutine(SmoothGridMove());
    }

    public void TiltGridReset()
    {
        FillTileRectsToMoveList();
    }

    /// <summary>
    /// Each tile shifts along dirVector by its share of the distance to that edge, which bunches
    /// the tiles toward it. With 4 columns and dirVector.x = 1, column 0 moves 0.75 cell right,
    /// column 1 moves 0.5 and column 3 stays. With dirVector.x = -1, column 1 moves 0.25 cell left.
    /// Positive dirVector.y raises tiles by row / countRow cells, keeping row 0 fixed.
    /// </summary>
    public void TiltGrid(Vector2 dirVector, bool instantly)
    {
        curveBasedMoveTween.Reset();

        foreach (RectTransform transf in tileRectsToMove)
        {
            Tile tile = transf.GetComponent<Tile>();

            curveBasedMoveTween.AddObject(transf,
                            new Vector2(
                                cellSize.x * (0.5f + tile.indCol +
                                dirVector.x * (
                                (dirVector.x > 0) ? ((float)(countCol - tile.indCol - 1) / countCol) : ((float)tile.indCol / countCol)
                                    )), 
                                -cellSize.y * (0.5f + tile.indRow -
                                dirVector.y * (
                                (dirVector.y > 0) ? ((float)tile.indRow / countRow) : ((float)(countRow - tile.indRow - 1) / countRow)
                                )) + verticalShift));
        }



        if(instantly)
            curveBasedMoveTween.MoveToPositionInstantly();
        else
            curveBasedMoveTween.MoveToPositionFast(10f);

    }

    /// <summary>
    /// Sends the same tiles back to their cell centres; unlike the move coroutine it neither
    /// resizes them nor reports completion.
    /// </summary>
    public void TiltGridCancel()
    {
        curveBasedMoveTween.Reset();

        foreach (RectTransform transf in tileRectsToMove)
        {
            Tile tile = transf.GetComponent<Tile>();

            curveBasedMoveTween.AddObject(transf,
                            new Vector2(
                                cellSize.x * (0.5f + tile.indCol),
                                -cellSize.y * (0.5f + tile.indRow) + verticalShift));
        }

        curveBasedMoveTween.MoveToPosition();
    }

    public override Vector2 GetCellSize()
    {
        return cellSize;
    }
    public override float GetGridX()
    {
        return gridX;
    }
    public override float GetGridY()
    {
        return gridY;
    }
    public override Vector2 GetTransformSizeDelta()
    {
        return _transform.sizeDelta;
    }

    /// <summary>
    /// Sizes change at once while positions animate toward the same cell centres UpdateGrid would
    /// give.
    /// </summary>
    private IEnumerator SmoothGridMove()
    {
        FillTileRectsToMoveList();

        gridX = _transform.rect.size.x;
        gridY = _transform.rect.size.y;

        if (countCol != 0 && countRow != 0)
        {
            cellSize = new Vector2(gridX / countCol, gridY / countRow);

            curveBasedMoveTween.Reset();

            foreach (RectTransform transf in tileRectsToMove)
            {
                transf.sizeDelta = cellSize;

                Tile tile = transf.GetComponent<Tile>();

                curveBasedMoveTween.AddObject(transf,
                            new Vector2(
                                cellSize.x * (0.5f + tile.indCol),
                                -cellSize.y * (0.5f + tile.indRow) + verticalShift));

            }

            curveBasedMoveTween.MoveToPosition();

            while (curveBasedMoveTween.isChanging)
                yield return null;

        }

        // Sits outside the count check, so GameManager is confirmed even when nothing was moved.
        GameManager.Instance.MoveAnimationCompleteConfirmation();

    }


}
