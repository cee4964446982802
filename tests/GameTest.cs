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
                if (!f.IsLiteral && !f.IsInitOnly && !f.FieldType.IsGenericType && (f.FieldType.IsClass || Nullable.GetUnderlyingType(f.FieldType) != null)) f.SetValue(null, null);
            }
            GameManager.s_IsStartGameImmediately = false;
            GameManager.noTurnCounter = 0;
            Directory.CreateDirectory(Save);
            Application.persistentDataPath = Save;
            UnityEngine.Random.InitState(1);
            EngineHost.RegisterScene(GameScene.Name, GameScene.Build);
            EngineHost.LoadScene(GameScene.Name);
            EngineHost.Frame();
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
