// Stand-in for the Unity engine (UnityEngine): renderers, Material, Sprite, TextMesh, ParticleSystem, Animator and Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool m_OwnMaterial;

        /// <summary>
        /// This renderer's own copy of its material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                m_OwnMaterial = false;
            }
        }

        /// <summary>
        /// World box of a unit cube under the transform.
        /// </summary>
        public Bounds bounds { get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        internal bool m_EmissionEnabled = true;
        [NonSerialized] bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>
        /// Only sets the flag that isPlaying reads; unlike Unity, nothing is emitted or simulated.
        /// </summary>
        public void Play() { m_Playing = true; }

        public void Stop() { m_Playing = false; }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System.m_EmissionEnabled; }
                set { m_System.m_EmissionEnabled = value; }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] Dictionary<string, bool> m_Bools;

        /// <summary>
        /// Stores any name, with or without a controller; Unity only sets parameters the assigned
        /// controller defines and warns about others.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            if (m_Bools == null) m_Bools = new Dictionary<string, bool>();
            m_Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return m_Bools != null && m_Bools.TryGetValue(name, out bool value) && value;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing here; Unity draws a wire sphere in the Scene view when called from a gizmo
        /// callback.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
