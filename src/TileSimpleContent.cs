/*
 * Serializable record pairing a simple tile type with its sprite, its color and a 0–100
 * probability.
 */
using UnityEngine ;


using System;

[System.Serializable]
public class TileSimpleContent
{
    public TileSimpleType tileSimpleType;

    public Sprite tSprite;
    public Color tColor;
    [Range(0, 100)]
    public int probability;
}
