/*
 * Animates match groups one at a time. For each TileGroup it pulls the other tiles' images toward
 * the group's anchor tile, plays a match effect on the bottom-grid tiles with the same row and
 * column, and waits for the tween before stopping those effects. After the last group it clears
 * the list and confirms to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MatchManager : MonoBehaviour 

{
    public CurveBasedMatchTween curveBasedMatchTween;

    public GridManagerBottom gridManagerBottom;

    private List<TileGroup> tileGroups = new List<TileGroup>();

    void Start()
    {
        if (curveBasedMatchTween == null)
        {
            curveBasedMatchTween = GetComponent<CurveBasedMatchTween>();
        }
    }

    public void Reset()
    {
        tileGroups.Clear();
    }

    public void AddMatchGroup(TileGroup tg)
    {
        tileGroups.Add(tg);
    }

    public void Match()
    {
        StartCoroutine(SmoothMatchMove());
    }

    /// <summary>
    /// Calling AddMatchGroup or Reset while this runs changes the list under its foreach, which
    /// List&lt;T&gt; rejects with an exception.
    /// </summary>
    private IEnumerator SmoothMatchMove()
    {
        foreach(var tg in tileGroups)
        {
            curveBasedMatchTween.Reset();

            tg.DetectAnchorTile();
            if (tg.anchorTile != null)
            {
                Vector2 anchorTilePos = tg.anchorTile.GetComponent<RectTransform>().anchoredPosition;
                foreach (Tile tile in tg.tiles)
                {
                    if(tile != tg.anchorTile)
                    {
                        tile.HideInnerShadowAndBorder();

                        // Offset from tile to anchor: an anchor at (250, -150) and a tile at (150,
                        // -150) give (100, 0). Only the inner primaryImage is moved by it.
                        Vector2 motion = anchorTilePos - tile.GetComponent<RectTransform>().anchoredPosition;
                        curveBasedMatchTween.AddObject(
                                tile.primaryImage.GetComponent<RectTransform>(),
                                motion
                                );
                    }
                }


                // In UI the last sibling draws on top, so the images sliding in pass under the
                // anchor.
                tg.anchorTile.gameObject.GetComponent<RectTransform>().SetAsLastSibling();
            }

            curveBasedMatchTween.MoveToPosition();

            foreach (Tile tile in tg.tiles)
            {
                var tileBottom = gridManagerBottom.GetTileBottomByIndex(tile.indRow, tile.indCol);
                tileBottom.PlayMatchEffect();
            }
            

            while (curveBasedMatchTween.isChanging)
                yield return null;


            foreach (Tile tile in tg.tiles)
            {
                var tileBottom = gridManagerBottom.GetTileBottomByIndex(tile.indRow, tile.indCol);
                tileBottom.StopMatchEffect();
            }

        }

        Reset();

        GameManager.Instance.MatchAnimationCompleteConfirmation();

    }
}
