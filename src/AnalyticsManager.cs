/*
 * Sends Unity Analytics custom events. The game over event carries the score and move count read
 * from ScoreManager and GameManager at call time. There are also two bonus events with no
 * parameters. Awake stores the instance for callers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public void Gameplay_GameOver()
    {
        Analytics.CustomEvent("Gameplay_GameOver", new Dictionary<string, object>
        {
            { "score", ScoreManager.Instance.score },
            { "moves", GameManager.Instance.GetMovesCount() }
        });
    }

    public void Gameplay_Bonus_Multicolor()
    {
        Analytics.CustomEvent("Gameplay_Bonus_Multicolor", null);
    }

    public void Gameplay_Bonus_Remove()
    {
        Analytics.CustomEvent("Gameplay_Bonus_Remove", null);
    }
}
