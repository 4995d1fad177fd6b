/*
 * Lays out child TileNext tiles in a single row of count cells, placing each by its own ind.
 * UpdateGrid snaps them into place. MoveGrid resizes them at once, tweens their positions with
 * CurveBasedMoveTween and plays each tile's small-to-idle animation. Once the tween stops, it
 * sends GameManager the same move confirmation the main grid sends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NextGridManager : GridClass
{
    private RectTransform _transform;

    private RectTransform[] tileNextRects;

    public CurveBasedMoveTween curveBasedMoveTween;

    public int count;

    public float verticalShift;

    private float gridX;
    private float gridY;
    private Vector2 cellSize;


    private void Awake()
    {
        _transform = transform.GetComponent<RectTransform>();
        tileNextRects = new RectTransform[count];
    }

    private void Start()
    {
        UpdateGrid();

        if (curveBasedMoveTween == null)
        {
            curveBasedMoveTween = GetComponent<CurveBasedMoveTween>();
        }

    }

  
    /// <summary>
    /// A tile's ind must lie in 0..count-1 or the assignment throws; a repeated ind keeps the later
    /// child.
    /// </summary>
    private void FillChildrenArray()
    {
        tileNextRects = new RectTransform[count];

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                TileNext tile = transf.GetComponent<TileNext>();

                int ind = tile.ind;
                
                tileNextRects[ind] = transf;
            }
        }
    }

  
    /// <summary>
    /// Filled only by the move coroutine, from the children present at that moment.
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

        // Cells take the full height and split the width: a 300×100 rect with count 3 gives
        // 100×100 cells, and ind 2 sits at (250, -50 + verticalShift).
        if (count != 0)
        {
            cellSize = new Vector2(gridX / count, gridY);

            for (int i = 0; i < count; i++)
            {
                if (tileNextRects[i] != null)
                {
                    tileNextRects[i].sizeDelta = cellSize;
                    tileNextRects[i].anchoredPosition =
                        new Vector2(
                            cellSize.x * (0.5f + i),
                            -cellSize.y * 0.5f + verticalShift);

                }
                    
            }
        }
    }


    public void MoveGrid()
    {
        StartCoroutine(SmoothGridMove());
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
    /// The move list is rebuilt here from the direct children, and the confirmation is sent even
    /// when count is zero and nothing moves.
    /// </summary>
    private IEnumerator SmoothGridMove()
    {
        FillTileRectsToMoveList();

        gridX = _transform.rect.size.x;
        gridY = _transform.rect.size.y;

        if (count != 0)
        {
            cellSize = new Vector2(gridX / count, gridY);

            curveBasedMoveTween.Reset();

            foreach (RectTransform transf in tileRectsToMove)
            {
                transf.sizeDelta = cellSize;

                TileNext tile = transf.GetComponent<TileNext>();

                curveBasedMoveTween.AddObject(transf,
                            new Vector2(
                                cellSize.x * (0.5f + tile.ind),
                                -cellSize.y * 0.5f + verticalShift));

                // Called while each tile is queued, before the tween is started.
                tile.PlaySmallToIdleAnimation();
            }

            curveBasedMoveTween.MoveToPosition();

            while (curveBasedMoveTween.isChanging)
                yield return null;

        }

        GameManager.Instance.MoveAnimationCompleteConfirmation();

    }

   
}
