/*
 * A path cube that can twist about its local z axis in RotationStep increments. Its current Side
 * is found by matching the rounded, wrapped rotation against Sides, and it holds the color the
 * ball must match. Initialize parents, orients and textures the cube, can randomize its starting
 * side and sets the sign of the step. For rotatable colored cubes, it then precomputes the colors
 * one and two twists ahead. Rotate advances the logical rotation at once and tweens the visual,
 * and it releases the input rotation lock when the tween ends. Cubes are chained through
 * PrevPlatform and NextPlatform.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TabTale;

namespace ColorTwist
{
    public class Platform : SceneElementBase
    {

        public GameManager GameManager;
        public PlayerBall Player;

        public Vector3 RotateTextureToFitArea;

        public BlankPlatFormTextures[] BlankCubeTextures;
        public Sprite[] Texture;
        [SerializeField]
        public SpriteRenderer CubeTexture;

        /// <summary>
        /// Degrees per twist; zero makes the cube non-rotatable, and SetRotationStep may negate it.
        /// </summary>
        public int RotationStep = 90;
        public float RotationDuration = 0.1f;
        public GameObject FloatingNumber;
        [SerializeField]
        public int Score = 5;
        public Color ScoreColor;
        [SerializeField]
        public Side[] Sides;
        [SerializeField]
        public Renderer PlatformRenderer;
        [SerializeField]
        protected Transform TargetTransform;
        [SerializeField]
        protected Transform Arrow;
        [SerializeField]
        public SpriteRenderer PlayerPlane;
        [SerializeField]
        public PlayerPlaneRenderer PlayerPlaneRenderer;
        [SerializeField]
        public Platform PrevPlatform;
        [SerializeField]
        public Platform NextPlatform;
        public PlaneType Plane;
        protected Vector3 TargetRotation;
        [SerializeField]
        public bool IsColored;
        [SerializeField]
        public bool IsPowerUpCube;
        [SerializeField]
        public bool IsTurnPlatform;
        [HideInInspector]
        public bool AvailableForOutfit = true;
        [HideInInspector]
        public bool IsRotatableLocked;
        [HideInInspector]
        public int Id;

        /// <summary>
        /// Static, so it is shared across all platforms; each Awake takes the next value as its Id.
        /// </summary>
        protected static int IdCounter = 0;
        public Vector3 MoveDirection;

        [SerializeField]
        protected float TryToLockDuration = 0.75f;

        public bool IsRotatable { get { return RotationStep != 0; } }
        /// <summary>
        /// CurrentColor and CurrentSide change only when a Side matches the rotation; otherwise
        /// they keep their previous values.
        /// </summary>
        public BaseColor CurrentColor { get; protected set; }
        public Side CurrentSide { get; protected set; }
        /// <summary>
        /// The getter rounds the stored target z to a whole degree and wraps it into one turn so it
        /// can equal a Side.Rotation. The setter stores the raw value.
        /// </summary>
        public int Rotation { get { return NGUIMath.WrapAngle360(Mathf.RoundToInt(TargetRotation.z)); } set { TargetRotation.z = value; } }
        /// <summary>
        /// Index along the path, set in Initialize; the ball copies it to detect skipped platforms.
        /// </summary>
        public int PathIdx { get; protected set; }
        protected BaseColor OneTwistColor;
        protected BaseColor TwoTwistColor;
        Vector3 _planeNormal;

        private float _cachedOffset;

        protected override void Awake()
        {
            Id = IdCounter++;

            // Computed once in Awake from the renderer depth plus the manager's cube spacing, so
            // it needs GameManager.Instance at Awake and ignores later scaling.
            _cachedOffset = PlatformRenderer.bounds.size.z + GameManager.Instance.CubeSpace;
            // Seeds the logical rotation from the placed transform, so DetectColor works before
            // any randomization.
            TargetRotation = TargetTransform.eulerAngles;
            DetectColor();

        }

        /// <summary>
        /// Negates RotationStep for X-plane cubes moving along ±z or ±y and for Z-plane cubes
        /// moving along ±x; Y-plane cubes keep their sign. Only exact unit components match, and
        /// each call negates again, so two calls restore the original sign. Example: MoveDirection
        /// (0,0,1), Plane X, step 90 gives -90.
        /// </summary>
        public void SetRotationStep()
        {
            if (IsRotatable)
            {
                IsRotatableLocked = false;

                if (MoveDirection.z == 1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            RotationStep = -RotationStep;
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            break;
                        default:
                            break;
                    }

                }
                else if (MoveDirection.y == 1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            RotationStep = -RotationStep;
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            break;
                        default:
                            break;
                    }
                }
                else if (MoveDirection.x == 1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            RotationStep = -RotationStep;
                            break;
                        default:
                            break;
                    }
                }

                else if (MoveDirection.z == -1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            RotationStep = -RotationStep;
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            break;
                        default:
                            break;
                    }
                }
                else if (MoveDirection.y == -1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            RotationStep = -RotationStep;
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            break;
                        default:
                            break;
                    }
                }
                else if (MoveDirection.x == -1f)
                {
                    switch (Plane)
                    {

                        case PlaneType.X:
                            break;
                        case PlaneType.Y:
                            break;
                        case PlaneType.Z:
                            RotationStep = -RotationStep;
                            break;
                        default:
                            break;
                    }
                }

            }
        }
        /// <summary>
        /// RandomizeRotation runs before MoveDirection and the step sign are set; it needs only
        /// Sides and Player, which is assigned just above.
        /// </summary>
        public void Initialize(int idx, Transform parent, Vector3 moveDirecion, PlaneType plane, Vector3 planeNormal, PlayerBall i_PlayerBall, bool arrowVisible, bool isTurnPlatform)
        {
            name = "Platform" + idx;
            PathIdx = idx;
            Plane = plane;
            CachedTransform.parent = parent;
            Player = i_PlayerBall;

            if (IsRotatable)
            {
                RandomizeRotation();
            }

            MoveDirection = moveDirecion;
            _planeNormal = planeNormal;
            // InitCubeTexture matches on MoveDirection and Plane, so both must be assigned first.
            InitCubeTexture(isTurnPlatform);
            // The absolute values make LookAt face the positive axis, so cubes moving along
            // (0,0,-1) and (0,0,1) get the same orientation; MoveDirection keeps the signed value.
            moveDirecion.x = Mathf.Abs(moveDirecion.x);
            moveDirecion.y = Mathf.Abs(moveDirecion.y);
            moveDirecion.z = Mathf.Abs(moveDirecion.z);
            CachedTransform.LookAt(CachedTransform.position + (moveDirecion * 10f), planeNormal);
            IsTurnPlatform = isTurnPlatform;
            InitArrow(arrowVisible);

            if (PlayerPlaneRenderer != null)
                PlayerPlaneRenderer.Init(this, Player);

            // Must run before the look-ahead colors, which depend on the step's sign.
            SetRotationStep();

            if (IsRotatable && IsColored)
            {
                // Example: Rotation 0 and RotationStep -90 give 270 for one twist and 180 for two;
                // an angle with no Side yields Blank.
                var oneStepRotation = NGUIMath.WrapAngle360(Rotation + 1 * RotationStep);
                var twoStepsRotation = NGUIMath.WrapAngle360(Rotation + 2 * RotationStep);

                OneTwistColor = DetectColorByRotation(oneStepRotation);
                TwoTwistColor = DetectColorByRotation(twoStepsRotation);
            }
        }

        public virtual void OnBallContact(PlayerBall ball)
        {
            if (PlayerPlaneRenderer != null)
                PlayerPlaneRenderer.RenderPlane(this);

            GameManager.Instance.FreezeAndShowTutorial(NextPlatform);
        }

        /// <summary>
        /// Walks the chain starting at NextPlatform until it finds a ColoredPlatform or reaches the
        /// end, and returns null if none is found. It expects NextPlatform to be set.
        /// </summary>
        public ColoredPlatform GetNextColoredPlatform()
        {
            Platform tmpPlatform = NextPlatform;
            ColoredPlatform coloredPlatform = tmpPlatform as ColoredPlatform;

            while (coloredPlatform == null && tmpPlatform.NextPlatform != null)
            {
                tmpPlatform = tmpPlatform.NextPlatform;
                coloredPlatform = tmpPlatform as ColoredPlatform;
            }

            return coloredPlatform;
        }

        /// <summary>
        /// CubesPostion is an offset from the cube's position; an entry applies when its direction
        /// and plane match this cube's.
        /// </summary>
        [System.Serializable]
        public struct BlankPlatFormTextures
        {
            public Vector3 CubesPostion;
            public PlaneType Plane;
            public Vector3 CubesDirection;
        }

        private void InitCubeTexture(bool isTurnPlatform)
        {
            if (!isTurnPlatform)
            {

                // The loop variable shares the name of the field, so the sprite renderer is
                // reached as this.CubeTexture.
                foreach (BlankPlatFormTextures CubeTexture in BlankCubeTextures)
                {
                    // Vector3 equality here is Unity's approximate comparison. The break means the
                    // first matching entry wins.
                    if (CubeTexture.CubesDirection == MoveDirection && Plane == CubeTexture.Plane)
                    {
                        this.CubeTexture.gameObject.SetActive(true);

                        // The integer Random.Range excludes its maximum, so the index stays inside
                        // Texture.
                        this.CubeTexture.sprite = Texture[(UnityEngine.Random.Range(0, Texture.Length))];

                        this.CubeTexture.transform.position = new Vector3(CubeTexture.CubesPostion.x + CachedTransform.position.x,
                            CubeTexture.CubesPostion.y + CachedTransform.position.y,
                            CubeTexture.CubesPostion.z + CachedTransform.position.z);

                        // Rotate is relative, so the tilt adds to the sprite's current rotation.
                        this.CubeTexture.transform.Rotate(RotateTextureToFitArea);
                        break;
                    }
                }
            }
        }

        //Init Arrow
        void InitArrow(bool arrowVisible)
        {
            // Without an arrow nothing happens; a hidden arrow skips the LookAt.
            if (!Arrow)
                return;

            Arrow.gameObject.SetActive(arrowVisible);

            if (!arrowVisible)
                return;

            Arrow.LookAt(Arrow.position + MoveDirection * 10, _planeNormal);
        }
        /// <summary>
        /// Picks a Side uniformly and snaps the transform to it with no tween. It does nothing
        /// without Sides or a Player.
        /// </summary>
        public void RandomizeRotation()
        {
            if (Sides == null || Sides.Length == 0 || Player == null)
            {
                return;
            }

            var idx = UnityEngine.Random.Range(0, Sides.Length);
            Rotation = Sides[idx].Rotation;
            //rotate platform
            //when we init level we have to rotate platform instantly
            //without animations
            TargetTransform.eulerAngles = TargetRotation;
            DetectColor();
        }

        public float GetOffset()
        {
            return _cachedOffset;
        }
        public void Hide()
        {
            TargetTransform.gameObject.SetActive(false);
        }
        public void Show()
        {
            TargetTransform.gameObject.SetActive(true);
        }
        /// <summary>
        /// The logical rotation and the color update at once, before the tween finishes, so game
        /// checks see the new side immediately. The tween starts from the transform's current
        /// angle, so a twist started mid-tween adds to the partial angle.
        /// </summary>
        public virtual void Rotate(Action i_RotateFinishedCallback = null)
        {
            Rotation += RotationStep;
            var targetRotation = TargetTransform.eulerAngles + new Vector3(0, 0, RotationStep);

            if (GameManagerGUI.Instance.TutorialController.IsShown)
            {
                // Once the tutorial is shown, the duration stays 0.5 s for later twists of this
                // cube as well.
                RotationDuration = 0.5f;
            }
            TargetTransform.DORotate(targetRotation, RotationDuration).OnComplete(() =>
            {
                // Releases the input manager's rotation lock only when the visual twist completes.
                InputManager.Instance.IsRotationLocked = false;

                if (i_RotateFinishedCallback != null)
                    i_RotateFinishedCallback();
            });

            DetectColor();
        }
        /// <summary>
        /// Linear scan; when several Sides share an angle the last one wins, and null means no
        /// match.
        /// </summary>
        public Side? GetSideByRotation(int i_Rotation)
        {
            Side? result = null;

            for (var i = 0; i < Sides.Length; i++)
            {
                if (i_Rotation == Sides[i].Rotation)
                {
                    result = Sides[i];
                }
            }

            return result;
        }
        private void DetectColor()
        {
            var platformSide = GetSideByRotation(Rotation);

            if (platformSide.HasValue)
            {
                CurrentColor = platformSide.Value.Color;
                CurrentSide = platformSide.Value;
            }
        }
        public BaseColor DetectColorByRotation(int i_Rotation)
        {
            var result = BaseColor.Blank;
            var resultSide = GetSideByRotation(i_Rotation);
            if (resultSide.HasValue)
            {
                result = resultSide.Value.Color;
            }
            return result;
        }
        /// <summary>
        /// Rotation must be a whole degree in [0, 360) to match, since the Rotation property wraps:
        /// 0 matches, 360 never does.
        /// </summary>
        [Serializable]
        public struct Side
        {
            public BaseColor Color;
            public int Rotation;
            public GameObject PowerUp3DObject;
        }

        /// <summary>
        /// Only the visual transform is turned to face world forward; TargetRotation and the
        /// current Side are not changed.
        /// </summary>
        public void SetMaterial(Material blankBplatformSpecialMat)
        {
            TargetTransform.LookAt(TargetTransform.position + Vector3.forward * 10f, Vector3.up);
            PlatformRenderer.material = blankBplatformSpecialMat;
        }
    }
}
