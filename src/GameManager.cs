/*
 * Sets up ads, leaderboard, rating and VK services at startup, then routes gameplay calls to the
 * handler for the current game mode. Most public methods switch on gameMode and forward to
 * GamePlayZen.Instance only for ZEN. Any other mode falls into an empty default, so getters return
 * their starting values: null field, zero moves, true for the second tile, EMPTY bonus. initData
 * is created in Start rather than Awake, so InitDataObj is null until Start has run. Reaching
 * GameOver through ChangeState counts the finished game, unlocks achievements and may show an
 * interstitial.
 */
using UnityEngine;
using Tetraswipe;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake wins.
    /// </summary>
    public static GameManager Instance;
    public Camera mainCamera;
    public GameMode gameMode;
    [Space(20)]
    public GameplayState gameState;
    /// <summary>
    /// Value of GamesCompleteQTY at launch or at the last interstitial shown; the gap between the
    /// two paces ads.
    /// </summary>
    private int interAdCount;
    InitData initData;

    void Awake()
    {
        Instance = this;
        // Falls back to Camera.main when nothing was assigned in the inspector.
        if(mainCamera==null) mainCamera = Camera.main;
    }

    void Start()
    {
        Initialize();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;    
    }

    public InitData InitDataObj
    {
        get
        {
            return initData;
        }
    }

    void Initialize()
    {
        // Any stored value below 1, for example -3, becomes 0, so the first-run checks further
        // down (== 0) fire.
        if(PrefsCenter.AppStartCount<1)
            PrefsCenter.AppStartCount = 0;

        initData = new InitData();

        if(initData.Ads.isAdmobEnabled)
            AdsCtrl.GetInstance().InitAdmob(initData);
		
		// Seeding the ad snapshot from the stored count restarts pacing each launch: with 7 games
		// done and interAdFreq 3, the first ad comes after game 10.
		if(PrefsCenter.GamesCompleteQTY>=1)
        	interAdCount = PrefsCenter.GamesCompleteQTY;
		else
		{
			interAdCount = 0;
			PrefsCenter.GamesCompleteQTY = interAdCount; 
		} 		
			
		if(initData.LeaderBoard.isLeaderBoardEnabled)
			LeaderBoardManager.Instance.InitLeaderBoard(initData);		            

        if (initData.Rate.isEnabled)
            RateManager.Instance.InitRate(initData);

        if (initData.VK.isEnabled)
        {
            VKManager.Instance.InitVK(initData);
            // On first launch the stored VK login flag is reset.
            if (PrefsCenter.AppStartCount == 0)
                PrefsCenter.VKLoggedIn = false;
        }
        else
            VKManager.Instance.UpdateVKVisuals();

        // First launch also clears the high score.
        if (PrefsCenter.AppStartCount == 0)                        
            ScoreManager.Instance.ClearHiScore();

		// Incremented last so every check above still sees 0 on the first run.
		PrefsCenter.AppStartCount++;               
    }

    public void DeleteProgress()
    {
        if (VKManager.Instance.IsLoggedIn())
            VKManager.Instance.LogoutVK();
       
        // The VK logout runs before this wipe of all stored preferences.
        PlayerPrefs.DeleteAll();
        ScoreManager.Instance.ClearHiScore();

        if (initData.VK.isEnabled)
        {
            PrefsCenter.VKLoggedIn = false;
            VKManager.Instance.UpdateVKVisuals();
        }

        // Setting 1 rather than 0 means the next launch is not treated as a first run, so the high
        // score is not cleared again and the VK flag is not reset.
        PrefsCenter.AppStartCount = 1;
    }    

    public void ChangeMode(GameMode newMode)
    {
        gameMode = newMode;

        // No mode has its own work here; only the shared refreshes below run.
        switch (gameMode)
        {
            case GameMode.ZEN:
                break;
            default:
                break;
        }

        ScoreManager.Instance.UpdateObjectsByGameMode();
        TileContentHolder.Instance.PrepareAvailableContents();
    }

    public void ChangeState(GameplayState newState)
    {
        // Stored before notifying GamePlayZen, so anything reading the state during UpdateState
        // sees the new value.
        gameState = newState;

        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.UpdateState();
                break;
            default:
                break;
        }

        if(newState == GameplayState.GameOver)
        {
            AnalyticsManager.Instance.Gameplay_GameOver();
            PrefsCenter.SaveGameUnfinishedGame = false;
            // Incremented before InterstitialAdShow, which compares this count against
            // interAdCount.
            PrefsCenter.GamesCompleteQTY++;
            LeaderboardActions();
            InterstitialAdShow();
        }
    }

    void InterstitialAdShow()
    {
        // Shows an ad once at least interAdFreq games have finished since the snapshot. Example:
        // count 5, snapshot 2, interAdFreq 3 gives |5-2| = 3, so the ad is shown and the snapshot
        // becomes 5. Abs also lets a count that has dropped below the snapshot, for example 0
        // after DeleteProgress against a snapshot of 5, trigger an ad.
        if(Mathf.Abs(PrefsCenter.GamesCompleteQTY-interAdCount)>=InitDataObj.Ads.interAdFreq)
        {
            if(InitDataObj.Ads.isAdmobEnabled)
            {
				"InterstitialAdShow".StrColored(DebugColors.lime).Log();
                AdsCtrl.GetInstance().AdmobShowinterstitial();        
            	// The snapshot is updated only when AdMob is enabled and an ad was requested.
            	interAdCount = PrefsCenter.GamesCompleteQTY;
            }
        }                    
    }

    public GameMode GetCurrentGameMode()
    {
        return gameMode;
    }

    public GameObject GetGameField()
    {
        GameObject gameField = null;

        switch (gameMode)
        {
            case GameMode.ZEN:
                gameField = GamePlayZen.Instance.gameField;
                break;
            default:
                break;
        }

        return gameField;
    }

    public int GetMovesCount()
    {
        int moveCounter = 0;

        switch (gameMode)
        {
            case GameMode.ZEN:
                moveCounter = GamePlayZen.Instance.moveCounter;
                break;
            default:
                break;
        }

        return moveCounter;
    }

    public void SetMovesCount(int newValue)
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.moveCounter = newValue;
                break;
            default:
                break;
        }
    }

    public bool GetSpawnSecondTile()
    {
        // Defaults to true when the mode has no handler.
        bool spawnSecondTile = true;

        switch (gameMode)
        {
            case GameMode.ZEN:
                spawnSecondTile = GamePlayZen.Instance.spawnSecondTile;
                break;
            default:
                break;
        }

        return spawnSecondTile;
    }

    public GameplayState GetCurrentGameState()
    {
        return gameState;
    }

    public BonusType GetCurrentBonus()
    {
        BonusType bonusType = BonusType.EMPTY;
        switch (gameMode)
        {
            case GameMode.ZEN:
                bonusType = GamePlayZen.Instance.currentBonus;
                break;
            default:
                break;
        }

        return bonusType;
    }

    public void StartANewGame()
    {
        // Normalizes a stored value below 1 to 0 so the overload's first-game check can match.
        if(PrefsCenter.GameStartCount<1)
            PrefsCenter.GameStartCount = 0;
        StartANewGame(gameMode);
    }

    public void StartANewGame(GameMode newGameMode)
    {
        switch (newGameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.StartANewGame();
                break;
            default:
                break;
        }

		// The tutorial trigger fires only for the very first game started; the counter is then
		// incremented, so later games skip it.
		if(PrefsCenter.GameStartCount==0)
		{
			GameStateParametersManager.Instance.SetTrigger("ShowTutorial");
		}
        PrefsCenter.GameStartCount++;
    }

    public void PauseGame()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.PauseGame();
                break;
            default:
                break;
        }

        // Pausing also saves the current game. Both input managers then cancel any swipe in
        // progress so it is not finished after the pause.
        SaveGame();
        InputManager_Mouse.Instance.CancelSwipe();
        InputManager_Touch.Instance.CancelSwipe();
    }

    public void UnPauseGame()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.UnPauseGame();
                break;
            default:
                break;
        }

        // Cancels swipes here as well, so input begun while paused is discarded on resume.
        InputManager_Mouse.Instance.CancelSwipe();
        InputManager_Touch.Instance.CancelSwipe();
    }

    public void SaveGame()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.SaveGame();
                break;
            default:
                break;
        }
    }

    public void LoadGame()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.LoadGame();
                break;
            default:
                break;
        }
    }

    public void RemoveSavedGame()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.RemoveSavedGame();
                break;
            default:
                break;
        }
    }

    public void LeaderboardActions()
    {
        // The BEGINNER achievement is unlocked when the final score is below 100.
        if (ScoreManager.Instance.score < 100)
            LeaderBoardManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_BEGINNER");

        // Combo thresholds are cumulative: a best multiplier of 5 unlocks X3, X4 and X5 in one
        // call.
        if (ScoreManager.Instance.maxComboMultiplicator >= 3)
            LeaderBoardManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_COMBO_X3");

        if (ScoreManager.Instance.maxComboMultiplicator >= 4)
            LeaderBoardManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_COMBO_X4");

        if (ScoreManager.Instance.maxComboMultiplicator >= 5)
            LeaderBoardManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_COMBO_X5");

        if (ScoreManager.Instance.maxComboMultiplicator >= 6)
            LeaderBoardManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_COMBO_X6");

        // Posting to the leaderboard happens for every game over, whatever achievements were
        // unlocked.
        LeaderBoardManager.Instance.PostToLeaderboard();
    }

    public void MakeAMove(MoveDirection mMoveDirection)
    {
        (mMoveDirection + " move.").Log();

        // Switching to WaitingForMoveEnd goes through ChangeState, so the mode handler's
        // UpdateState runs before the move itself is forwarded.
        ChangeState(GameplayState.WaitingForMoveEnd);
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.MakeAMove(mMoveDirection);
                break;
            default:
                break;
        }
    }
    public void MakeATilt(Vector2 dirVector)
    {
        // The single-argument overload always tilts instantly.
        MakeATilt(dirVector, true);
    }

    public void MakeATilt(Vector2 dirVector, bool instantly)
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.MakeATilt(dirVector, instantly);
                break;
            default:
                break;
        }
    }

    public void TiltReset()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.TiltReset();
                break;
            default:
                break;
        }
    }

    public void TiltCancel()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.TiltCancel();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each of the confirmation methods below is forwarded unchanged to the ZEN handler and ignored
    /// in other modes.
    /// </summary>
    public void MoveAnimationCompleteConfirmation()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.MoveAnimationCompleteConfirmation();
                break;
            default:
                break;
        }
    }

    public void MatchAnimationCompleteConfirmation()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.MatchAnimationCompleteConfirmation();
                break;
            default:
                break;
        }
    }

    public void DestroyAnimationCompleteConfirmation()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.DestroyAnimationCompleteConfirmation();
                break;
            default:
                break;
        }
    }

    public void AppearAnimationCompleteConfirmation()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.AppearAnimationCompleteConfirmation();
                break;
            default:
                break;
        }
    }

    public void BonusTargetingCompleteConfirmation()
    {
        switch (gameMode)
        {
            case GameMode.ZEN:
                GamePlayZen.Instance.BonusTargetingCompleteConfirmation();
                break;
            default:
                break;
        }
    }
}
