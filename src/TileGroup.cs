/*
 * Holds one candidate group of tiles and decides whether it clears. Match needs at least four
 * tiles and no removals since the last Reset. When it succeeds, it flags every tile for
 * destruction, marks one anchor tile and adds the tile count to the score. The anchor is the tile
 * with the most orthogonal neighbours inside the group.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Pairs a tile with its in-group neighbour count so DetectAnchorTile can sort by it.
/// </summary>
[Serializable]
public class TileSortableObject
{
    public Tile tile;
    public int neighboursCount;
}

public class TileGroup 
{
	public List<Tile> tiles = new List<Tile>();
	public TileComplexType tilesType;
	/// <summary>
	/// Set by RemoveTile; a group that has lost a tile cannot match until Reset.
	/// </summary>
	public bool dirtyFlag = false;
    public bool matchable = false;
    public Tile anchorTile = null;

    public void Reset()
	{
		dirtyFlag = false;
        matchable = false;
        tiles = new List<Tile>();
        anchorTile = null;
    }
	
	public int GetLength()
	{
		return tiles.Count;
	}
	
	public void AddTile(Tile t)
	{
		tiles.Add(t);
	}
	
	public void RemoveTile(Tile t)
	{
		tiles.Remove(t);
		dirtyFlag = true;
    }

    public bool Match()
    {
        matchable = false;

        if (tiles.Count < 4)
            return false;

        if (dirtyFlag == true)
            return false;

        DetectAnchorTile();

        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].destroyFlag = true;

            if (tiles[i] == anchorTile)
                tiles[i].anchorTile = true;
        }

        AddScore();
        AddTime();
        matchable = true;
        return true;
    }

    public void AddScore()
    {
        ScoreManager.Instance.AddScore(tiles.Count);
    }

    public void AddTime()
    {
        if(GameManager.Instance.GetCurrentGameMode() == GameMode.TIME)
        {
        }
    }

    public void DetectAnchorTile()
    {
        List<TileSortableObject> sortableTiles = new List<TileSortableObject>();

        for(int i = 0; i < tiles.Count; i++)
        {
            TileSortableObject newSortableTile = new TileSortableObject();
            newSortableTile.tile = tiles[i];
            newSortableTile.neighboursCount = FindNeighboursCount(tiles[i]);
            sortableTiles.Add(newSortableTile);
        }

        Comparison<TileSortableObject> groupComparator = delegate (TileSortableObject a, TileSortableObject b)
        {
            return a.neighboursCount.CompareTo(b.neighboursCount);
        };

        // Sorting ascending and then reversing puts the highest count first. List.Sort is
        // unstable, so among tied tiles the anchor is not fixed.
        sortableTiles.Sort(groupComparator);
        sortableTiles.Reverse();

        anchorTile = sortableTiles[0].tile;
    }

    /// <summary>
    /// Counts group members exactly one row or one column away, never diagonal; in a 2×2 block each
    /// tile gets 2.
    /// </summary>
    private int FindNeighboursCount(Tile currentTile)
    {
        int neightboursCount = 0;

        foreach(Tile t in tiles)
        {
            if (t != currentTile)
            {
                if(
                    ((currentTile.indCol == t.indCol) && (Mathf.Abs(currentTile.indRow - t.indRow) == 1))
                    ||
                        ((currentTile.indRow == t.indRow) && (Mathf.Abs(currentTile.indCol - t.indCol) == 1))
                    )
                {
                    neightboursCount++;
                }
            }
        }

        return neightboursCount;
    }
}
