using UnityEngine;

/// <summary>
/// Common base of the main grid and the preview strip.
/// </summary>
public abstract class GridClass : MonoBehaviour
{
    public abstract Vector2 GetCellSize();
    public abstract float GetGridX();
    public abstract float GetGridY();
    public abstract Vector2 GetTransformSizeDelta();
}
