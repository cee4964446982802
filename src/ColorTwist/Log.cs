/*
 * Wraps Unity's logging so that each message starts with realtimeSinceStartup in brackets. Error,
 * Assert and PauseBreak are always compiled. Warning and every Debug overload are marked
 * Conditional on UNITY_EDITOR, so outside the editor those calls and their argument evaluation are
 * removed.
 */
using System.Diagnostics;
using TabTale;

namespace ColorTwist {
    public static class Log {
        /// <summary>
        /// Returns true when the check failed and was logged, false when it held; for example,
        /// Assert(x &gt; 0, "bad {0}", x) with x = -1 logs "bad -1" and returns true.
        /// </summary>
        public static bool Assert(bool comparison, string message = "", params object[] values) {

            if (comparison)
                return false;

            // The timestamp is concatenated before string.Format runs, so braces in message act as
            // placeholders for values.
            UnityEngine.Debug.LogError(string.Format("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message, values));

            return true;
        }

        public static void PauseBreak(bool comparison, string message = "", params object[] values) {
            if (comparison)
                return;

            UnityEngine.Debug.LogError(string.Format("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message, values));
            // Debug.Break pauses the editor player after the error is logged.
            UnityEngine.Debug.Break();
        }

        public static void Error(string message, params object[] values) {
            UnityEngine.Debug.LogError(string.Format("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message, values));
        }

        [Conditional("UNITY_EDITOR")]
        public static void Warning(string message, params object[] values) {
            UnityEngine.Debug.LogWarning(string.Format("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message, values));
        }

        [Conditional("UNITY_EDITOR")]
        public static void Debug(string message = "") {
            UnityEngine.Debug.Log("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message);
        }

        [Conditional("UNITY_EDITOR")]
        public static void Debug(string message, params object[] values) {
            UnityEngine.Debug.Log(string.Format("(" + UnityEngine.Time.realtimeSinceStartup + ") " + message, values));
        }

        /// <summary>
        /// Calls with a single non-string argument bind here and log nothing.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void Debug(object obj) {
            
        }
    }
}
