/*
 * Lays out child tiles as a countRow × countCol grid that does not move, gives each TileBottom its
 * row and column from child order, and lets other code fetch a tile by those indices. Start
 * numbers the tiles before the first layout, because filling the index array reads those numbers.
 */
using UnityEngine;

public class GridManagerBottom : MonoBehaviour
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
    /// Numbers children row-major in child order: with 3 columns, the fifth child gets row 1,
    /// column 1. More children than countRow × countCol produce a row index past the array, and the
    /// later fill throws.
    /// </summary>
    private void ReIndexTiles()
    {
        int indRow = 0;
        int indCol = 0;

        foreach (RectTransform transf in _transform)
        {
            if (transf.parent == _transform) //ячейки должны быть первым childrens
            {
                TileBottom tile = transf.GetComponent<TileBottom>();
                tile.indRow = indRow;
                tile.indCol = indCol;

                indCol++;

                if(indCol == countCol)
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
                TileBottom tile = transf.GetComponent<TileBottom>();

                int indRow = tile.indRow;
                int indCol = tile.indCol;

                tileRects[indRow, indCol] = transf;
            }
        }
    }

    /// <summary>
    /// Valid only after UpdateGrid has filled tileRects; an empty or out-of-range cell throws
    /// rather than returning null.
    /// </summary>
    public TileBottom GetTileBottomByIndex(int indRow, int indCol)
    {
        return tileRects[indRow, indCol].GetComponent<TileBottom>();
    }

    public void UpdateGrid()
    {
        FillChildrenArray();

        gridX = _transform.rect.size.x;
        gridY = _transform.rect.size.y;

        // Each cell centre is (width × (col + 0.5), -height × (row + 0.5) + verticalShift); zero
        // counts skip layout and keep the previous cellSize.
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
