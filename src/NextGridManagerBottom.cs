/*
 * Static countRow × countCol backdrop grid of TileNextBottom children. Start numbers them
 * row-major by child order, then UpdateGrid places them from those numbers, and
 * GetTileBottomByIndex returns one by row and column. The numbering must run first because the
 * index array is filled from it.
 */
using UnityEngine;

public class NextGridManagerBottom : MonoBehaviour
{

    private RectTransform _transform;

    private RectTransform[,] tileRects;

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
        ReIndexTiles();
        UpdateGrid();
    }

    /// <summary>
    /// With countCol 2, children 0 to 3 become (0,0), (0,1), (1,0), (1,1). A child beyond countRow
    /// × countCol gets a row equal to countRow and breaks the fill that follows.
    /// </summary>
    private void ReIndexTiles()
    {
        int indRow = 0;
        int indCol = 0;

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                TileNextBottom tile = transf.GetComponent<TileNextBottom>();
                tile.indRow = indRow;
                tile.indCol = indCol;

                indCol++;

                if (indCol == countCol)
                {
                    indRow++;
                    indCol = 0;
                }
            }
        }
    }

    private void FillChildrenArray()
    {
        tileRects = new RectTransform[countRow, countCol];

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                TileNextBottom tile = transf.GetComponent<TileNextBottom>();

                int indRow = tile.indRow;
                int indCol = tile.indCol;

                tileRects[indRow, indCol] = transf;
            }
        }
    }

    /// <summary>
    /// Throws for indices outside the grid or for a cell with no tile; the array is filled by
    /// UpdateGrid.
    /// </summary>
    public TileNextBottom GetTileBottomByIndex(int indRow, int indCol)
    {
        return tileRects[indRow, indCol].GetComponent<TileNextBottom>();
    }

    public void UpdateGrid()
    {
        FillChildrenArray();

        gridX = _transform.rect.size.x;
        gridY = _transform.rect.size.y;

        // Example: a 200×100 rect with 2 columns and 1 row gives 100×100 cells, and the tile at
        // row 0, column 1 is centred at (150, -50 + verticalShift).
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

    public Vector2 GetCellSize()
    {
        return cellSize;
    }
    public float GetGridX()
    {
        return gridX;
    }
    public float GetGridY()
    {
        return gridY;
    }
    public Vector2 GetTransformSizeDelta()
    {
        return _transform.sizeDelta;
    }

}
