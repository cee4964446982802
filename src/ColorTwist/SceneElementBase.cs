/*
 * Base for scene objects that caches its transform and colliders on first access and receives an
 * injected sound manager.
 */
using UnityEngine;
using TabTale;

namespace ColorTwist
{
    public class SceneElementBase : GameView
    {

        private Transform _transform;
        private Collider _cachedCollider;
        private BoxCollider _cachedBoxCollider;

        [Inject] public TabTale.SoundManager SoundManager { get; set; }

        /// <summary>
        /// ?? tests the plain reference, not Unity's destroyed-object check, so a cached component
        /// is never fetched again.
        /// </summary>
        public BoxCollider CachedBoxCollider { get { return _cachedBoxCollider ?? (_cachedBoxCollider = GetComponent<BoxCollider>()); } }

        public Collider CachedCollider { get { return _cachedCollider ?? (_cachedCollider = GetComponent<Collider>()); } }

        public Transform CachedTransform { get { return _transform ?? (_transform = transform); } }
    }
}
