using UnityEngine;

/// <summary>
/// Moves each added RectTransform by a motion relative to where it stands when it is added.
/// </summary>
public class CurveBasedMatchTween : CurveBasedMoveTween
{
    public override void AddObject(RectTransform obj, Vector2 motion)
    {
        base.AddObject(obj, obj.anchoredPosition + motion);
    }
}
