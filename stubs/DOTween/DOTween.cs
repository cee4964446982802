// Stand-in for the DOTween tween library (DG.Tweening): tweens, DOTween, DOVirtual and the shortcut extensions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }

    /// <summary>
    /// Runs after its delay for its duration with linear easing, then calls OnComplete.
    /// </summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal object id;
        internal float delay;
        internal float duration;
        internal bool isIndependentUpdate;
        internal bool isPaused;
        internal TweenCallback onComplete;
        // Runs when the delay is over: reads the start value and returns the setter for 0..1.
        internal Func<Action<float>> begin;

        private float m_Elapsed;
        private Action<float> m_Setter;

        internal bool IsTargetDestroyed { get { return !ReferenceEquals(target, null) && target == null; } }

        /// <summary>
        /// Returns true once the end is reached.
        /// </summary>
        internal bool Advance(float deltaTime)
        {
            m_Elapsed += deltaTime;
            if (m_Elapsed < delay)
            {
                return false;
            }

            if (m_Setter == null && begin != null)
            {
                m_Setter = begin();
            }

            float t = duration > 0 ? Math.Min((m_Elapsed - delay) / duration, 1f) : 1f;
            if (m_Setter != null)
            {
                m_Setter(t);
            }
            return t >= 1f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            t.id = objectId;
            return t;
        }
    }

    /// <summary>
    /// Safe mode is always on: a tween whose target was destroyed is dropped without callbacks.
    /// </summary>
    public static class DOTween
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Runner;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        /// <summary>
        /// Kills every tween except those whose id or target is listed; with complete they first
        /// jump to their end and call OnComplete.
        /// </summary>
        public static int KillAll(bool complete = false, params object[] idsOrTargetsToExclude)
        {
            int killed = 0;
            foreach (var tween in s_Tweens.ToArray())
            {
                if (Array.IndexOf(idsOrTargetsToExclude, tween.id) >= 0 || Array.IndexOf(idsOrTargetsToExclude, tween.target) >= 0)
                {
                    continue;
                }

                s_Tweens.Remove(tween);
                ++killed;
                if (complete && !tween.IsTargetDestroyed && tween.Advance(float.MaxValue) && tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
            return killed;
        }

        public static int PauseAll()
        {
            foreach (var tween in s_Tweens)
            {
                tween.isPaused = true;
            }
            return s_Tweens.Count;
        }

        internal static Tweener Play(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            var tween = new Tweener { target = target, duration = duration, begin = begin };
            // The bool test also catches a runner destroyed by an engine reset.
            if (!s_Runner)
            {
                var runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                s_Runner = runner.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        internal static float Lerp(float from, float to, float t)
        {
            return t >= 1f ? to : from + (to - from) * t;
        }
    }

    /// <summary>
    /// The hidden behaviour on the kept object that ticks the tweens once a frame.
    /// </summary>
    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            foreach (var tween in DOTween.s_Tweens.ToArray())
            {
                // Skips tweens killed by a callback earlier in this pass.
                if (tween.isPaused || !DOTween.s_Tweens.Contains(tween))
                {
                    continue;
                }

                if (tween.IsTargetDestroyed)
                {
                    DOTween.s_Tweens.Remove(tween);
                }
                else if (tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    DOTween.s_Tweens.Remove(tween);
                    if (tween.onComplete != null)
                    {
                        tween.onComplete();
                    }
                }
            }
        }

        private void OnDestroy()
        {
            DOTween.s_Tweens.Clear();
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Play(null, delay, null).SetUpdate(ignoreTimeScale).OnComplete(callback);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Euler angles are interpolated component by component from the current ones.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 start = target.eulerAngles;
                return t => target.eulerAngles = t >= 1f ? endValue : Vector3.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                Vector3 start = target.position;
                return t => target.position = t >= 1f ? endValue : Vector3.Lerp(start, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Play(target, duration, () =>
            {
                float start = target.localPosition.y;
                return t =>
                {
                    Vector3 position = target.localPosition;
                    float y = DOTween.Lerp(start, endValue, t);
                    position.y = snapping ? (float)Math.Round(y) : y;
                    target.localPosition = position;
                };
            });
        }

        /// <summary>
        /// Swings the local rotation around its start by a fading punch and ends where it began;
        /// elasticity is ignored.
        /// </summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return DOTween.Play(target, duration, () =>
            {
                Quaternion start = target.localRotation;
                return t => target.localRotation = t >= 1f ? start : start * Quaternion.Euler(punch * (float)(Math.Sin(t * vibrato * Math.PI) * (1 - t)));
            });
        }

        /// <summary>
        /// Circles the camera's local position vibrato times, fading out, and ends where it began.
        /// The pattern is fixed (randomness is ignored), so the game's random sequence is untouched.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return DOTween.Play(target, duration, () =>
            {
                Transform transform = target.transform;
                Vector3 start = transform.localPosition;
                return t =>
                {
                    double angle = t * vibrato * 2 * Math.PI;
                    float size = strength * (fadeOut ? 1 - t : 1);
                    transform.localPosition = t >= 1f ? start : start + new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0) * size;
                };
            });
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return DOTween.Play(target, duration, () =>
            {
                float start = target.fieldOfView;
                return t => target.fieldOfView = DOTween.Lerp(start, endValue, t);
            });
        }
    }
}
