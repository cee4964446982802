// Stand-in for the publishing SDK (TabTale): the sign-in service (achievements, leaderboards) and the achievements config.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public interface ISocialService
    {
        bool IsAuthenticated { get; }
        void ReportProgress(string id, double progress);
        void SetPlayerScore(string leaderboardId, long score);
    }

    /// <summary>
    /// Signed in unless a test says otherwise; logs and keeps what was sent.
    /// </summary>
    public class SocialService : ISocialService
    {
        public bool IsAuthenticated { get; set; } = true;

        public Dictionary<string, double> Progress = new Dictionary<string, double>();
        public Dictionary<string, long> Scores = new Dictionary<string, long>();

        public void ReportProgress(string id, double progress)
        {
            Debug.Log("Social: progress " + id + " " + progress);
            Progress[id] = progress;
        }

        public void SetPlayerScore(string leaderboardId, long score)
        {
            Debug.Log("Social: score " + leaderboardId + " " + score);
            Scores[leaderboardId] = score;
        }
    }

    public class AchievementsConfigData
    {
        public string name;
        public string id;
        public double progress;
    }

    /// <summary>
    /// An achievement's id is its name; the configs are the achievements reported so far, with the
    /// progress read back from the social service.
    /// </summary>
    public class AchievementsConfigModel
    {
        [Inject]
        public ISocialService socialService { get; set; }

        public IEnumerable<AchievementsConfigData> GetAllConfigs()
        {
            var configs = new List<AchievementsConfigData>();
            foreach (var reported in ((SocialService)socialService).Progress)
            {
                configs.Add(new AchievementsConfigData { name = reported.Key, id = reported.Key, progress = reported.Value });
            }
            return configs;
        }

        public string GetAchievementId(string name)
        {
            return name;
        }
    }
}
