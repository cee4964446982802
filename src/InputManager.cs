/*
 * Holds input flags and turns a tap into a rotation of the nearest platform, allowing one rotation
 * until IsRotationLocked is cleared.
 */
using UnityEngine;
using ColorTwist;

	public class InputManager : MonoBehaviour
    {
        [HideInInspector]
        public bool IsInputEnabled;
        [HideInInspector]
        public bool IsRotationLocked;

        public bool IsMultiTouchEnabled;

        private InputManager()
        {
        }

        private static InputManager m_Instance = null;

	    public static InputManager Instance
		{
            get
            {
                m_Instance = m_Instance != null ? m_Instance : FindObjectOfType<InputManager>();
                return m_Instance;
            }
        }
		
	    void Awake()
	    {
	        // Applies the inspector setting to Unity's multi-touch in Awake, before any Start
	        // runs.
	        Input.multiTouchEnabled = IsMultiTouchEnabled;
	    }
		
		// Use this for initialization
		void Start () 
		{
			m_Instance = FindObjectOfType<InputManager>();
		}

        public void OnTapClick()
        {
            // Taps count only while input is on and no rotation is locked; the lock is set before
            // the rotation call so repeat taps are ignored.
            if (IsInputEnabled && !IsRotationLocked)
            {
                IsRotationLocked = true;
                GameManager.Instance.RotateNearestPlatform();
            }
        }
    }
