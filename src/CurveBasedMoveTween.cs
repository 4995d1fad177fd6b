/*
 * AddObject appends to two parallel lists that stay index-aligned until Reset clears both.
 * MoveToPosition and MoveToPositionFast hand copies of those lists to a coroutine, so objects
 * added after a move starts do not join it. The coroutine reads the start positions on its first
 * step and eases each object by the curve's value. It then snaps every object onto its target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the added RectTransforms from where they stand to their targets along a curve. A new move
/// replaces one still running; isChanging is set until the move ends.
/// </summary>
public class CurveBasedMoveTween : MonoBehaviour
{
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float duration = 0.15f;
    public bool isChanging;

    private List<RectTransform> objects = new List<RectTransform>();
    private List<Vector2> targets = new List<Vector2>();

    public void Reset()
    {
        objects.Clear();
        targets.Clear();
    }

    public virtual void AddObject(RectTransform obj, Vector2 target)
    {
        objects.Add(obj);
        targets.Add(target);
    }

    public void MoveToPosition()
    {
        Move(duration);
    }

    /// <summary>
    /// The same move in duration / speed.
    /// </summary>
    public void MoveToPositionFast(float speed)
    {
        // With duration 0.15 and speed 2 the move takes 0.075 seconds.
        Move(duration / speed);
    }

    public void MoveToPositionInstantly()
    {
        StopAllCoroutines();

        for (int i = 0; i < objects.Count; i++)
        {
            // Relies on targets being as long as objects, which holds because only AddObject grows
            // them, always together.
            objects[i].anchoredPosition = targets[i];
        }

        isChanging = false;
    }

    private void Move(float time)
    {
        StopAllCoroutines();
        isChanging = true;
        StartCoroutine(SmoothMove(new List<RectTransform>(objects), new List<Vector2>(targets), time));
    }

    private IEnumerator SmoothMove(List<RectTransform> rects, List<Vector2> ends, float time)
    {
        List<Vector2> starts = rects.ConvertAll(r => r.anchoredPosition);

        // A time of 0 or less skips the loop, so the objects land on their targets at once.
        for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
        {
            float progress = curve.Evaluate(elapsed / time);

            for (int i = 0; i < rects.Count; i++)
            {
                // Not clamped: a curve that goes above 1 carries objects past their targets, e.g.
                // progress 1.1 from x 0 to 100 gives 110.
                rects[i].anchoredPosition = starts[i] + (ends[i] - starts[i]) * progress;
            }

            yield return null;
        }

        // The last loop step usually falls short of time, so this makes the end positions exact.
        for (int i = 0; i < rects.Count; i++)
        {
            rects[i].anchoredPosition = ends[i];
        }

        isChanging = false;
    }
}
