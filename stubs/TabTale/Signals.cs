// Stand-in for the publishing SDK (TabTale): signals, the SDK's named signals and their data.
using System;
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// A delegate is added once; Dispatch calls a copy of the listeners, so a listener may add or
    /// remove listeners.
    /// </summary>
    public abstract class BaseSignal<TListener> where TListener : Delegate
    {
        private readonly List<TListener> m_Listeners = new List<TListener>();

        public void AddListener(TListener callback)
        {
            if (!m_Listeners.Contains(callback))
            {
                m_Listeners.Add(callback);
            }
        }

        public void RemoveListener(TListener callback)
        {
            m_Listeners.Remove(callback);
        }

        protected TListener[] Listeners { get { return m_Listeners.ToArray(); } }
    }

    public class Signal : BaseSignal<Action>
    {
        public void Dispatch()
        {
            foreach (var listener in Listeners)
            {
                listener();
            }
        }
    }

    public class Signal<T> : BaseSignal<Action<T>>
    {
        public void Dispatch(T arg)
        {
            foreach (var listener in Listeners)
            {
                listener(arg);
            }
        }
    }

    public class Signal<T1, T2> : BaseSignal<Action<T1, T2>>
    {
        public void Dispatch(T1 arg1, T2 arg2)
        {
            foreach (var listener in Listeners)
            {
                listener(arg1, arg2);
            }
        }
    }

    public class Signal<T1, T2, T3> : BaseSignal<Action<T1, T2, T3>>
    {
        public void Dispatch(T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var listener in Listeners)
            {
                listener(arg1, arg2, arg3);
            }
        }
    }

    public class MatchEndSignal : Signal
    {
    }

    public class RequestInterstitialSignal : Signal
    {
    }

    public class InterstitialDoneSignal : Signal
    {
    }

    public class RewardedAdResultSignal : Signal<bool, GameElementData>
    {
    }

    public class LocationShownSignal : Signal<Publishing.LocationResult>
    {
    }

    public class LocationClosedSignal : Signal<Publishing.LocationResult>
    {
    }

    public class GameElementData
    {
        public string key;
        public int value;
    }
}

namespace TabTale.Publishing
{
    /// <summary>
    /// The ad location that was shown or closed.
    /// </summary>
    public class LocationResult
    {
        public string location;
    }
}
