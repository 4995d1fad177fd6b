/*
 * Keeps the score, the combo multiplier, the coin balance and the bonus shop prices, and pushes
 * them to UI counters. Score and coins are properties whose setters act only on a change: the
 * score setter raises the stored high score, the coin setter persists the balance through
 * PrefsCenter, and both redraw every counter through UpdateAllStats. Score is kept only for ZEN
 * mode, and the mode methods route every mode to the ZEN text objects and curve. Bonus prices
 * start at their base, double on each purchase and return to base in ResetAllStats.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Tetraswipe;

/// <summary>
/// Inspector entry for one shop bonus; currentPrice is the amount the shop charges now.
/// </summary>
[System.Serializable]
public class BonusPrice
{
    public BonusType bonusType;
    public TextMeshProUGUI bonusText;
    public int basePrice;
    public int currentPrice;
}


public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance;


    [SerializeField] private int _scoreZen;
    

    [SerializeField] private int _coins;


    
    /// <summary>
    /// Coins granted by the last CalculateEarnedCoins call and doubled by DoubleCoins.
    /// </summary>
    private int coinsEarned;


    public bool doubleCoinsReady;
    public bool doubleCoinsUsed;
    /// <summary>
    /// Set when the score setter stores a new high score; cleared by Awake and ResetAllStats.
    /// </summary>
    private bool newHiScoreReached;

    [Space(20)]

    [Header("MAIN MENU")]
    public TextMeshProUGUI hiScoreTextMainMenu;
    public TextMeshProUGUI coinsTextMainMenu;

    [Space(20)]
    [Header("Current game mode UI")]
    public int score;
    public int hiScore;
    public int comboMultiplicator;
    public int maxComboMultiplicator;
    

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI hiScoreText;
    public TextMeshProUGUI coinsText;
    public TextMeshProUGUI comboMultiplicatorText;
    public AnimationCurve coinsCurve;


    [Space(20)]
    [Header("ZEN MODE")]
    
    public TextMeshProUGUI scoreTextZen;
    public TextMeshProUGUI hiScoreTextZen;
    public TextMeshProUGUI coinsTextZen;
    public TextMeshProUGUI comboMultiplicatorTextZen;
    /// <summary>
    /// The default curve maps a score of 0 to 0 coins and a score of 100 to 200 coins, with eased
    /// ends, so a score of 50 yields 100 coins.
    /// </summary>
    public AnimationCurve coinsCurveZen = AnimationCurve.EaseInOut(0, 0, 100, 200);

    [Space(20)]
    [Header("Bonuses")]
    public BonusPrice[] bonusShop;



    /// <summary>
    /// Writing an unchanged value does nothing. A score above the stored high score replaces it at
    /// once, so the high score is saved during play rather than at the end of the game.
    /// </summary>
    public int scoreZen{
        get{return _scoreZen;}
        set { 
            if(_scoreZen!=value){
                _scoreZen = value;
                if(    Tetraswipe.PrefsCenter.HighScoreZen < _scoreZen   )
                {
                    Tetraswipe.PrefsCenter.HighScoreZen = _scoreZen;
                    newHiScoreReached = true;
                }
                UpdateAllStats();
            }
        }
    }
    
    /// <summary>
    /// Every change is written through to PrefsCenter.Coins before the counters are redrawn.
    /// </summary>
    public int coins{
        get{return _coins;}
        set { 
            if(_coins != value){
                _coins = value;
                Tetraswipe.PrefsCenter.Coins = _coins;
                UpdateAllStats();
            }
        }
    }

    void Awake()
    {
        Instance = this;
        
        // Creates each saved key with 0 when it is absent and leaves existing values alone.
        if(!PlayerPrefs.HasKey("HighScoreZen")){
            PlayerPrefs.SetInt("HighScoreZen",0);
        }

        if(!PlayerPrefs.HasKey("Coins")){
            PlayerPrefs.SetInt("Coins",0);
        }

        newHiScoreReached = false;
        
        
    }

    // Start is called before the first frame update
    void Start()
    {
        ResetAllStats();
    }

    /// <summary>
    /// Both branches pick the ZEN objects, so any mode draws to the ZEN counters. The values are
    /// then refreshed for the mode.
    /// </summary>
    public void UpdateObjectsByGameMode(){
        GameMode gameMode = GameManager.Instance.GetCurrentGameMode();

        
        switch(gameMode){
            case GameMode.ZEN:

                scoreText = scoreTextZen;
                hiScoreText = hiScoreTextZen;
                coinsText = coinsTextZen;
                coinsCurve = coinsCurveZen;
                comboMultiplicatorText = comboMultiplicatorTextZen;
                break;
            
            default:
                scoreText = scoreTextZen;
                hiScoreText = hiScoreTextZen;
                coinsText = coinsTextZen;
                coinsCurve = coinsCurveZen;
                comboMultiplicatorText = comboMultiplicatorTextZen;
                break;

        }

        UpdateValuesByGameMode();
    }

    public void UpdateValuesByGameMode(){
        GameMode gameMode = GameManager.Instance.GetCurrentGameMode();

        switch(gameMode){
            case GameMode.ZEN:

                score = _scoreZen;
                hiScore = GetHighScore(GameMode.ZEN);
                break;
            
            default:

                score = _scoreZen;
                hiScore = GetHighScore(GameMode.ZEN);
                break;

        }
    }

    /// <summary>
    /// Sets the stored high score to 0 and the coin balance to the fixed value here, then clears
    /// the run.
    /// </summary>
    public void ClearHiScore()
    {
        PrefsCenter.Coins = 126;
        PrefsCenter.HighScoreZen = 0;
        ResetAllStats();
    }

    //GET HI SCORE
    public int GetHighScore(){ return GetHighScore(GameManager.Instance.gameMode);}
    /// <summary>
    /// Only ZEN has a stored high score; any other mode reports 0.
    /// </summary>
    public int GetHighScore(GameMode gameMode)
    {
        int resultHiscore = 0;
        switch (gameMode)
        {
            case GameMode.ZEN:
                resultHiscore = PrefsCenter.HighScoreZen;
                break;

            
            default:
                resultHiscore = 0;
                break;
        }

        
        return resultHiscore;
        
    }

    public int GetComboMultiplicator(){
        return comboMultiplicator;
    }


    /// <summary>
    /// _scoreZen is written directly, so the setter's high-score check and redraw are skipped. The
    /// coins setter redraws only if the stored balance differs, and the final UpdateAllStats
    /// redraws in either case. scoreText must be assigned before Start, because it is dereferenced
    /// here.
    /// </summary>
    public void ResetAllStats()
    {
        _scoreZen = 0;
        newHiScoreReached = false;


        scoreText.GetComponent<UI_CurveNumberChanger>().SetNumber(0);



        // UpdateAllStats reloads this from the stored high score at the end of the method.
        hiScore = 0;
        
        coins = PrefsCenter.Coins;
        coinsEarned = 0;

        comboMultiplicator = 1;
        maxComboMultiplicator = 1;

        foreach (BonusPrice bp in bonusShop)
        {
            bp.currentPrice = bp.basePrice;
        }

        UpdateAllStats();
        
    }

    public void UpdateAllStats(){
        UpdateValuesByGameMode();

        scoreText.GetComponent<UI_CurveNumberChanger>().SetNumber(score);
        hiScoreText.GetComponent<UI_CurveNumberChanger>().SetNumber(hiScore);
        hiScoreTextMainMenu.GetComponent<UI_CurveNumberChanger>().SetNumber(hiScore);


        coinsText.GetComponent<UI_CurveNumberChanger>().SetNumber(_coins);
        coinsTextMainMenu.GetComponent<UI_CurveNumberChanger>().SetNumber(_coins);

        // The label shows one less than the multiplier, and only when the multiplier is above 2: a
        // multiplier of 3 reads x2, while 1 and 2 show nothing.
        if (comboMultiplicator > 2)
        {
            comboMultiplicatorText.text = "x" + (comboMultiplicator-1).ToString();
        }
        else{
            comboMultiplicatorText.text = string.Empty;
        }
        
        foreach (BonusPrice bonus in bonusShop)
        {
            if (bonus.bonusText != null)
            {
                bonus.bonusText.GetComponent<UI_CurveNumberChanger>().SetNumber(bonus.currentPrice);
            }
        }
    }

    public void ResetComboMultiplicator()
    {
        comboMultiplicator = 1;
        
    }

    public bool IsNewHiScoreReached(){
        return newHiScoreReached;
    }

    //ADD SCORE
    public void AddScore(int value) { AddScore(value, GameManager.Instance.GetCurrentGameMode());}
    /// <summary>
    /// Adds value times the current multiplier, then raises the multiplier for the next call and
    /// tracks its peak. With a multiplier of 1, two calls with 10 add 10 and then 20 and leave the
    /// multiplier at 3. In modes other than ZEN the multiplier still rises, but no score is added.
    /// </summary>
    public void AddScore(int value, GameMode gameMode)
    {

        int realAddition = this.comboMultiplicator * value;
        this.comboMultiplicator += 1;
        if (this.comboMultiplicator > this.maxComboMultiplicator)
        {
            this.maxComboMultiplicator = this.comboMultiplicator;
        }
        switch(gameMode){
            case GameMode.ZEN:
                scoreZen += realAddition;
                break;

            default:
            break;
        }
        
    }

    public void AddCoins(int value)
    {

        coins += value;
         
    }

    public void ShowComboMultiplicator()
    {
        this.comboMultiplicatorText.GetComponent<Animator>().SetTrigger("Up");
    }


    //SPEND
    public bool SpendCoins(int value)
    {
        bool result = false;
        //if still poss
        if (CanSpend(value))
        {
            coins -= value;
            result = true;
        }
        else
        {
            Torvolor.Log("Cannot spend so much!");
        }

        return result;
    }

    /// <summary>
    /// A value equal to the balance can be spent.
    /// </summary>
    public bool CanSpend(int value)
    {
        return value <= this._coins;
    }

    /// <summary>
    /// Returns the current price of the first matching entry, or 0 when the type is not in the
    /// shop.
    /// </summary>
    public int GetBonusPrice(BonusType bonusType)
    {
        int result = 0;

        for (int i = 0; i < bonusShop.Length; i++)
        {
            if (bonusShop[i].bonusType == bonusType)
            {
                result = bonusShop[i].currentPrice;
                break;
            }
        }


        return result;
    }

    public bool CanBuyBonus(BonusType bonusType)
    {
        bool result = false;

        int price = GetBonusPrice(bonusType);

        if (CanSpend(price))
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// A successful purchase doubles that bonus's price, so a bonus that cost 50 costs 100 next
    /// time. The counters are redrawn whether or not the coins were spent.
    /// </summary>
    public void BuyBonus(BonusType bonusType)
    {
        int price = GetBonusPrice(bonusType);

        //if succesfully bought
        if (SpendCoins(price))
        {
            for (int i = 0; i < bonusShop.Length; i++)
            {
                if (bonusShop[i].bonusType == bonusType)
                {
                    bonusShop[i].currentPrice *= 2;
                    break;
                }
            }




        }

        UpdateAllStats();
    }

    //REWARDS
    public void CalculateEarnedCoins()
    {
        coinsEarned = 0;
        coinsEarned = (int)coinsCurve.Evaluate(score);
        this.coins += coinsEarned;
    }

    /// <summary>
    /// Adds the earned amount a second time and records the doubled total: 30 earned gives 30 more
    /// coins and sets coinsEarned to 60.
    /// </summary>
    public void DoubleCoins()
    {
        coins += coinsEarned;
        coinsEarned = 2 * coinsEarned;


    }

    public int GetCoinsEarned()
    {
        return this.coinsEarned;
    }

}
