using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ColorTwist;
using Host;
using TabTale;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from a fresh engine, injector, save folder and Game scene, driven as the host drives it.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Save = Path.Combine(Path.GetTempPath(), "colortwist-" + Guid.NewGuid());

        protected GameTest()
        {
            EngineHost.Reset();
            EngineHost.Log = null;
            Injector.Reset();
            foreach (FieldInfo f in typeof(GameManager).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType.IsClass && !f.FieldType.IsGenericType || Nullable.GetUnderlyingType(f.FieldType) != null)) f.SetValue(null, null);
            }
            GameManager.s_IsStartGameImmediately = false;
            GameManager.noTurnCounter = 0;
            Directory.CreateDirectory(Save);
            Application.persistentDataPath = Save;
            UnityEngine.Random.InitState(1);
            EngineHost.RegisterScene(GameScene.Name, GameScene.Build);
            Reload();
        }

        /// <summary>
        /// Loads the Game scene again, as a new start of the host over the same save folder does.
        /// </summary>
        protected static void Reload()
        {
            EngineHost.LoadScene(GameScene.Name);
            EngineHost.Frame();
        }

        /// <summary>
        /// Marks both tutorials done and reloads, so runs are not stopped by them.
        /// </summary>
        protected static void SkipTutorials()
        {
            GameDataManager.Instance.IsColorCubeTutorialActivated = true;
            GameDataManager.Instance.IsPowerUpCubeTutorialActivated = true;
            Reload();
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it did not within the time.
        /// </summary>
        protected static bool RunUntil(Func<bool> condition, float seconds = 60f)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                if (condition()) return true;
                EngineHost.Frame();
            }
            return condition();
        }

        protected static GameManager Game { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }

        protected static GameManagerGUI Gui { get { return UnityEngine.Object.FindObjectOfType<GameManagerGUI>(); } }

        protected static ScoreManager Score { get { return UnityEngine.Object.FindObjectOfType<ScoreManager>(); } }

        protected static void Wait(float seconds) { Program.Run("wait " + seconds); }

        protected static void Click(string button) { Xunit.Assert.Null(Program.Run("click " + button)); }

        protected static bool Logged(string text) { return EngineHost.Lines.Any(l => l.Contains(text)); }

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(Save, true);
        }
    }
}
