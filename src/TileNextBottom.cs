/*
 * Holds only a row and a column index.
 */
using UnityEngine;

public class TileNextBottom : MonoBehaviour 
{
    public int indRow;
    public int indCol;
}
