// Stand-in for the Unity engine (UnityEngine): time, screen, input, application, log, random, scenes and attributes.
using System;

namespace UnityEngine
{
    public static class Time
    {
        const float k_Step = 1f / 60f;

        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = k_Step;
            deltaTime = k_Step * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode { None, R, Escape }

    public static class Input
    {
        static KeyCode s_Pressed, s_Down, s_Up;

        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && s_Down == key; }

        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && s_Up == key; }

        /// <summary>The key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(KeyCode key) { s_Pressed = key; }

        internal static void NextFrame()
        {
            s_Up = s_Down;
            s_Down = s_Pressed;
            s_Pressed = KeyCode.None;
        }

        internal static void Reset() { s_Pressed = s_Down = s_Up = KeyCode.None; }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }

        /// <summary>Set by the host: the save folder.</summary>
        public static string persistentDataPath { get; set; } = "save";

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Write("[Log] " + message); }

        public static void LogWarning(object message) { EngineHost.Write("[Warning] " + message); }

        public static void LogError(object message) { EngineHost.Write("[Error] " + message); }

        public static void LogException(Exception exception) { EngineHost.Write("[Exception] " + exception); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void Break() { EngineHost.Write("[Break]"); }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        public static int Range(int min, int max) { return min >= max ? min : s_Random.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

        public static float value { get { return (float)s_Random.NextDouble(); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class PropertyAttribute : Attribute { }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A scene load that waits at progress 0.9 until allowSceneActivation is set, then loads at the end of that frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string m_Scene;

        internal AsyncOperation(string scene) { m_Scene = scene; }

        public bool allowSceneActivation { get; set; } = true;

        public float progress { get { return 0.9f; } }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>Loads at the end of this frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { EngineHost.RequestScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            EngineHost.AddLoad(op);
            return op;
        }
    }
}
