/*
 * Serializable records: one maps a complex tile type to a probability-by-moves curve, and the
 * other pairs a complex type with a sprite, a color and a 0–100 probability.
 */
using UnityEngine ;


[System.Serializable]
public class TileComplexTypeProbabilityCurve
{
    public TileComplexType tileComplexType;
    public AnimationCurve probabilityByMovesCurve = AnimationCurve.EaseInOut(0, 0, 300, 100);
}

[System.Serializable]
public class TileComplexContent
{
    public TileComplexType tileComplexType;

    public Sprite tSprite;
    public Color tColor;
    [Range(0,100)]
    public int probability;
}
