/*
 * Keeps the current score, level, diamond balance, high score and attempt counts, loading saved
 * values from GameDataManager in Awake and writing them back in SaveGameData. Changes go out as
 * signals: score updates feed the level pacing, and diamond changes carry the new total and the
 * amount. On game over it raises the high score, counts the attempt, submits the score to the
 * social service and saves. A watched rewarded ad for diamonds adds the diamonds and saves at
 * once.
 */
using UnityEngine;
using DG.Tweening;
using TabTale;
using ColorTwist;
using Constants = ColorTwist.Constants;

public class ScoreManager : GameView
{
    private static ScoreManager m_Instance = null;

    [HideInInspector]
    public int TotalDiamonds;
    [HideInInspector]
    public int Score;
    [HideInInspector]
    public int HighScore;
    [HideInInspector]
    public int Level;
    [HideInInspector]
    public int Attempts;
    [HideInInspector]
    public int SessionAttempts;
    [HideInInspector]
    public int MultiplicationScoreFactor;
    [HideInInspector]
    public int DiamondsCollectedPerSession;
    [HideInInspector]
    public int LastDiamondVideoReward;
	
	[Inject]
	public RewardedAdResultSignal rewardedAdResultSignal {get;set;}
	[Inject]
	public ISocialService socialService {get;set;}

    public static ScoreManager Instance
    {
        get
        {
            m_Instance = m_Instance != null ? m_Instance : FindObjectOfType<ScoreManager>();
            return m_Instance;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Caches this scene's instance so Instance does not return one from a previous scene.
        m_Instance = FindObjectOfType<ScoreManager>();

        // Score and level restart on each scene load, while totals and counts come from saved
        // data.
        Score = 0;
        Level = 1;
        MultiplicationScoreFactor = 1;

        TotalDiamonds = GameDataManager.Instance.Diamonds;
        HighScore = GameDataManager.Instance.HighScore;

        Attempts = GameDataManager.Instance.Attempts;
        SessionAttempts = GameDataManager.Instance.SessionAttempts;

        //Registering to deal with diamonds data when the file is read in the GameDataManager
        SignalProvider.OnApplicationLoaded.AddListener(OnApllicationLoaded);
        SignalProvider.OnGameOver.AddListener(OnGameOver);
    }

    protected override void AddListeners()
    {
        rewardedAdResultSignal.AddListener(HandleAdResult);
    }

    protected override void RemoveListeners()
    {
        rewardedAdResultSignal.RemoveListener(HandleAdResult);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SignalProvider.OnApplicationLoaded.RemoveListener(OnApllicationLoaded);
        SignalProvider.OnGameOver.RemoveListener(OnGameOver);
    }

    public void SetLevel(int i_Value)
    {
        Level = i_Value;
        SignalProvider.OnLevelUpdate.Dispatch(Level);
    }

    private void HandleAdResult ( bool i_AdWatched, GameElementData i_GameElementData )
    {
        // Only a watched ad whose element key is "Diamonds" pays out; its value is added, saved
        // immediately and remembered as the last reward.
        if ( i_AdWatched && i_GameElementData.key == "Diamonds" )
        {
            AddDiamonds( i_GameElementData.value, true );
            LastDiamondVideoReward = i_GameElementData.value;
            AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.RV_coins_complete, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.game_time, Constants.eAnalyticsValues.coins_rewarded);
        }
    }

    public void IncraseLevel(int i_Value)
    {
        Debug.LogError("Level: " + Level);
        Level += i_Value;
        SignalProvider.OnLevelUpdate.Dispatch(Level);
    }

    public void AddDiamonds(int i_DiamondsAmount, bool i_SaveImmediately = false)
    {
        DiamondsCollectedPerSession += i_DiamondsAmount;
        TotalDiamonds += i_DiamondsAmount;
        // The third argument false marks an addition; RemoveDiamonds sends true.
        SignalProvider.OnDiamondsUpdate.Dispatch(TotalDiamonds, i_DiamondsAmount, false);

        if (i_SaveImmediately)
        {
            SaveGameData();
        }
    }

    public void RemoveDiamonds(int i_DiamondsAmount, bool i_SaveImmediately = false)
    {
        // Removing zero sends no signal and saves nothing.
        if (i_DiamondsAmount == 0)
        {
            return;
        }

        TotalDiamonds -= i_DiamondsAmount;
        SignalProvider.OnDiamondsUpdate.Dispatch(TotalDiamonds, i_DiamondsAmount, true);

        if (i_SaveImmediately)
        {
            SaveGameData();
        }
    }

    public void FlickerDiamonds()
    {
        SignalProvider.OnDiamondsFlicker.Dispatch();
    }

    public void AddScore(int i_Score)
    {
        Score += i_Score;
        // The running total is sent, not the increment; LevelManager reads it to decide difficulty
        // steps.
        SignalProvider.OnScoreUpdate.Dispatch(Score);
    }

    private void OnApllicationLoaded()
    {
        // Resets the session count both here and in GameDataManager once the application has
        // loaded.
        SessionAttempts = GameDataManager.Instance.SessionAttempts = 0;
    }

    public void OnGameOver()
    {
        Debug.LogError("OnGameOver");
        // The high score is updated before saving, so a new record is stored with this attempt.
        UpdateHighScore();

        ++Attempts;
        ++SessionAttempts;

        Debug.LogError("OnGameOver.BeforeSetPlayerScore");
        socialService.SetPlayerScore("YOUR_LEADERBOARD_ID", Score);
        Debug.LogError("OnGameOver.AfterSetPlayerScore");

        Debug.LogError(string.Format("OnGameOver:{0},{1}", "YOUR_LEADERBOARD_ID", Score));

        SaveGameData();
    }

    public void UpdateHighScore(bool i_SaveImmediately = false)
    {
        // The high score only rises; an equal or lower score leaves it unchanged.
        if (Score > HighScore)
        {
            HighScore = Score;
        }

        if (i_SaveImmediately)
        {
            SaveGameData();
        }
    }

    public void SaveGameData()
    {
        // Copies the five values into GameDataManager, which the next Awake reads back.
        GameDataManager.Instance.Diamonds = TotalDiamonds;
        GameDataManager.Instance.Score = Score;
        GameDataManager.Instance.HighScore = HighScore;
        GameDataManager.Instance.Attempts = Attempts;
        GameDataManager.Instance.SessionAttempts = SessionAttempts;
    }
}
