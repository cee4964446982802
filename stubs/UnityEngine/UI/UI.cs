// Stand-in for the Unity engine (UnityEngine.UI): Button, Image and Text.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
