using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the appear and destroy animations of the flagged board and preview tiles, and confirms
/// each to GameManager once it has had its time. Appear and destroy can run at the same time.
/// </summary>
public class AnimationManager : MonoBehaviour
{
    public static AnimationManager Instance;

    public GameObject gameField;
    public GameObject nextField;

    public float appearDuration = 0.2f;
    public float destroyDuration = 0.2f;

    void Awake()
    {
        Instance = this;
    }

    public void AnimateAppear()
    {
        StartCoroutine(AppearCoroutine());
    }

    public void AnimateDestroy()
    {
        StartCoroutine(DestroyCoroutine());
    }

    /// <summary>
    /// Each flag is cleared as its animation starts, so a tile appears once.
    /// </summary>
    private IEnumerator AppearCoroutine()
    {
        bool played = false;

        foreach (Tile T in gameField.GetComponentsInChildren<Tile>())
        {
            if (T.appearFlag)
            {
                T.appearFlag = false;
                T.PlayAppearAnimation();
                played = true;
            }
        }

        foreach (TileNext T in nextField.GetComponentsInChildren<TileNext>())
        {
            if (T.appearFlag)
            {
                T.appearFlag = false;
                T.PlayAppearAnimation();
                played = true;
            }
        }

        if (played)
            yield return new WaitForSeconds(appearDuration);

        GameManager.Instance.AppearAnimationCompleteConfirmation();
    }

    /// <summary>
    /// An onion that is not removed whole only hides its outer layer; a used preview is hidden.
    /// </summary>
    private IEnumerator DestroyCoroutine()
    {
        bool played = false;

        foreach (Tile T in gameField.GetComponentsInChildren<Tile>())
        {
            if (T.destroyFlag)
            {
                if (T.GetComplexType() == TileComplexType.ONION && !T.destroyFullFlag)
                    T.PlayHideAnimation();
                else
                    T.PlayDestroyAnimation();
                played = true;
            }
        }

        foreach (TileNext T in nextField.GetComponentsInChildren<TileNext>())
        {
            if (T.destroyFlag)
            {
                T.PlayHideAnimation();
                played = true;
            }
        }

        if (played)
            yield return new WaitForSeconds(destroyDuration);

        GameManager.Instance.DestroyAnimationCompleteConfirmation();
    }
}
