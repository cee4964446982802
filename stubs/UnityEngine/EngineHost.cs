// Stand-in for the Unity engine (UnityEngine): the player loop a host program drives, one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly Dictionary<Object, float> s_Destroys = new Dictionary<Object, float>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static string s_PendingScene;
        static bool s_Building;

        /// <summary>Every line the game and the stand-ins logged.</summary>
        public static readonly List<string> Lines = new List<string>();

        /// <summary>Where log lines go besides Lines.</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> LiveObjects { get { return s_Objects.Where(o => !o.m_Destroyed).ToArray(); } }

        internal static void Write(string line)
        {
            Lines.Add(line);
            Log?.Invoke(line);
        }

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        public static void RegisterScene(string name, Action builder) { s_Scenes[name] = builder; }

        internal static void RequestScene(string name) { s_PendingScene = name; }

        internal static void AddLoad(AsyncOperation op) { s_Loads.Add(op); }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes it.
        /// </summary>
        public static void LoadScene(string name)
        {
            s_PendingScene = null;
            s_Loads.Clear();
            foreach (GameObject go in LiveObjects)
            {
                if (go.transform.m_Parent == null && !go.m_Kept) DestroyNow(go);
            }
            s_Building = true;
            try
            {
                s_Scenes[name]();
            }
            finally
            {
                s_Building = false;
            }
            foreach (GameObject go in LiveObjects)
            {
                if (go.transform.m_Parent == null) RefreshActivation(go);
            }
        }

        /// <summary>
        /// One frame: Start, Update, coroutines, physics, end-of-frame coroutines, destroys, a pending scene load.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            Input.NextFrame();
            for (bool started = true; started;)
            {
                started = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.m_Awoken && !b.m_Started && b.isActiveAndEnabled)
                    {
                        b.m_Started = true;
                        started = true;
                        b.Call("Start");
                    }
                }
            }
            // Frame itself calls no FixedUpdate or LateUpdate. It steps physics after Update and
            // its coroutines, whereas Unity runs its fixed-step physics before Update and calls
            // LateUpdate after it.
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled) b.Call("Update");
            }
            StepCoroutines(false);
            // This is one physics step per frame, after Update. In Unity, FixedUpdate and the
            // physics step come before Update in the frame.
            Physics.Step(Time.deltaTime);
            StepCoroutines(true);
            foreach (var pair in s_Destroys.Where(p => p.Value <= Time.time).ToArray())
            {
                DestroyNow(pair.Key);
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            AsyncOperation load = s_Loads.FirstOrDefault(op => op.allowSceneActivation);
            if (load != null) s_PendingScene = load.m_Scene;
            if (s_PendingScene != null) LoadScene(s_PendingScene);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        /// <summary>
        /// Sends OnApplicationPause or OnApplicationQuit to every behaviour.
        /// </summary>
        public static void SendToAll(string method, object arg = null)
        {
            foreach (GameObject go in LiveObjects) go.SendToBehaviours(method, arg);
        }

        /// <summary>
        /// Destroys everything, kept objects too, and starts time, input and the log anew.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects)
            {
                if (go.transform.m_Parent == null) DestroyNow(go);
            }
            s_Objects.Clear();
            s_Destroys.Clear();
            s_Loads.Clear();
            s_PendingScene = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Lines.Clear();
        }

        static MonoBehaviour[] Behaviours()
        {
            return s_Objects.Where(o => !o.m_Destroyed).SelectMany(o => o.m_Components).OfType<MonoBehaviour>().ToArray();
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (Coroutine co in b.m_Coroutines.ToArray())
                {
                    if (!b.m_Destroyed && b.gameObject.activeInHierarchy && co.IsReady(endOfFrame)) co.Step();
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            float at = Time.time + delay;
            if (!s_Destroys.TryGetValue(obj, out float earlier) || at < earlier) s_Destroys[obj] = at;
        }

        internal static void DestroyNow(Object obj)
        {
            s_Destroys.Remove(obj);
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject o in all)
                {
                    foreach (MonoBehaviour b in o.m_Components.OfType<MonoBehaviour>().ToArray()) Disable(b);
                }
                foreach (GameObject o in all)
                {
                    foreach (MonoBehaviour b in o.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (b.m_Awoken && !b.m_Destroyed) b.Call("OnDestroy");
                    }
                }
                foreach (GameObject o in all)
                {
                    o.m_Destroyed = true;
                    foreach (Component c in o.m_Components) c.m_Destroyed = true;
                }
                go.transform.AttachTo(null);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    if (b.m_Awoken) b.Call("OnDestroy");
                }
                c.m_Destroyed = true;
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, all);
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b.m_Live) return;
            b.m_Live = false;
            b.Call("OnDisable");
        }

        /// <summary>
        /// Wakes, enables or disables the behaviours of an object and its children after its active state changed.
        /// </summary>
        internal static void RefreshActivation(GameObject go)
        {
            if (s_Building || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b) Refresh(b);
                if (go.m_Destroyed) return;
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (s_Building || b.m_Destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                b.Call("Awake");
                if (b.m_Destroyed) return;
            }
            if (active && b.m_Enabled && !b.m_Live)
            {
                b.m_Live = true;
                b.Call("OnEnable");
            }
            else if (!(active && b.m_Enabled) && b.m_Live)
            {
                Disable(b);
            }
            if (!active) b.m_Coroutines.Clear();
        }
    }
}
