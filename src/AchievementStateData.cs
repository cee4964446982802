/*
 * Holds achievement progress as parallel key and value lists that LitJson serializes, plus a
 * JsonIgnore dictionary that Initialize rebuilds from them by index. The two lists must stay the
 * same length and order. Clone rebuilds the dictionary, then copies both lists and the dictionary
 * into a new instance that shares the same tracker objects.
 */
using System;
using System.Collections.Generic;
using LitJson;
using TabTale;

public class AchievementStateData : IStateData {
	[JsonIgnore]
	public Dictionary<string, AchievementTrackerData> achievements = new Dictionary<string, AchievementTrackerData>();
	public List<string> achievementKeys = new List<string>();
	public List<AchievementTrackerData> achievementValues = new List<AchievementTrackerData>();

	public void Initialize() {
		achievements.Clear();
		// If a key appears twice, the later index wins in the dictionary.
		for (int i = 0, cnt = achievementKeys.Count; i < cnt; i++) {
			string key = achievementKeys[i];
			AchievementTrackerData value = achievementValues[i];
			achievements[key] = value;
		}
	}

	#region IStateData implementation

	public string GetStateName() {
		return "achievementState";
	}

	public string ToLogString() {
		return String.Format("[achievements={0}]", achievements);
	}

	public IStateData Clone() {
		Initialize();

		return new AchievementStateData {
			achievementKeys = new List<string>(achievementKeys),
			achievementValues = new List<AchievementTrackerData>(achievementValues),
			achievements = new Dictionary<string, AchievementTrackerData>(achievements),
		};
	}
	#endregion
}
