/*
 * Drives the ball by resetting its rigidbody velocity to MoveDirection times Speed every frame. It
 * slerps the facing toward that direction on the current plane's normal. After a turn, it pulls
 * one coordinate toward the turn point's align position. Trigger contacts are routed by tag.
 * Platforms check for power-up sides and dispatch the rollover signal, whose listener here calls
 * the platform's OnBallContact. Turn points change direction and plane, and gems handle their own
 * contact. Lives live in GameManager, and Kill chooses between revive and game over from them.
 */
using DG.Tweening;
using TabTale;
using UnityEngine;

namespace ColorTwist
{
    [RequireComponent(typeof(Rigidbody))]
    public class PlayerBall : SceneElementBase
    {

        public GameObject Visual;
        public BaseColor Color;
        [SerializeField]
        protected float RotationSpeed = 3f;
        public float Speed;
        public Vector3 MoveDirection = Vector3.forward;
        /// <summary>
        /// Distance kept from the platform along the plane normal during alignment.
        /// </summary>
        public float PlatformOffset = 0.75f;

        //shake settings
        public float ShakeDuration = 1f;
        public float ShakeStrength = 2f;
        public int ShakeVibration = 15;
        /// <summary>
        /// Captured in Start; ResumePlayer restores this value, not the current Speed.
        /// </summary>
        private float m_OrginalSpeed;

        [Tooltip("How much time it takes for ball to align its position after turn. Helps solve issue with late colision report")]
        [SerializeField]
        protected float AlignDuration = 1f;
        public bool IsRotateVisual;
        [HideInInspector]
        public bool IsInvincible;
        [HideInInspector]
        public bool IsRotatableLocked;
        [HideInInspector]
        public bool IsPowerUpProtection;
        protected Rigidbody CachedRigidBody;

        public GameObject ModelContainer;
        public MeshExploder MeshExploder;
        private Transform _rendererTransform;

        public ParticleSystem VisualEffectForPlayer;

        //powerUps
        [System.Serializable]
        public struct PowerUp
        {
            public GameObject powerUp;
            /// <summary>
            /// Compared with the touched platform's CurrentSide.Rotation. The PowerUps index lines
            /// up with the platform's Sides index.
            /// </summary>
            public float AngleActivated;
        }

        public PowerUp[] PowerUps;

        //animation
        public Animator Animator
        {
            // Searches the model's children on every access.
            get
            {
                return ModelContainer.GetComponentInChildren<Animator>();
            }
        }

        public int PathPosition { get; protected set; }
        private PlaneType _currentPlane = PlaneType.Y;

