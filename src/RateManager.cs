using UnityEngine;
using Tetraswipe;

/// <summary>
/// Asks the player to rate the game every few game starts.
/// </summary>
public class RateManager : MonoBehaviour
{
    public static RateManager Instance;

    public int gameStartsBetweenRatePanels = 5;

    private bool isEnabled;

    void Awake()
    {
        Instance = this;
    }

    public void InitRate(InitData initData)
    {
        isEnabled = initData.Rate.isEnabled;
    }

    /// <summary>
    /// The game is paused under the rate panel; the back button there unpauses it.
    /// </summary>
    public void ShowRatePanel()
    {
        if (isEnabled && PrefsCenter.GameStartCount > 0 && PrefsCenter.GameStartCount % gameStartsBetweenRatePanels == 0)
        {
            GameManager.Instance.PauseGame();
            UI_Manager.Instance.TriggerGameState("ShowRate");
        }
    }
}
