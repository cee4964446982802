/*
 * Holds the game's events as static readonly fields of TabTale's Signal types, so any class can
 * dispatch or listen without holding a reference to the other side. The untyped signals carry no
 * data, while the typed ones pass an int, a Platform, a DirectionData pair, or three diamond
 * values to every listener in one Dispatch call.
 */
using TabTale;
using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// The game's own signals. They are static, so they outlive scene reloads: listeners must be
    /// removed by whoever adds them.
    /// </summary>
    public static class SignalProvider
    {
        /// <summary>
        /// From and To are both set by the constructor; being a struct, each listener receives its
        /// own copy, so a listener that changes it does not affect the others.
        /// </summary>
        public struct DirectionData
        {
            public Vector3 From;
            public Vector3 To;

            public DirectionData(Vector3 i_From, Vector3 i_To)
            {
                From = i_From;
                To = i_To;
            }
        }

        /// <summary>
        /// The fields are readonly, so a Signal object is never replaced, and listeners added to it
        /// stay attached until someone removes them.
        /// </summary>
        public static readonly Signal OnCharacterUnLocked = new Signal();
        public static readonly Signal OnApplicationLoaded = new Signal();
        public static readonly Signal OnGameOver = new Signal();
        public static readonly Signal OnGameOverRevive = new Signal();
        public static readonly Signal OnGameStart = new Signal();
        public static readonly Signal OnStartGUIShown = new Signal();
        public static readonly Signal OnGUISwitch = new Signal();
        public static readonly Signal OnStoreOpen = new Signal();
        public static readonly Signal OnBackButtonPressed = new Signal();
        public static readonly Signal OnDiamondsFlicker = new Signal();

        public static readonly Signal<int> OnLevelUpdate = new Signal<int>();
        public static readonly Signal<int> OnScoreUpdate = new Signal<int>();
        // Total, amount, and whether the amount was removed.
        public static readonly Signal<int, int, bool> OnDiamondsUpdate = new Signal<int, int, bool>();
        public static readonly Signal<Platform> OnPlatformRollover = new Signal<Platform>();
        public static readonly Signal<DirectionData> OnDirectionChanged = new Signal<DirectionData>();
    }
}
