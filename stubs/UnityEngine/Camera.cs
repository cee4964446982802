// Stand-in for the Unity engine (UnityEngine): Camera with a perspective projection onto the Screen.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.LiveObjects)
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled) return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Pixels from the bottom left of the Screen; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = local.x * focal / aspect / local.z;
            float y = local.y * focal / local.z;
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
