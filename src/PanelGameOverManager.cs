/*
 * Fills the game-over panel from ScoreManager: the animated score and earned coins, the high
 * score, a new-best banner and an ad-backed double-coins button. Instance points at the most
 * recently awoken panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PanelGameOverManager : MonoBehaviour
{
    public static PanelGameOverManager Instance;

    public GameObject panelNewBest;

    public TextMeshProUGUI scoreTextGameover;
    public TextMeshProUGUI hiScoreTextGameover;
    public TextMeshProUGUI coinsEarnedText;

    [Space(20)]
    [Header("GAME OVER MENU")]
    public GameObject buttonDoubleCoins;

    private void Awake()
    {
        Instance = this;
    }

    public void ShowGameoverResults()
    {
        ScoreManager.Instance.doubleCoinsUsed = false;
        // The button is offered only when an ad is ready, and the used flag is cleared for this
        // game over.
        ScoreManager.Instance.doubleCoinsReady = Tetraswipe.AdsCtrl.GetInstance().IsUnityAdsReady();
        buttonDoubleCoins.SetActive(ScoreManager.Instance.doubleCoinsReady);

        scoreTextGameover.gameObject.GetComponent<UI_CurveNumberChanger>().Reset();
        scoreTextGameover.GetComponent<UI_CurveNumberChanger>().SetNumber(ScoreManager.Instance.score);

        hiScoreTextGameover.text = ScoreManager.Instance.GetHighScore().ToString();

        // Coins are calculated here, before the earned amount is read for the counter.
        ScoreManager.Instance.CalculateEarnedCoins();
        coinsEarnedText.gameObject.GetComponent<UI_CurveNumberChanger>().Reset();
        coinsEarnedText.GetComponent<UI_CurveNumberChanger>().SetNumber(ScoreManager.Instance.GetCoinsEarned());

        TryToShowNewHiScoreCongrats();
    }

    /// <summary>
    /// Requests the rewarded video at most once per game over; the coins change only in
    /// DoubleCoins, which this method does not call.
    /// </summary>
    public void TryDoubleCoins()
    {
        if (!ScoreManager.Instance.doubleCoinsUsed)
        {
            Tetraswipe.AdsCtrl.GetInstance().RewardedVideo();
            ScoreManager.Instance.doubleCoinsUsed = true;
            buttonDoubleCoins.SetActive(false);
        }
    }

    public void DoubleCoins()
    {
        ScoreManager.Instance.DoubleCoins();
        coinsEarnedText.GetComponent<UI_CurveNumberChanger>().SetNumber(ScoreManager.Instance.GetCoinsEarned());
    }

    public void TryToShowNewHiScoreCongrats()
    {
        // Hidden first so that a banner from an earlier game over does not stay visible when no
        // new high score is reached.
        panelNewBest.SetActive(false);
        if (ScoreManager.Instance.IsNewHiScoreReached())
        {
            panelNewBest.SetActive(true);
        }
    }

    IEnumerator ShowConfetti()
    {  
        yield return null;
    }

}
