/*
 * Reports social-service achievements from locally stored player data. Start subscribes
 * onCharacterUnlocked to the character-unlock signal and onMatchEnd to the injected match-end
 * signal, and OnDestroy removes both. Each handler returns at once unless the social service is
 * authenticated, then compares high score, attempt count and unlocked-character count against
 * fixed thresholds. A GameDataManager field is set to AchievementCompleteValue before
 * ReportProgress sends the id, and a field already holding that value is skipped, so each
 * achievement is sent once.
 */
using TabTale;
using UnityEngine;

public class AchievementManagerLight : GameView {
    /// <summary>
    /// Each handler overwrites these from GameDataManager before use, so the checks never rely on a
    /// value left from an earlier call.
    /// </summary>
    int m_HighScore;
    int m_GamesAttempts;
    bool m_IsRunnerUnlocked;

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public AchievementsConfigModel achievementsConfigModel { get; set; }

    [Inject]
    public AchievementStateModel achievementsStateModel { get; set; }

    [Inject]
    public MatchEndSignal matchEndSignal { get; set; }

    /// <summary>
    /// Progress sent for a finished achievement and also stored as the done marker. If it changes,
    /// stored markers stop matching and every threshold still met is reported again.
    /// </summary>
    public int AchievementCompleteValue = 100;

    protected override void Start() {
        base.Start();
        ColorTwist.SignalProvider.OnCharacterUnLocked.AddListener(onCharacterUnlocked);
        matchEndSignal.AddListener(onMatchEnd);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        ColorTwist.SignalProvider.OnCharacterUnLocked.RemoveListener(onCharacterUnlocked);
        // Guarded so teardown does not throw if the injected signal was never set.
        if (matchEndSignal != null) {
            matchEndSignal.RemoveListener(onMatchEnd);
        }
    }

    /// <summary>
    /// Like onMatchEnd this returns while unauthenticated, so the match-end recheck reports the
    /// runner achievement once signed in.
    /// </summary>
    void onCharacterUnlocked()
    {
        if (!socialService.IsAuthenticated) return;

        // An unlocked-character counter of 2 or more qualifies; 1 does not.
        m_IsRunnerUnlocked = GameDataManager.Instance.UnlockedCharactersCounter > 1;
        if(m_IsRunnerUnlocked && GameDataManager.Instance.AchievementRunnerUnlocked != AchievementCompleteValue)
        {
            // The marker is stored before the report, so the id is not sent again even if the
            // report throws.
            GameDataManager.Instance.AchievementRunnerUnlocked = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_RUNNER", GameDataManager.Instance.AchievementRunnerUnlocked);
        }
    }
    
    /// <summary>
    /// Thresholds are checked independently rather than as an else chain. A first authenticated
    /// match with a high score of 120 reports the 10, 25, 50 and 100 point achievements in one
    /// call, while 200 and 500 stay pending.
    /// </summary>
    void onMatchEnd() {

        if (!socialService.IsAuthenticated) return;

        m_HighScore = GameDataManager.Instance.HighScore;
        m_GamesAttempts = GameDataManager.Instance.Attempts;
        m_IsRunnerUnlocked = GameDataManager.Instance.UnlockedCharactersCounter > 1;

        if (m_HighScore >= 10 && GameDataManager.Instance.Achievement10Points != AchievementCompleteValue) {
            GameDataManager.Instance.Achievement10Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_10_POINTS", GameDataManager.Instance.Achievement10Points);
        }

        if (m_HighScore >= 25 && GameDataManager.Instance.Achievement25Points != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement25Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_25_POINTS", GameDataManager.Instance.Achievement25Points);
        }

        if (m_HighScore >= 50 && GameDataManager.Instance.Achievement50Points != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement50Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_50_POINTS", GameDataManager.Instance.Achievement50Points);
        }

        if (m_HighScore >= 100 && GameDataManager.Instance.Achievement100Points != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement100Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_100_POINTS", GameDataManager.Instance.Achievement100Points);
        }

        if (m_HighScore >= 200 && GameDataManager.Instance.Achievement200Points != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement200Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_200_POINTS", GameDataManager.Instance.Achievement200Points);
        }

        if (m_HighScore >= 500 && GameDataManager.Instance.Achievement500Points != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement500Points = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_500_POINTS", GameDataManager.Instance.Achievement500Points);
        }

        if (m_IsRunnerUnlocked && GameDataManager.Instance.AchievementRunnerUnlocked != AchievementCompleteValue)
        {
            GameDataManager.Instance.AchievementRunnerUnlocked = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_RUNNER", GameDataManager.Instance.AchievementRunnerUnlocked);
        }

        // Attempt thresholds work the same way: 60 attempts reports only the 50 games achievement.
        if (m_GamesAttempts >= 50 && GameDataManager.Instance.Achievement50Games != AchievementCompleteValue) {
            GameDataManager.Instance.Achievement50Games = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_50_GAMES", GameDataManager.Instance.Achievement50Games);
        }

        if (m_GamesAttempts >= 100 && GameDataManager.Instance.Achievement100Games != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement100Games = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_100_GAMES", GameDataManager.Instance.Achievement100Games);
        }

        if (m_GamesAttempts >= 500 && GameDataManager.Instance.Achievement500Games != AchievementCompleteValue)
        {
            GameDataManager.Instance.Achievement500Games = AchievementCompleteValue;
            ReportProgress("ACHIEVEMENT_ID_500_GAMES", GameDataManager.Instance.Achievement500Games);
        }
    }

	public void ReportProgress(string i_AchievementName, int i_Progress)
	{
        // Logged as an error, so every report shows as an error entry in the Unity console; the id
        // and value then go to the social service unchanged.
        Debug.LogError("ReportProgress: " + i_AchievementName + " " + i_Progress);
        socialService.ReportProgress(i_AchievementName, i_Progress);
    }
}
