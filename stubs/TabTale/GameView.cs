// Stand-in for the publishing SDK (TabTale): GameView, the base of views that are injected and add listeners.
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The first of Awake or Start registers the view once: inject, then OnRegister, which adds the
    /// listeners. OnDestroy of a registered view unregisters it, which removes them.
    /// </summary>
    public class GameView : MonoBehaviour
    {
        [System.NonSerialized]
        private bool m_IsRegistered;

        protected virtual void Awake()
        {
            Register();
        }

        protected virtual void Start()
        {
            Register();
        }

        protected virtual void OnDestroy()
        {
            if (m_IsRegistered)
            {
                m_IsRegistered = false;
                OnUnRegister();
            }
        }

        protected virtual void OnRegister()
        {
            AddListeners();
        }

        protected virtual void OnUnRegister()
        {
            RemoveListeners();
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }

        private void Register()
        {
            if (m_IsRegistered)
            {
                return;
            }
            m_IsRegistered = true;
            Injector.Inject(this);
            OnRegister();
        }
    }
}
