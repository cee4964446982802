// Stand-in for the publishing SDK (TabTale): state models kept as LitJson files.
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace TabTale
{
    public interface IStateData
    {
        string GetStateName();
        string ToLogString();
        IStateData Clone();
    }

    /// <summary>
    /// _data is read at creation from &lt;persistentDataPath&gt;/&lt;state name&gt;.json (new data when
    /// the file is absent) and rebuilt through Clone.
    /// </summary>
    public class StateModel<T> where T : IStateData, new()
    {
        protected T _data;

        private readonly string m_Path;

        public StateModel()
        {
            var data = new T();
            m_Path = Path.Combine(Application.persistentDataPath, data.GetStateName() + ".json");
            if (File.Exists(m_Path))
            {
                data = JsonMapper.ToObject<T>(File.ReadAllText(m_Path));
            }
            _data = (T)data.Clone();
        }

        /// <summary>
        /// Returns whether the file could be written.
        /// </summary>
        protected bool Save()
        {
            try
            {
                File.WriteAllText(m_Path, JsonMapper.ToJson(_data));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("State not saved: " + e.Message);
                return false;
            }
        }
    }

    public class AchievementTrackerData
    {
        public string id;
        public int progress;
        public bool isDone;
    }
}
