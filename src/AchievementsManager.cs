/*
 * Checks the live score against the score achievements and, when the score equals a threshold,
 * shows a pop-up for 1.5 seconds and adds that entry's gems. It listens to the score signal from
 * Start until OnDestroy and always reads the score from ScoreManager.Instance.
 * ReadCloudAchievements marks score and death entries completed from the config model's entries.
 * SetCloudAchievement maps a name to an id and reports progress to the social service.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using System.Collections;

public class AchievementsManager : MonoBehaviour
{
    //Score Achievement

    [Inject] public ISocialService socialService { get; set; }
    [Inject] public AchievementsConfigModel achievementsConfigModel { get; set; }

    /// <summary>
    /// EqualTo is an exact value: the live score must equal it, and cloud progress must equal it to
    /// mark the entry completed.
    /// </summary>
    [System.Serializable]
    public struct AchievementsStruct
    {
        public string AchievementName;
        public string AchievementTitle;
        public int EqualTo;
        public int GemReward;
        public bool AchievementCompleted;
    }

    [SerializeField]
    public AchievementsStruct[] ScoreAchievements;

    //Death Achievement
    [SerializeField]
    public AchievementsStruct[] DeathAchievements;

    //Power Up Collected Achievements
    [SerializeField]
    public AchievementsStruct[] PowerUpCollectedAchievements;

    //Character Unlocked Achievement
    [SerializeField]
    public AchievementsStruct[] CharacterUnLockedAchievements;

    //Color Cube passed achievements
    [SerializeField]
    public AchievementsStruct[] ColorCubePassedAchievements;

    //singleton
    static AchievementsManager m_Instance = null;
    /// <summary>
    /// Found lazily in the scene on first use, and again once the cached one is destroyed.
    /// </summary>
    public static AchievementsManager Instance
    {
        get
        {
            m_Instance = m_Instance != null ? m_Instance : FindObjectOfType<AchievementsManager>();
            return m_Instance;
        }
    }

    public void Start()
    {
        // Paired with the RemoveListener in OnDestroy, so the signal does not keep calling a
        // destroyed manager.
        ColorTwist.SignalProvider.OnScoreUpdate.AddListener(OnScoreUpdate);
    }

    void OnDestroy()
    {
        ColorTwist.SignalProvider.OnScoreUpdate.RemoveListener(OnScoreUpdate);
    }

    /// <summary>
    /// The score passed in is ignored; the check reads ScoreManager.Instance.Score.
    /// </summary>
    void OnScoreUpdate(int i_Score)
    {
        CheckIfScoreAchievementsReached();
    }

    /// <summary>
    /// Writes go through the array index because the entries are structs; setting the field on a
    /// foreach copy would be lost. Only the score and death arrays are matched, and entries are
    /// only ever set to true here.
    /// </summary>
    public void ReadCloudAchievements()
    {
        IEnumerable<AchievementsConfigData> achievements = achievementsConfigModel.GetAllConfigs();
        foreach (var achievement in achievements)
        {
            string currentAchievementName = achievement.name;
            for (int i = 0; i < ScoreAchievements.Length; i++)
            {
                if (ScoreAchievements[i].AchievementName == currentAchievementName && ScoreAchievements[i].EqualTo == achievement.progress)
                {
                    ScoreAchievements[i].AchievementCompleted = true;
                }
            }
            for (int i = 0; i < DeathAchievements.Length; i++)
            {
                if (DeathAchievements[i].AchievementName == currentAchievementName && DeathAchievements[i].EqualTo == achievement.progress)
                {
                    DeathAchievements[i].AchievementCompleted = true;
                }
            }
        }
    }

    public void SetCloudAchievement(string achievementName, double progress)
    {
        // The display name is turned into the service's achievement id through the config model
        // before reporting.
        string achievementKey = achievementsConfigModel.GetAchievementId(achievementName);
        socialService.ReportProgress(achievementKey, progress);
    }


    /// <summary>
    /// Uses equality, not a minimum, so a threshold the score steps past without landing on never
    /// fires. AchievementCompleted is not checked, so an entry fires each time the score equals it,
    /// and two entries with the same EqualTo both show and both pay.
    /// </summary>
    public void CheckIfScoreAchievementsReached()
    {
        foreach (AchievementsStruct achiev in ScoreAchievements)
        {
            if (achiev.EqualTo == ScoreManager.Instance.Score)
            {
                StartCoroutine(ShowAchievement(achiev.AchievementTitle));
                ScoreManager.Instance.AddDiamonds(achiev.GemReward);

            }
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a zero timeScale holds the pop-up open.
    /// </summary>
    IEnumerator ShowAchievement(string Text)
    {
        ColorTwist.GameManagerGUI.Instance.OpenAchievementPopUp(Text);
        yield return new WaitForSeconds(1.5f);
        ColorTwist.GameManagerGUI.Instance.CloseAchievementPopUp();
    }
}
