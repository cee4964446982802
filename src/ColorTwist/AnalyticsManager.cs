using System.Collections.Generic;
using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// Reports analytics events as log lines, the analytics service not being part of the game.
    /// Timed events stay open from StartReportAnalytics to EndReportAnalytics; it lives on the kept
    /// object, so they run across scene reloads.
    /// </summary>
    public class AnalyticsManager : MonoBehaviour
    {
        [HideInInspector]
        public List<Constants.eAnalyticsEvents> EventsState = new List<Constants.eAnalyticsEvents>();
        // Events ended by an application pause, started again on resume.
        [HideInInspector]
        public List<Constants.eAnalyticsEvents> EventsStateHistory = new List<Constants.eAnalyticsEvents>();

        private readonly Dictionary<Constants.eAnalyticsEvents, float> m_StartTimes = new Dictionary<Constants.eAnalyticsEvents, float>();

        private static AnalyticsManager m_Instance = null;

        public static AnalyticsManager Instance
        {
            get
            {
                m_Instance = m_Instance ?? FindObjectOfType<AnalyticsManager>();
                return m_Instance;
            }
        }

        void Awake()
        {
            m_Instance = FindObjectOfType<AnalyticsManager>();
        }

        /// <summary>
        /// Values that nothing in the game holds are left out of the report.
        /// </summary>
        public void ReportAnalytics(Constants.eAnalyticsEvents i_Event, params Constants.eAnalyticsValues[] i_Values)
        {
            string report = "Analytics: " + i_Event;
            foreach (Constants.eAnalyticsValues value in i_Values)
            {
                object data = GetValue(value);
                if (data != null)
                {
                    report += " " + value + "=" + data;
                }
            }
            Debug.Log(report);
        }

        private object GetValue(Constants.eAnalyticsValues i_Value)
        {
            switch (i_Value)
            {
                case Constants.eAnalyticsValues.coin_balance:
                    return ScoreManager.Instance.TotalDiamonds;
                case Constants.eAnalyticsValues.game_time:
                    return GameManager.Instance.GetTotalMinutesInGame();
                case Constants.eAnalyticsValues.coins_collected:
                    return ScoreManager.Instance.DiamondsCollectedPerSession;
                case Constants.eAnalyticsValues.score:
                    return ScoreManager.Instance.Score;
                case Constants.eAnalyticsValues.revive:
                    return GameManager.Instance.IsPlayerRevived;
                case Constants.eAnalyticsValues.origin:
                    return GameManagerGUI.Instance.CurrentPlayerOrigin;
                case Constants.eAnalyticsValues.coins_rewarded:
                    return ScoreManager.Instance.LastDiamondVideoReward;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens a timed event; an event already open keeps its start time.
        /// </summary>
        public void StartReportAnalytics(Constants.eAnalyticsEvents i_Event)
        {
            EventsStateHistory.Remove(i_Event);
            if (!EventsState.Contains(i_Event))
            {
                EventsState.Add(i_Event);
                m_StartTimes[i_Event] = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Reports an open event with its length in seconds and closes it. An event ended by a pause
        /// is kept in EventsStateHistory.
        /// </summary>
        public void EndReportAnalytics(Constants.eAnalyticsEvents i_Event, bool i_Paused = false)
        {
            if (EventsState.Remove(i_Event))
            {
                float seconds = Time.realtimeSinceStartup - m_StartTimes[i_Event];
                Debug.Log("Analytics: " + i_Event + " seconds=" + seconds.ToString("0.0"));
                if (i_Paused)
                {
                    EventsStateHistory.Add(i_Event);
                }
            }
        }
    }
}
