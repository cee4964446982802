/*
 * Loads the save file into one Data object and serves each value through a property whose setter,
 * when the value really changes, rewrites the whole file as JSON with LitJson. The Instance getter
 * builds a new manager, and so reads the file again, whenever the save path differs from the one
 * the current manager was built with. Assigning a value equal to the current one writes nothing.
 * ExecutedGPOnGameStart has only a getter, so it keeps the value it was loaded with.
 */
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The saved game data, kept in gamedata.json under Application.persistentDataPath. It is read on
/// first use and written again whenever a value changes.
/// </summary>
public class GameDataManager
{
    /// <summary>
    /// The fields LitJson saves.
    /// </summary>
    public class Data
    {
        public int Diamonds;
        public int Score;
        public int HighScore;
        public int Attempts;
        public int SessionAttempts;
        public string SelectedCharacter = "";
        // The default character counts as unlocked.
        public int UnlockedCharactersCounter = 1;
        public bool IsGameStart;
        public bool ExecutedGPOnGameStart;
        // True once a tutorial is done for good.
        public bool IsColorCubeTutorialActivated;
        public bool IsPowerUpCubeTutorialActivated;
        public int Achievement10Points;
        public int Achievement25Points;
        public int Achievement50Points;
        public int Achievement100Points;
        public int Achievement200Points;
        public int Achievement500Points;
        public int Achievement50Games;
        public int Achievement100Games;
        public int Achievement500Games;
        public int AchievementRunnerUnlocked;
    }

    /// <summary>
    /// Null until the first read of Instance, which creates it.
    /// </summary>
    private static GameDataManager m_Instance = null;

    private readonly string m_Path;
    /// <summary>
    /// Only the reference is readonly; Set changes its fields in place through a ref parameter.
    /// </summary>
    private readonly Data m_Data;

    /// <summary>
    /// Read again when the save folder changes, as it does between host runs in one process.
    /// </summary>
    public static GameDataManager Instance
    {
        get
        {
            // Comparing paths catches a change of Application.persistentDataPath; the old manager
            // can be dropped because Set has already written each of its changes.
            if (m_Instance == null || m_Instance.m_Path != FilePath)
            {
                m_Instance = new GameDataManager();
            }
            return m_Instance;
        }
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "gamedata.json"); }
    }

    private GameDataManager()
    {
        m_Path = FilePath;
        // With no file, Data's initial values are used and nothing is written until the first
        // change; with a file, fields absent from the JSON keep those initial values.
        m_Data = File.Exists(m_Path) ? JsonMapper.ToObject<Data>(File.ReadAllText(m_Path)) : new Data();
    }

    /// <summary>
    /// The ref parameter lets one method update any Data field. Equals compares boxed values, so
    /// ints and bools compare by value and strings by content: setting Score to 5 while it is 5
    /// writes nothing, while setting it to 6 writes the file.
    /// </summary>
    private void Set<T>(ref T i_Field, T i_Value)
    {
        if (!Equals(i_Field, i_Value))
        {
            i_Field = i_Value;
            // The whole Data object is written, not just the changed field, so setting three
            // values in a row writes the file three times.
            File.WriteAllText(m_Path, JsonMapper.ToJson(m_Data));
        }
    }

    /// <summary>
    /// Each property goes through m_Data, so a value is saved as soon as it is assigned.
    /// </summary>
    public int Diamonds { get { return m_Data.Diamonds; } set { Set(ref m_Data.Diamonds, value); } }
    public int Score { get { return m_Data.Score; } set { Set(ref m_Data.Score, value); } }
    public int HighScore { get { return m_Data.HighScore; } set { Set(ref m_Data.HighScore, value); } }
    public int Attempts { get { return m_Data.Attempts; } set { Set(ref m_Data.Attempts, value); } }
    public int SessionAttempts { get { return m_Data.SessionAttempts; } set { Set(ref m_Data.SessionAttempts, value); } }
    public string SelectedCharacter { get { return m_Data.SelectedCharacter; } set { Set(ref m_Data.SelectedCharacter, value); } }
    public int UnlockedCharactersCounter { get { return m_Data.UnlockedCharactersCounter; } set { Set(ref m_Data.UnlockedCharactersCounter, value); } }
    public bool IsGameStart { get { return m_Data.IsGameStart; } set { Set(ref m_Data.IsGameStart, value); } }
    /// <summary>
    /// This has no setter, so it keeps the value read from the file or the default.
    /// </summary>
    public bool ExecutedGPOnGameStart { get { return m_Data.ExecutedGPOnGameStart; } }
    public bool IsColorCubeTutorialActivated { get { return m_Data.IsColorCubeTutorialActivated; } set { Set(ref m_Data.IsColorCubeTutorialActivated, value); } }
    public bool IsPowerUpCubeTutorialActivated { get { return m_Data.IsPowerUpCubeTutorialActivated; } set { Set(ref m_Data.IsPowerUpCubeTutorialActivated, value); } }
    public int Achievement10Points { get { return m_Data.Achievement10Points; } set { Set(ref m_Data.Achievement10Points, value); } }
    public int Achievement25Points { get { return m_Data.Achievement25Points; } set { Set(ref m_Data.Achievement25Points, value); } }
    public int Achievement50Points { get { return m_Data.Achievement50Points; } set { Set(ref m_Data.Achievement50Points, value); } }
    public int Achievement100Points { get { return m_Data.Achievement100Points; } set { Set(ref m_Data.Achievement100Points, value); } }
    public int Achievement200Points { get { return m_Data.Achievement200Points; } set { Set(ref m_Data.Achievement200Points, value); } }
    public int Achievement500Points { get { return m_Data.Achievement500Points; } set { Set(ref m_Data.Achievement500Points, value); } }
    public int Achievement50Games { get { return m_Data.Achievement50Games; } set { Set(ref m_Data.Achievement50Games, value); } }
    public int Achievement100Games { get { return m_Data.Achievement100Games; } set { Set(ref m_Data.Achievement100Games, value); } }
    public int Achievement500Games { get { return m_Data.Achievement500Games; } set { Set(ref m_Data.Achievement500Games, value); } }
    public int AchievementRunnerUnlocked { get { return m_Data.AchievementRunnerUnlocked; } set { Set(ref m_Data.AchievementRunnerUnlocked, value); } }
}
