using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Shows a number in the text beside it, counting from the number shown to the new one along a
/// curve. A text that is not on screen takes the new number at once.
/// </summary>
public class UI_CurveNumberChanger : MonoBehaviour
{
    public AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float duration = 0.5f;

    private int shownNumber;

    /// <summary>
    /// Shows 0, so the next SetNumber counts up from 0.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        Show(0);
    }

    public void SetNumber(int number)
    {
        StopAllCoroutines();

        if (number == shownNumber || !gameObject.activeInHierarchy)
        {
            Show(number);
            return;
        }

        StartCoroutine(CountTo(shownNumber, number));
    }

    private IEnumerator CountTo(int from, int to)
    {
        for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
        {
            Show(from + (int)((to - from) * curve.Evaluate(elapsed / duration)));
            yield return null;
        }

        Show(to);
    }

    private void Show(int number)
    {
        shownNumber = number;
        GetComponent<TextMeshProUGUI>().text = number.ToString();
    }
}
