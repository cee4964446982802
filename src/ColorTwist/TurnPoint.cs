/*
 * A trigger marker on the path. The ball reads its Direction, Plane and AlignPlatformPos on
 * contact, then destroys it. Initialize fills these fields, parents the object and names it by
 * index.
 */
using UnityEngine;

namespace ColorTwist
{
    public class TurnPoint : SceneElementBase
    {
        public Vector3 Direction;
        public int Index;
        public int PlatformIndex;
        public Platform Platform;
        public PlaneType Plane;

        public Vector3 AlignPlatformPos; //position for platform where test the direction & rotation sets   

        /// <summary>
        /// Stores values only; all turning and alignment happen in PlayerBall when the ball hits
        /// the trigger.
        /// </summary>
        public void Initialize(Vector3 dir, int idx, Transform parent, PlaneType newPlane, Vector3 alignPos, int platformIndex, Platform platform)
        {
            Direction = dir;
            Index = idx;
            PlatformIndex = platformIndex;
            CachedTransform.parent = parent;
            name = "TurnPoint_" + idx;
            Plane = newPlane;
            AlignPlatformPos = alignPos;
            Platform = platform;
        }
    }
}