        private float _lookRotationTimer;
        /// <summary>
        /// Null until the first turn point, so no alignment happens before that.
        /// </summary>
        private Vector3? _alignPos;
        private float _alignTimer;

        
        /// <summary>
        /// Reads and writes GameManager.Instance.PlayerLives directly; the ball keeps no count of
        /// its own.
        /// </summary>
        private int m_PlayerLives
        {
            get { return GameManager.Instance.PlayerLives; }
            set { GameManager.Instance.PlayerLives = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            _rendererTransform = Visual.transform;
        }

        protected override void Start()
        {
            m_OrginalSpeed = Speed;
            SignalProvider.OnPlatformRollover.AddListener(OnPlatformRollover);

            // SetSpeed does nothing while CachedRigidBody is null, so calls before Start are
            // ignored.
            CachedRigidBody = GetComponent<Rigidbody>();
            SetSpeed(Speed);

            IsRotatableLocked = false;
        }

        protected override void OnDestroy()
        {
            SignalProvider.OnPlatformRollover.RemoveListener(OnPlatformRollover);
        }

        private void Update()
        {
            if (isActiveAndEnabled)
            {
                LookForward();
                AdjustPosition();
                // Resetting velocity every frame keeps collisions or gravity from changing the
                // ball's course for more than one frame.
                SetSpeed(Speed);

            }
        }
        /// <summary>
        /// Only the axis of the current plane is corrected. The lerp factor rises by
        /// deltaTime/AlignDuration up to 1 and is applied from the current position each frame, so
        /// the ball closes in faster than linearly. Once the factor reaches 1, the axis stays
        /// pinned each frame.
        /// </summary>
        void AdjustPosition()
        {
            var v = CachedTransform.position;

            if (!_alignPos.HasValue)
                return;

            SetPositionOnAxes(_currentPlane, _alignPos.Value, ref v);

            _alignTimer = Mathf.Min(1F, _alignTimer + Time.deltaTime / AlignDuration);
            v = Vector3.Lerp(CachedTransform.position, v, _alignTimer);

            CachedRigidBody.MovePosition(v);
        }
        protected void OnTriggerEnter(Collider col)
        {
            var tag = col.tag;

            if (tag == Settings.PlatformTag)
            {
                Platform platform = col.GetComponentInParent<Platform>();

                // Each of the four PowerUps entries is checked against the side the ball landed
                // on. The integer rotation is widened to float, so Approximately acts as equality.
                if (platform.IsPowerUpCube)
                {
                    if (Mathf.Approximately(platform.CurrentSide.Rotation, PowerUps[0].AngleActivated))
                    {
                        Destroy(platform.Sides[0].PowerUp3DObject);

                        this.Animator.SetBool("IsSpeedRun", true);

                        PowerUps[0].powerUp.GetComponent<PowerUp_SpeedBoost>().SpeedChange();
                    }

                    if (Mathf.Approximately(platform.CurrentSide.Rotation, PowerUps[1].AngleActivated))
                    {
                        Destroy(platform.Sides[1].PowerUp3DObject);

                        this.Animator.SetBool("IsSlowDown", true);

                        PowerUps[1].powerUp.GetComponent<PowerUp_SpeedBoost>().SpeedChange();
                    }

                    if (Mathf.Approximately(platform.CurrentSide.Rotation, PowerUps[2].AngleActivated))
                    {
                        Destroy(platform.Sides[2].PowerUp3DObject);

                        PowerUps[2].powerUp.GetComponent<PowerUp_DoubleScore>().IncreaseGemValue();
                    }

                    if (Mathf.Approximately(platform.CurrentSide.Rotation, PowerUps[3].AngleActivated))
                    {
                        Destroy(platform.Sides[3].PowerUp3DObject);

                        PowerUps[3].powerUp.GetComponent<PowerUp_Protection>().ActivateProtection();
                    }
                }

                // Several triggers from one platform dispatch only once. Example: PathPosition 5
                // then platform 9 gives a difference of 4 and a warning.
                if (platform != m_PrevPlatform)
                {
                    var diff = platform.PathIdx - PathPosition;

                    if (diff > 2)
                        Debug.LogWarningFormat("Ball missed {0} platforms. Connection lost at {1}, regained at {2}", diff, PathPosition, platform.PathIdx);

                    PathPosition = platform.PathIdx;

                    // This ball's OnPlatformRollover is one listener, and it forwards to
                    // platform.OnBallContact.
                    SignalProvider.OnPlatformRollover.Dispatch(platform);
                }
                m_PrevPlatform = platform;
            }
            else if (tag == Settings.TurnPointTag)
            {
                TurnPoint turnPoint = col.GetComponent<TurnPoint>();

                _currentPlane = turnPoint.Plane;

                //dispatch here, to avoid race with TutorialHide
                SignalProvider.OnDirectionChanged.Dispatch(new SignalProvider.DirectionData(MoveDirection, turnPoint.Direction));
                // Assigned after the dispatch so listeners receive the old and new directions.
                this.MoveDirection = turnPoint.Direction;
                _alignPos = turnPoint.AlignPlatformPos;
                _alignTimer = 0f;
                // The turn point is destroyed so it triggers once. Resetting the look timer
                // restarts the facing slerp from zero.
                Destroy(col.gameObject);
                _lookRotationTimer = 0f;
            }
            else if (tag == Settings.GemTag)
            {
                GemBase gem = col.gameObject.GetComponent<GemBase>();
                gem.OnBallContact(this);
            }
        }

        private Platform m_PrevPlatform;

        /// <summary>
        /// Writes only the component for the plane; the other two coordinates of result are left as
        /// they were.
        /// </summary>
        private void SetPositionOnAxes(PlaneType plane, Vector3 position, ref Vector3 result)
        {
            switch (plane)
            {
                case PlaneType.X:
                    result.x = position.x + GameManager.GetPlaneNormal(plane).x * PlatformOffset;
                    break;
                case PlaneType.Y:
                    result.y = position.y + GameManager.GetPlaneNormal(plane).y * PlatformOffset;
                    break;
                case PlaneType.Z:
                    result.z = position.z + GameManager.GetPlaneNormal(plane).z * PlatformOffset;
                    break;
            }
        }

        public void SetPlayerVisualEffect(bool value)
        {
            if (value)
            {
                VisualEffectForPlayer.Play();
            }
            else
            {
                VisualEffectForPlayer.Stop();
            }
        }

        private void LookForward()
        {
            var desiredRot = Quaternion.LookRotation(MoveDirection, GameManager.GetPlaneNormal(_currentPlane));
            _lookRotationTimer += Time.deltaTime;
            // The slerp factor is the time since the last turn, so the ball faces the new
            // direction about one second after turning.
            CachedTransform.rotation = Quaternion.Slerp(CachedTransform.rotation, desiredRot, _lookRotationTimer);
        }
        /// <summary>
        /// Does not store the speed; the next Update applies Speed again.
        /// </summary>
        void SetSpeed(float speed)
        {
            if (CachedRigidBody != null)
            {
                CachedRigidBody.velocity = MoveDirection * speed;
                if (IsRotateVisual)
                {
                    // Spins the visual about the ball's right axis at speed × RotationSpeed
                    // degrees per second: 5 × 3 gives 15.
                    _rendererTransform.Rotate(CachedTransform.right, speed * RotationSpeed * Time.deltaTime, Space.World);
                }
            }
        }
        /// <summary>
        /// A forced color returns at once with no sound. Otherwise the loop runs at least once and
        /// keeps drawing enum values until one is neither Blank nor the current color.
        /// </summary>
        public void RandomizeColor(BaseColor i_ForceColor = BaseColor.Blank)
        {
            if (i_ForceColor != BaseColor.Blank)
            {
                Color = i_ForceColor;
                return;
            }

            var colorVal = Color;
            var values = System.Enum.GetValues(typeof(BaseColor));

            // The sound plays once, when the current color is not Blank.
            if (colorVal != BaseColor.Blank)
                SoundManager.PlaySound(SoundMappingExtended.Map.SoundEffectColorChange, SoundLayer.Main);

            while (colorVal == Color || colorVal == BaseColor.Blank)
            {
                var randomIdx = Random.Range(0, values.Length);
                colorVal = (BaseColor)values.GetValue(randomIdx);
            }

            Color = colorVal;
        }

        private void OnPlatformRollover(Platform platform)
        {
            // Rolling onto a rainbow platform releases the platform GameManager has locked.
            if (platform is RainbowPlatform && GameManager.Instance.LockedPlatform != null)
            {
                GameManager.Instance.LockedPlatform.IsRotatableLocked = false;
            }

            platform.OnBallContact(this);
        }
        /// <summary>
        /// The sphere collider's radius in world units, scaled by the largest scale component.
        /// </summary>
        public float GetRadius()
        {
            var scale = CachedTransform.lossyScale;
            return GetComponent<SphereCollider>().radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
        }
        public void DirectTo(Vector3 position)
        {
            // Normalized; a target at the ball's own position gives a zero direction.
            MoveDirection = (position - CachedTransform.position).normalized;
        }

        public void HidePlayer()
        {
            gameObject.SetActive(false);
        }

        public void PausePlayer()
        {
            // Disabling the component stops Update, which would otherwise reapply Speed on the
            // next frame.
            this.enabled = false;
            this.Animator.enabled = false;

            SetSpeed(0f);
        }

        public void ShowPlayer()
        {
            gameObject.SetActive(true);
        }

        public void ResumePlayer()
        {
            this.enabled = true;
            this.Animator.enabled = true;

            // Applies the Start-time speed once; Update then applies Speed each frame.
            SetSpeed(m_OrginalSpeed);
        }
        public void ExplodePlayerAndShakeObject()
        {
            if (MeshExploder != null)
            {
                MeshExploder.Explode();
            }

            // Passes randomness 90 and snapping true to the DOTween camera shake.
            Camera.main.DOShakePosition(ShakeDuration, ShakeStrength, ShakeVibration, 90, true);
        }
        public void Kill()
        {
            HidePlayer();
            SoundManager.PlaySound(SoundMappingExtended.Map.SoundEffectBallKill, SoundLayer.Main);

            // The count is decremented after the branch. With 2 lives, the ball is revived and 1
            // remains; the next death takes the game-over path and leaves 0.
            if (m_PlayerLives > 1)
            {
                // The copy is made after HidePlayer, from the now-hidden ball, and only the copy
                // is destroyed after 0.6 s before the revive signal.
                PlayerBall playerLiveDuplicate = Instantiate(this, CachedTransform.position, CachedTransform.rotation);
                playerLiveDuplicate.ExplodePlayerAndShakeObject();

                DOVirtual.DelayedCall(0.6f, () =>
                {
                    Destroy(playerLiveDuplicate.gameObject);
                    SignalProvider.OnGameOverRevive.Dispatch();
                });

                //smooth field of view
                Camera.main.DOFieldOfView(GameManager.Instance.FieldOfViewNormal, 0.2f);
            }
            else
            {
                ExplodePlayerAndShakeObject();

                DOVirtual.DelayedCall(0.6f, () =>
                {
                    Destroy(this.gameObject);
                    SignalProvider.OnGameOver.Dispatch();
                });
            }

            m_PlayerLives--;
        }
    }
}
