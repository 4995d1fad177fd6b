/*
 * Resolves multicolor tiles shared by several groups before matching. FindConcurentGroups gives
 * each shared multicolor tile to the larger of two groups by removing it from the smaller one.
 * That sets the smaller group's dirty flag, so its Match fails, and then Match runs on every
 * registered group. Example: groups of 5 and 4 tiles share one multicolor tile; the 4-tile group
 * loses it and does not clear, while the 5-tile group does.
 */
using UnityEngine;  
using System; 
using System.Collections.Generic;

public class TileGroupComparator {
	
	private static TileGroupComparator _Instance;

	public List<TileGroup> tileGroups = new List<TileGroup>();
	
	/// <summary>
	/// Returns null until GetInstance has created the shared instance.
	/// </summary>
	public static TileGroupComparator Instance{get {return _Instance;}}
	
	public static TileGroupComparator GetInstance()
	{
        if (_Instance == null) {
            _Instance = new TileGroupComparator ();
        }       
        return _Instance;
	}
	
	public void Reset()
    {
        tileGroups.Clear();
    }

    public void AddGroup(TileGroup tG)
    {
        tileGroups.Add(tG);
    }

    public void RemoveGroup(TileGroup tG)
    {
        tileGroups.Remove(tG);
    }

    public bool FindConcurentGroups()
    {
        List<TileGroup> concurentTileGroup = new List<TileGroup>();

        foreach(TileGroup tg in tileGroups)
        {
            for(int i = 0; i < tg.tiles.Count; i++)
            {
                if(tg.tiles[i].GetComplexType() == TileComplexType.MULTICOLOR)
                {
                    concurentTileGroup.Add(tg);
                    break;
                }
            }
        }

        for(int i = 0; i < concurentTileGroup.Count - 1; i++)
        {
            List<Tile> multicolorTilesFromGroup1 = new List<Tile>();

            for(int j = 0; j < concurentTileGroup[i].tiles.Count; j++)
            {
                if (concurentTileGroup[i].tiles[j].GetComplexType() == TileComplexType.MULTICOLOR)
                {
                    multicolorTilesFromGroup1.Add(concurentTileGroup[i].tiles[j]);
                }
            }

            for(int k = i + 1; k < concurentTileGroup.Count; k++)
            {
                List<Tile> multicolorTilesFromGroup2 = new List<Tile>();

                for (int m = 0; m < concurentTileGroup[k].tiles.Count; m++)
                {
                    if (concurentTileGroup[k].tiles[m].GetComplexType() == TileComplexType.MULTICOLOR)
                    {
                        multicolorTilesFromGroup2.Add(concurentTileGroup[k].tiles[m]);
                    }
                }

                foreach(Tile mt in multicolorTilesFromGroup1)
                {
                    if(multicolorTilesFromGroup2.Contains(mt))
                    {
                        // Sizes are read at the moment of comparison, so earlier removals in this
                        // loop count. On equal sizes the later group in the list loses the tile.
                        if(concurentTileGroup[i].tiles.Count >= concurentTileGroup[k].tiles.Count)
                        {
                            concurentTileGroup[k].RemoveTile(mt);
                        }
                        else if(concurentTileGroup[i].tiles.Count < concurentTileGroup[k].tiles.Count)
                        {
                            concurentTileGroup[i].RemoveTile(mt);
                        }
                    }
                }
            }
        }

        bool isMatched = false;

        // Every group's Match runs even after one succeeds, since Match itself flags tiles and
        // adds score.
        foreach(TileGroup tg in tileGroups)
        {
            if(tg.Match())
            {
                isMatched = true;
            }
        }

        return isMatched;
    }
}
