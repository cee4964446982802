/*
 * Looks up achievement trackers in the StateModel's _data. GetAchievementTrackerData creates and
 * saves a zeroed tracker for an unknown id, adding it to the dictionary and both lists together,
 * so Initialize later rebuilds the same entries. The two read methods never create entries and
 * return 0 or false for unknown ids.
 */
using LitJson;
using TabTale;

public class AchievementStateModel : StateModel<AchievementStateData> {

	/// <summary>
	/// The returned tracker is the stored object, so edits to it change the state directly.
	/// </summary>
	public AchievementTrackerData GetAchievementTrackerData(string achievementConfigId) {
		AchievementTrackerData achievement = null;
		if (_data.achievements.TryGetValue(achievementConfigId, out achievement)) {
			return achievement;
		} else {
			achievement = new AchievementTrackerData { id = achievementConfigId, progress = 0, isDone = false };
			_data.achievements.Add(achievementConfigId, achievement);
			_data.achievementKeys.Add(achievementConfigId);
			_data.achievementValues.Add(achievement);
			Save();
		}
		return achievement;
	}

	public bool SaveAchievementProgress() {
		return Save();
	}

	/// <summary>
	/// Gets the current achievement progress.
	/// </summary>
	/// <returns>0 if no such key, otherwise the current progress</returns>
	public int GetAchievementProgress(string achievementConfigId) {
		AchievementTrackerData achievement = null;
		if (_data.achievements.TryGetValue(achievementConfigId, out achievement)) {
			return achievement.progress;
		}
		return 0;
	}

	public bool GetAchievementStatus(string achievementConfigId) {
		AchievementTrackerData achievement = null;
		if (_data.achievements.TryGetValue(achievementConfigId, out achievement)) {
			return achievement.isDone;
		}
		return false;
	}
}
