/*
 * Generates an endless track of cube platforms that the player ball rolls along, and steers the
 * ball, the camera zoom, the tutorials and the revive flow around it. Start spawns the opening run
 * of platforms. Each OnPlatformRollover contact then tops up the ActivePlatforms queue and
 * releases the platforms the ball has passed. SpawnPlatform chooses between a blank and a weighted
 * special platform and calls MakeTurn when the turn countdown runs out. MakeTurn picks a new plane
 * and move direction, then queues TurnPoint objects that Update feeds to the ball one at a time.
 * NextPlatformPosition, LastPlatformPosition, _platformShift, _moveDirection and _currentPlane
 * carry the track geometry from one spawn to the next, so spawns must stay strictly sequential.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sylania;
using TabTale;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using DG.Tweening;

namespace ColorTwist
{
    public class GameManager : GameView
    {
        /// <summary>
        /// Default look-ahead offsets into noTurnArrayList for the zoom check. Every zoom state
        /// restores them except the extreme one, which uses 4 and 7.
        /// </summary>
        private const int k_PreStepBaseMin = 10;
        private const int k_PreStepBaseMax = 13;

    	[SerializeField]
        public int PlayerLives = 2;
        [SerializeField]
        public bool IsGodMode;
    	[SerializeField]
    	public PlayerBall Player;
        [SerializeField]
        public LevelManager levelManager;
    	[SerializeField]
    	protected TurnPoint TurnPointSample;
    	[SerializeField]
    	public GameObject BlankPlatform;
    	[SerializeField]
    	protected Transform PlatformsParent;
        [SerializeField]
        protected Transform PlatformsTrashParent;
    	[SerializeField]
    	protected Transform TurnPointParent;
    	[SerializeField]
        protected Transform ScoreGemsParent;
        [SerializeField]
        public ScoreGem[] ScoreGems;
        [SerializeField]
        public float ZoomOutNeeded;
        [SerializeField]
        public int ShowTutorialIfFailedFirstCubeXtimes = 3;
        [SerializeField]
        public int MinimumScoreBeforeReviveIsShown = 5;
        [SerializeField]
    	[Tooltip("Position for first platform")]
    	protected Vector3 InitialPosition;
        [SerializeField]
        public PlatformData[] SpecialPlatforms;
    	[SerializeField]
        protected float TurnPointPlatformOffset = 1f;
    	[SerializeField]
        protected float PlatformSize = 1f;
    	[SerializeField]
        public float FieldOfViewMax = 24;
        [SerializeField]
        public float FieldOfViewNormal = 16;
        [SerializeField]
        public float FieldOfViewExtreme = 28;
        [SerializeField]
        public float FieldOfViewZoomOut = 24;
        [SerializeField]
        public float FieldOfViewZoomIn = 15;
        
        [SerializeField]
        public bool ShouldZoomOut = true;
        [SerializeField]
    	[Tooltip("How much platforms at level per moment")]
        public int AmountOfPlatforms = 20;
    	[SerializeField]
    	[Tooltip("Colored platform min distance (in platforms)")]
    	public int PlatformMinDistance = 2;
    	[Tooltip("Colored platform max distance (in platforms)")]
    	[SerializeField]
    	public int PlatformMaxDistance = 7;
    	[SerializeField]
        public int TotalFirstOneRotationColorCube = 3;
        [SerializeField]
    	[Tooltip("Starts after AmountOneRotationColorCubeOnStart ends")]
        public int TotalSecondOneOrTwoRotationColorCube = 3;
        [SerializeField]
    	[Tooltip("In platforms")]
    	public int MinTurnoverPlatforms = 5;
    	[Tooltip("In platforms")]
    	public int MaxTurnoverPlatforms = 10;
    	[SerializeField]
    	[Tooltip("In platforms")]
    	public int MinGemDensity = 5;
    	[Tooltip("In platforms")]
    	[SerializeField]
    	public int MaxGemDensity = 10;
    	[SerializeField]
        public float IntersectionRadius = 3;
    	[SerializeField]
    	public float CubeSpace = 0.06f;
    	[SerializeField]
    	public int ReviveRandomFactor=5;
    	[SerializeField]
    	[Tooltip("Platform count before destruction starts at the level start")]
        protected int PlatformDestructionOffset = 5;
    	[SerializeField]
    	[Tooltip("Can be used to set up how much blank platforms should be spawned at the beginning")]
        protected int StartBlankPlatforms = 10;
    	[SerializeField]
    	protected int BlankPlatformsToSpawn = 10;
        /// <summary>
        /// Shared threshold for both tutorials: once a tutorial has auto-closed this many times, it
        /// is closed permanently.
        /// </summary>
        public int AutoCloseTutorialAfterViews = 6;
        [HideInInspector]
        public static int noTurnCounter = 0;
    	[SerializeField]
    	protected int PathArrowSpawnDensity = 5;
        [SerializeField]
        public int NumberOfAttemptsBeforeSpeedIncrase = 15;
        [SerializeField]
        public Transform TutorialPanel;

        /// <summary>
        /// Most recently spawned platform. SpawnPlatform links it to the next one through
        /// NextPlatform and PrevPlatform.
        /// </summary>
        public Platform CurrentCreatedPlatform;
        [HideInInspector]
        public Platform LockedPlatform;
        [HideInInspector]
        public bool IsPlayerRevived;
        /// <summary>
        /// Path index given to the next platform created. It increments once per SpawnPlatform,
        /// after CreatePlatform has used it.
        /// </summary>
        protected int TotalPlatformCounter;
        [HideInInspector]
        public int TutorialTapCounter;
        [HideInInspector]
        public BaseColor FirstColorOfColorCube;
        [HideInInspector]
        public int ColorCubePassed;
        [HideInInspector]
        public bool IsLogEventEnabledOnApplicationPause = true;
        [HideInInspector]
        public bool IsGameOver;
        [HideInInspector]
        public SpeedChangeInfo PowerUpSpeedChange = new SpeedChangeInfo();

        /// <summary>
        /// Start point of the forward scan in GetNextRotatablePlatform. Platform contacts update
        /// it, and the scan falls back to the queue head when it is null.
        /// </summary>
        private Platform _lastContactedPlatform;
        private Platform _firstColorPlatform;
        private Platform _firstPowerUpPlatform;
        /// <summary>
        /// One boxed int per spawned platform, holding noTurnCounter at the time of that spawn.
        /// Entries are appended in spawn order and not removed in this class.
        /// </summary>
        private ArrayList noTurnArrayList = new ArrayList();
        /// <summary>
        /// Pending turn points in creation order. The first one that is still alive steers the
        /// ball.
        /// </summary>
        private readonly List<TurnPoint> _turningPoints = new List<TurnPoint>();
        /// <summary>
        /// When set, the next CreatePlatform places its platform at LastPlatformPosition plus this
        /// offset instead of at NextPlatformPosition, and then clears it.
        /// </summary>
        private Vector3? _platformShift;
        private GameObject _lastSpawnedSpecialPlatformObjects;
    	private Vector3 _moveDirection = Vector3.forward;
    	private PlaneType _currentPlane = PlaneType.Y;
    	/// <summary>
    	/// Platforms left before SpawnPlatform asks for a turn. It is decremented on every spawn
    	/// and reset by MakeTurn.
    	/// </summary>
    	private int _pathCounter;
        private int _scoreGemsCounter;
    	private int _turnCounter;
        private int _arrowCounter;
        /// <summary>
        /// Value of TotalPlatformCounter when the last turn point was made. The platform created
        /// with that index is flagged as a turn platform.
        /// </summary>
        private int _lastPlatformTurnIndex = -1;
        private int _preStepMinTemp;
        private int _preStepMaxTemp;
    	private float _ballRadius;
        /// <summary>
        /// Speed captured at Start after any slow-down for early attempts. The tutorial restores
        /// the ball to this speed.
        /// </summary>
        private float originalPlayerSpeed;

    	/// <summary>
    	/// True straight after a special platform is spawned. A turn that falls due on the next
    	/// spawn is then deferred by one platform, because MakeTurn is skipped while this is set.
    	/// </summary>
    	private bool _rotatableSpawned=false;
        private bool _playerIsAlive = false;

        private int _TutorialColorShowed;
        private int _TutorialPowerupShowed;
        private bool _pauseBeforeFirstColorCube;
        private bool _pauseBeforeFirstPowerUpCube;
        /// <summary>
        /// Set by SpawnPlatform when a turn is due. It also blocks arrows and gems on that
        /// platform.
        /// </summary>
        private bool _requireTurn;
        /// <summary>
        /// Set on revive. The next colored platform that ReleasePlatform drops is then cleared away
        /// like a blank, and the flag resets.
        /// </summary>
        private bool _destoryColorQueueAfterRevive = false;
        /// <summary>
        /// Null only before the first Start in the process. Start turns it into true on that run
        /// and false on every later one.
        /// </summary>
        public static bool? s_IsFirstRun { get; set; }
    	public static int? s_FirstAttemptFailedCounter { get; set; }
    	/// <summary>
    	/// When true, Start begins play at once instead of waiting for an outside StartGame call.
    	/// </summary>
    	public static bool s_IsStartGameImmediately { get; set; }

    	/// <summary>
    	/// Material for blank platforms at a change between two planes. IsBelong matches the pair
    	/// in either order.
    	/// </summary>
    	[Serializable]
        public struct SpecialBlankPlatform
    	{
        	public PlaneType PlaneA;
        	public PlaneType PlaneB;
        	public Material Mat;

        	public bool IsBelong(PlaneType planeA, PlaneType planeB)
        	{
            	return PlaneA == planeA && PlaneB == planeB || PlaneA == planeB && PlaneB == planeA;
        	}
    	}

    	/// <summary>
    	/// MakeTurn takes the first entry that matches a plane change and stores its material. The
    	/// next non-colored platform gets it, and then it is cleared.
    	/// </summary>
    	public SpecialBlankPlatform[] SpecialBlankPlatformsMaterials;
    	private Material _blankPlatformSpecialMat;

        public bool PlayerIsAlive { get; set; }

    	public bool PlayerViewedHighScore { get; set; }

    	public CharactersDictionary CharactersDictionary;

    	[Inject]
    	public TabTale.SoundManager SoundManager { get; set; }

    	[Inject]
    	public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
		
		[Inject]
		public MatchEndSignal matchEndSignal { get; set; }

    	/// <summary>
    	/// Describes one plane-to-plane change and the (current move, new move) direction pairs
    	/// that are rejected for it.
    	/// </summary>
    	private struct PathData
    	{
        	private readonly PlaneType _from;
        	private readonly PlaneType _to;
        	private readonly KeyValuePair<Vector3, Vector3>[] _forbiddenDirection;

        	public PathData(PlaneType from, PlaneType to, KeyValuePair<Vector3, Vector3>[] forbiddenDirection)
        	{
            	_from = from;
            	_to = to;
            	_forbiddenDirection = forbiddenDirection;
        	}

        	public bool IsBelong(PlaneType currentPlane, PlaneType newPlane)
        	{
            	return currentPlane == _from && newPlane == _to;
        	}

        	/// <summary>
        	/// Returns false only when the exact current/new direction pair is listed. Any other
        	/// pair passes.
        	/// </summary>
        	public bool IsValid(Vector3 currentDirection, Vector3 newDirection)
        	{
            	foreach (var direction in _forbiddenDirection)
            	{
                	if (direction.Key == currentDirection && direction.Value == newDirection)
                	{
                    	return false;
                	}
            	}

            	return true;
        	}
    	}

    	/// <summary>
    	/// Sideways offset for the platform after a plane change. MakeTurn matches entries by both
    	/// planes and by the new move direction.
    	/// </summary>
    	private struct ShiftData
    	{
        	private readonly PlaneType _from;
        	private readonly PlaneType _to;
        	private readonly Vector3 _currentDirection;
        	public readonly Vector3 Shift;

        	public ShiftData(PlaneType from, PlaneType to, Vector3 currentDirection, Vector3 shift)
        	{
            	_from = from;
            	_to = to;
            	_currentDirection = currentDirection;
            	Shift = shift;
        	}

        	public bool IsSame(PlaneType currentPlane, PlaneType newPlane, Vector3 moveDirection)
        	{
            	return currentPlane == _from && newPlane == _to && moveDirection == _currentDirection;
        	}
    	}

        [Serializable]
        public class PlatformData
        {
            public GameObject Platform;
            public float Chance = 1f;
            public bool CanRepeat = true;
        }

        /// <summary>
        /// Speed snapshot taken at Start plus an active flag; neither is read in this class.
        /// </summary>
        [Serializable]
        public struct SpeedChangeInfo
        {
            public float OriginalSpeed;
            public bool isActive;
        }

        /// <summary>
        /// Normal of each plane. MakeTurn also uses these vectors, scaled by ±1, as candidate move
        /// directions. The Dictionary indexer throws for a plane that is not in the table.
        /// </summary>
        private static readonly Dictionary<PlaneType, Vector3> PlaneNormals = new Dictionary<PlaneType, Vector3>
        {
            {PlaneType.Y, Vector3.up},
            {PlaneType.X, Vector3.right},
            {PlaneType.Z, Vector3.back},
        };

        private static readonly List<ShiftData> PlaneShifts = new List<ShiftData>
        {
            new ShiftData(PlaneType.Y, PlaneType.X, Vector3.up, Vector3.left),
            new ShiftData(PlaneType.Y, PlaneType.Z, Vector3.up, Vector3.forward),
            new ShiftData(PlaneType.X, PlaneType.Y, Vector3.right, Vector3.down),
            new ShiftData(PlaneType.X, PlaneType.Z, Vector3.right, Vector3.forward),
            new ShiftData(PlaneType.Z, PlaneType.Y, Vector3.back, Vector3.down),
            new ShiftData(PlaneType.Z, PlaneType.X, Vector3.back, Vector3.left),
        };

        /// <summary>
        /// Direction pairs rejected for each plane change. MakeTurn consults the first entry that
        /// matches the pair and retries with new random values when it rejects.
        /// </summary>
        private static readonly List<PathData> ForbiddenDirections = new List<PathData>
    	{
        	new PathData(PlaneType.Y, PlaneType.X, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.right, Vector3.up),
            	new KeyValuePair<Vector3, Vector3>(Vector3.left, Vector3.down),
        	}),
        	new PathData(PlaneType.Y, PlaneType.Z, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.forward, Vector3.down),
            	new KeyValuePair<Vector3, Vector3>(Vector3.back, Vector3.up),
        	}),
        	new PathData(PlaneType.X, PlaneType.Y, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.up, Vector3.right),
            	new KeyValuePair<Vector3, Vector3>(Vector3.down, Vector3.left),
        	}),
        	new PathData(PlaneType.X, PlaneType.Z, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.forward, Vector3.left),
	            new KeyValuePair<Vector3, Vector3>(Vector3.back, Vector3.right),
    	    }),
        	new PathData(PlaneType.Z, PlaneType.X, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.left, Vector3.forward),
            	new KeyValuePair<Vector3, Vector3>(Vector3.right, Vector3.back),
        	}),
        	new PathData(PlaneType.Z, PlaneType.Y, new[]
        	{
            	new KeyValuePair<Vector3, Vector3>(Vector3.down, Vector3.forward),
            	new KeyValuePair<Vector3, Vector3>(Vector3.up, Vector3.back),
        	}),
    	};

        private static GameManager m_Instance = null;
        /// <summary>
        /// Lazily finds and caches the scene's GameManager. Start overwrites the cache with
        /// FindObjectOfType.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
            	m_Instance = m_Instance != null ? m_Instance : FindObjectOfType<GameManager>();
            	return m_Instance;
            }
        }

	    /// <summary>
	    /// The cast applies to realtimeSinceStartup before the division, so this is whole seconds
	    /// integer-divided by 60; for example, 125.7 s gives 125 / 60 = 2.
	    /// </summary>
	    public int GetTotalMinutesInGame()
	    {
		    return (int) Time.realtimeSinceStartup/60;
	    }

        public void ChangeGodMode(bool i_IsClicked)
        {
            Player.IsInvincible = i_IsClicked;
        }

        /// <summary>
        /// Order matters here: static flags and tutorial reset first, then the ball speed is
        /// captured as the baseline, then counters, position and queue are set, and only then are
        /// platforms spawned and start signals dispatched.
        /// </summary>
        protected override void Start()
        {
            const bool _IS_FIRST_RUN = true;
            int _i;

            base.Start();

            // First Start in the process: null becomes true. Every later Start: the now non-null
            // value gives false.
            s_IsFirstRun = s_IsFirstRun == null;
            
            if (s_FirstAttemptFailedCounter == null)
            {
                s_FirstAttemptFailedCounter = 0;
            }

            if (s_FirstAttemptFailedCounter == ShowTutorialIfFailedFirstCubeXtimes)
            {
                GameDataManager.Instance.IsColorCubeTutorialActivated = false;
                GameDataManager.Instance.IsPowerUpCubeTutorialActivated = false;
                s_FirstAttemptFailedCounter = 0;
            }

            SignalProvider.OnGameOver.AddListener(OnGameOver);
            m_Instance = FindObjectOfType<GameManager>();
        	_preStepMinTemp = k_PreStepBaseMin;
        	_preStepMaxTemp = k_PreStepBaseMax;
            
            // The slow-down has to come before the speed is captured below, so the tutorial
            // restores the slowed speed.
            if (GameDataManager.Instance.Attempts < NumberOfAttemptsBeforeSpeedIncrase)
            {
                Player.Speed = 2.2f;
            }
            
            originalPlayerSpeed = Player.Speed;
        	PowerUpSpeedChange.OriginalSpeed = Player.Speed;
            
            PowerUpSpeedChange.isActive = false;
            BlankPlatformsToSpawn = StartBlankPlatforms;
            _arrowCounter = PathArrowSpawnDensity;
            _ballRadius = Player.GetRadius();
            // Seeds the turn and gem countdowns with random delays so the first turn and the first
            // gem don't land on fixed platforms.
            _pathCounter = GetPathChangeDelay();
            _scoreGemsCounter = GetScoreGemChangeDelay();
            Application.targetFrameRate = 60;
            NextPlatformPosition = InitialPosition;
            ActivePlatforms = new Queue<Platform>(AmountOfPlatforms);
            SignalProvider.OnPlatformRollover.AddListener(OnPlatformContact);
            
            // With the defaults 20 and 5, this spawns 15 platforms. The first platform contact
            // fills the queue to 21.
            for (_i = 0; _i < AmountOfPlatforms - PlatformDestructionOffset; _i++)
            {
                SpawnPlatform();
            }
            
            initDOTween();

            SetCharacter(GameDataManager.Instance.SelectedCharacter);

            // Only the first Start in the process marks the game as started and dispatches
            // OnApplicationLoaded.
            if (s_IsFirstRun == _IS_FIRST_RUN)
            {
                GameDataManager.Instance.IsGameStart = true;
                SignalProvider.OnApplicationLoaded.Dispatch();
            }

            SignalProvider.OnGameStart.Dispatch();

            if (s_IsStartGameImmediately)
            {
                StartGame();
            }
        }

        /// <summary>
        /// Ends every open timed analytics event, last first, with false as the second argument.
        /// The pause handler passes true instead.
        /// </summary>
        public void CloseTimeEvents()
        {
            for (int i = AnalyticsManager.Instance.EventsState.Count - 1; i >= 0; --i)
            {
                Constants.eAnalyticsEvents eEvent = AnalyticsManager.Instance.EventsState[i];
                AnalyticsManager.Instance.EndReportAnalytics(eEvent, false);
            }
        }

        void OnApplicationQuit()
        {
            CloseTimeEvents();
        }

        /// <summary>
        /// On pause, each open event is ended with true. On resume, each event in the history is
        /// started again, last first.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (IsLogEventEnabledOnApplicationPause)
            {
                if (pauseStatus)
                {
                    for (int i = AnalyticsManager.Instance.EventsState.Count - 1; i >= 0; --i)
                    {
                        Constants.eAnalyticsEvents eEvent = AnalyticsManager.Instance.EventsState[i];
                        AnalyticsManager.Instance.EndReportAnalytics(eEvent, true);
                    }
                }
                else
                {
                    for (int i = AnalyticsManager.Instance.EventsStateHistory.Count - 1; i >= 0; --i)
                    {
                        Constants.eAnalyticsEvents eEvent = AnalyticsManager.Instance.EventsStateHistory[i];
                        AnalyticsManager.Instance.StartReportAnalytics(eEvent);
                    }
                }	
            }
        }

        /// <summary>
        /// DOTween.Init takes recycle, safe-mode and log settings, so safe mode is off in the
        /// editor and on in builds. Capacity is set to 1000 tweeners and 200 sequences.
        /// </summary>
        private void initDOTween()
        {
            if (Application.isEditor)
            {
                DOTween.Init(false, false, null);

            }
            else
            {
                DOTween.Init(false, true, null);
            }
            DOTween.SetTweensCapacity(1000, 200);
        }

        /// <summary>
        /// Registers before the base class does, and RemoveListeners unregisters after it, so the
        /// two mirror each other.
        /// </summary>
        protected override void AddListeners()
        {
            rewardedAdResultSignal.AddListener(rewardedAdResultSignalDispatched);

            base.AddListeners();
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            rewardedAdResultSignal.RemoveListener(rewardedAdResultSignalDispatched);
        }

        /// <summary>
        /// Only a watched ad keyed "Revive" revives the ball. It becomes invincible and pauses,
        /// resumes after 1.5 s and turns vulnerable after 2.5 s, so it moves invincibly for about 1
        /// s. The flag set below makes ReleasePlatform clear the next colored platform it drops.
        /// </summary>
        private void rewardedAdResultSignalDispatched(bool i_AdWatched, GameElementData i_GameElementData)
        {
            IsLogEventEnabledOnApplicationPause = true;
            if (i_AdWatched && i_GameElementData.key == "Revive")
            {
                IsPlayerRevived = true;
                AnalyticsManager.Instance.ReportAnalytics
                    (Constants.eAnalyticsEvents.RV_revive_complete,
                        Constants.eAnalyticsValues.coin_balance,
                        Constants.eAnalyticsValues.game_time,
                        Constants.eAnalyticsValues.score,
                        Constants.eAnalyticsValues.seconds_left);

                Player.IsInvincible = true;
                GameManagerGUI.Instance.CloseRevive();
                Player.PausePlayer();
                Player.ShowPlayer();
                _destoryColorQueueAfterRevive = true;

                DOVirtual.DelayedCall(1.5f, () =>
                {
                    Player.ResumePlayer();
                });

                DOVirtual.DelayedCall(2.5f, () =>
                {
                    Player.IsInvincible = false;
                });
            }
        }

        /// <summary>
        /// Steering and zoom run only while the game is live and the ball is active. Trash cleanup
        /// runs on every frame, so released platforms are destroyed about 2 s after arriving, once
        /// their 1.5 s slide has finished.
        /// </summary>
        private void Update()
        {
            if (!IsGameOver)
            {
                if (Player != null && Player.isActiveAndEnabled)
                {
        	        UpdateBallDirection();

                    if (ShouldZoomOut)
                    {
                        ZoomInOutOnUpOrDownPlatforms();
                    }
                }
            }

            foreach (Transform platformTrashForDestroy in PlatformsTrashParent)
            {
                Destroy(platformTrashForDestroy.gameObject, 2f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SignalProvider.OnPlatformRollover.RemoveListener(OnPlatformContact);
            SignalProvider.OnGameOver.RemoveListener(OnGameOver);
        }
        
        public void StartGame()
        {
            StartCoroutine(StartGameLate());
        }

        /// <summary>
        /// Waits for the end of the frame, then enables the ball, its visuals and animator, the
        /// level manager and input.
        /// </summary>
        private IEnumerator StartGameLate()
        {
            yield return new WaitForEndOfFrame();
            PlayerIsAlive = true;
            Player.Visual.SetActive(true);
            Player.enabled = true;
            Player.Animator.enabled = true;
            levelManager.enabled = true;
            InputManager.Instance.IsInputEnabled = true;
        }

        /// <summary>
        /// Stops play and input. DOTween.KillAll with complete=false kills every tween except those
        /// with the ids "Fly1" and "Fly2".
        /// </summary>
        private void OnGameOver()
        {
            PlayerIsAlive = false;
            levelManager.enabled = false;
            IsGameOver = true;
            InputManager.Instance.IsInputEnabled = false;
            DOTween.KillAll(false, "Fly1", "Fly2");
            
			if(matchEndSignal!=null)
				matchEndSignal.Dispatch();
        }

        /// <summary>
        /// Walks the queue in spawn order, skipping everything up to and including the last
        /// contacted platform, and returns the first rotatable platform that is not locked. Returns
        /// null if none follows, or if the last contacted platform has already left the queue,
        /// because the scan then never starts.
        /// </summary>
        public Platform GetNextRotatablePlatform()
        {
            if (ActivePlatforms == null || ActivePlatforms.Count == 0)
            {
                return null;
            }

            if (_lastContactedPlatform == null)
            {
                _lastContactedPlatform = ActivePlatforms.Peek();
            }

            var foundLast = false;
            foreach (var platform in ActivePlatforms)
            {
                if (!foundLast)
                {
                    foundLast = platform.Id == _lastContactedPlatform.Id;
                    continue;
                }

                if (platform.IsRotatable && !platform.IsRotatableLocked)
                {
                    return platform;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike GetNextRotatablePlatform, this considers every rotatable platform in the queue,
        /// including locked ones and ones behind the ball. It picks the one whose screen projection
        /// is nearest the tap. Because of &lt;=, a tie goes to the later platform in the queue.
        /// </summary>
        public Platform GetNextRotatablePlatformByTapDistance(Vector2 i_TapPosition)
        {
            Platform _Result = null;
            
            if (ActivePlatforms == null || ActivePlatforms.Count == 0)
            {
                return null;
            }

            if (_lastContactedPlatform == null)
            {
                _lastContactedPlatform = ActivePlatforms.Peek();
            }

            float _minDistance = int.MaxValue;
            foreach (var platform in ActivePlatforms)
            {
                if (platform.IsRotatable)
                {
                    Vector2 _screenPosition = Camera.main.WorldToScreenPoint(platform.transform.position);
                    float _distance = Vector2.Distance(i_TapPosition, _screenPosition);
                    if (_distance <= _minDistance)
                    {
                        _minDistance = _distance;
                        _Result = platform;
                    }
                }
            }

            return _Result;
        }

        /// <summary>
        /// Stops the ball by zeroing its speed, pauses all tweens and the animator, and resets the
        /// tap count. ShowTutorial then counts this call as the first tap.
        /// </summary>
        public void FreezeAndShowTutorial(Platform i_NextPlatform)
        {
            if (GameManagerGUI.Instance.TutorialController.IsTutorialAvailable(i_NextPlatform))
            {
                Player.Speed = 0f;
                DOTween.PauseAll();
                Player.Animator.enabled = false;
                TutorialTapCounter = 0;
                ShowTutorial(i_NextPlatform);
            }
        }

        /// <summary>
        /// Input stays off throughout. After the delay, the panel slides to y=580 in 0.5 s, speed
        /// and animator are restored, and input comes back 0.5 s later. SetUpdate(true) makes both
        /// delayed calls ignore Time.timeScale.
        /// </summary>
        public void ContinuePlayerAndCloseTutorial(float delay)
        {
            InputManager.Instance.IsInputEnabled = false;
            DOVirtual.DelayedCall(delay, () =>
            {
                TutorialPanel.DOLocalMoveY(580, 0.5f).OnComplete(() =>
                {
                    Player.Speed = originalPlayerSpeed;
                    Player.Animator.enabled = true;
                    GameManagerGUI.Instance.CloseTutorial();
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        InputManager.Instance.IsInputEnabled = true;
                    }).SetUpdate(true);
                });
            }).SetUpdate(true);
        }

        /// <summary>
        /// Called once on freeze and again on each tap. A color cube closes once it shows the
        /// ball's color and the count is above 1, so at least one tap after the freeze is needed. A
        /// power-up cube closes on exactly the fifth call, for example the freeze plus four taps.
        /// </summary>
        public void ShowTutorial(Platform i_NextPlatform)
        {
            if (GameManagerGUI.Instance.TutorialController.IsTutorialAvailable(i_NextPlatform))
            {
                if (i_NextPlatform.IsColored)
                {
                    GameManagerGUI.Instance.TutorialController.Open("COLOR CUBE", "Tap to rotate cube to match your color", new Color(1f, 0.95686275f, 0.6117647f));
                    TutorialPanel.DOLocalMoveY(240, 1);
                    TutorialPanel.DOPunchRotation(new Vector3(2, 1, 1), 1, GameManager.k_PreStepBaseMin, 1);
                    ++TutorialTapCounter;
                    if (i_NextPlatform.CurrentColor == Player.Color && TutorialTapCounter > 1)
                    {
                        _TutorialColorShowed++;
                        ContinuePlayerAndCloseTutorial(0.75f);
                        if (_TutorialColorShowed >= AutoCloseTutorialAfterViews)
                        {
                            GameManagerGUI.Instance.TutorialController.ClosePermenent();
                        }
                    }
                }
                
                if(i_NextPlatform.IsPowerUpCube)
                {
                    TutorialPanel.DOLocalMoveY(240, 1);
                    TutorialPanel.DOPunchRotation(new Vector3(2, 1, 1), 1, GameManager.k_PreStepBaseMin, 1);
                    // The text shown depends on the cube side's rotation. A side at any angle
                    // other than 0, 90, 180 or 270 still counts a tap but opens no text.
                    if (i_NextPlatform.CurrentSide.Rotation == 90)
                    {
                        GameManagerGUI.Instance.TutorialController.Open("DOUBLE MONEY", "Doubles your gem for 4 seconds", new Color(1f, 1f, 0f));
                    }
                    else if (i_NextPlatform.CurrentSide.Rotation == 180)
                    {
                        GameManagerGUI.Instance.TutorialController.Open("DOUBLE SPEED", "Doubles your speed for 4 seconds", new Color(0.62352943f, 1f, 0.5921569f));
                    }
                    else if (i_NextPlatform.CurrentSide.Rotation == 270)
                    {
                        GameManagerGUI.Instance.TutorialController.Open("PROTECTION", "Protects you for 4 seconds", new Color(0.8980392f, 0.8980392f, 0.8980392f));
                    }
                    else if (i_NextPlatform.CurrentSide.Rotation == 0)
                    {
                        GameManagerGUI.Instance.TutorialController.Open("SLOW DOWN", "Slows you down for 4 seconds", new Color(0.03529412f, 0.5686275f, 1f));
                    }
                    ++TutorialTapCounter;
                    if (TutorialTapCounter == 5)
                    {
                        _TutorialPowerupShowed++;
                        ContinuePlayerAndCloseTutorial(1f);
                        if (_TutorialPowerupShowed >= AutoCloseTutorialAfterViews)
                        {	
                            GameManagerGUI.Instance.TutorialController.ClosePermenent();	
                        }
                    } 
                }    
            }
        }

        /// <summary>
        /// Rotates the next platform ahead only if the tutorial allows it; otherwise, or when no
        /// platform is found, the input rotation lock is released. While a tutorial is shown, every
        /// tap is also passed to ShowTutorial so it is counted.
        /// </summary>
        public void RotateNearestPlatform()
        {
            var platform = GetNextRotatablePlatform();

            if (platform != null)
            {
                if (GameManagerGUI.Instance.TutorialController.IsRotationAllowed(platform))
                {
                    SoundManager.PlaySound(SoundMappingExtended.Map.SoundEffectColorCubeTurn, SoundLayer.Main);
                    platform.Rotate();
                }
                else
                {
                    InputManager.Instance.IsRotationLocked = false;
                }

                if (GameManagerGUI.Instance.TutorialController.IsShown)
                {
                    ShowTutorial(platform);
                }
            }
            else
            {
                InputManager.Instance.IsRotationLocked = false;
            }
        }

        public void RotateNearestPlatformToTap(Vector2 i_TapPosition)
        {
            var platform = GetNextRotatablePlatformByTapDistance(i_TapPosition);
            // Uses Unity's Object bool conversion, so a destroyed platform is treated as missing
            // too.
            if (!platform)
            {
                Debug.LogWarningFormat("No rotatable platform found to rotate");
                return;
            }

            platform.Rotate();
        }

        public static Vector3 GetPlaneNormal(PlaneType plane)
        {
            return PlaneNormals[plane];
        }

        /// <summary>
        /// Linear scan of the queue. Returns the first platform with that path index, or null.
        /// </summary>
        public Platform GetPlatformByIdx(int pathIdx)
        {
            if (ActivePlatforms == null || ActivePlatforms.Count == 0)
            {
                return null;
            }

            foreach (var platform in ActivePlatforms)
            {
                if (platform.PathIdx == pathIdx)
                {
                    return platform;
                }
            }

            return null;
        }

        /// <summary>
        /// Prunes turn points that are destroyed or inactive, then aims the ball at the oldest
        /// remaining one. Turn points therefore take effect strictly in creation order.
        /// </summary>
        private void UpdateBallDirection()
        {
            if ( _turningPoints.Count <= 0 || Player == null)
            {
                return;
            }

            _turningPoints.RemoveAll(point => point == null || !point.gameObject.activeInHierarchy);
            if (_turningPoints.Count <= 0)
            {
                return;
            }

            var point = _turningPoints[0];
            if (point != null)
            {
                Player.DirectTo(point.CachedTransform.position);
            }
        }

        /// <summary>
        /// Sphere-casts from position along direction for an effectively unlimited distance. A hit
        /// counts only if it is a platform older than TotalPlatformCounter - (IntersectionRadius /
        /// PlatformSize + 2). With 3 and 1 at counter 40, only platforms with PathIdx below 35
        /// count, so the last few platforms near the turn are ignored.
        /// </summary>
        private bool IsPlatformOnAWay(Vector3 position, Vector3 direction)
        {
            var platformIndex = TotalPlatformCounter;
            var ray = new Ray(position, direction);
            var hits = Physics.SphereCastAll(ray, IntersectionRadius, 10000000f);
            var isPlatformOnAwayPath = false;
            if (hits.Length > 0)
            {
                foreach (var hit in hits)
                {
                    var plat = hit.transform.GetComponent<Platform>();
                    if (plat && plat.PathIdx < platformIndex - (IntersectionRadius / PlatformSize + 2))
                    {
                        isPlatformOnAwayPath = true;
                        break;
                    }
                }
            }

            return isPlatformOnAwayPath;
        }

        /// <summary>
        /// Resets the turn countdown, then draws a plane (0 to 2) and a sign of -1 or +1; the loop
        /// rejects 0. Any rejected layout calls MakeTurn again with fresh random draws, so a
        /// blocked area can cost several retries.
        /// </summary>
        private void MakeTurn()
        {
            _pathCounter = GetPathChangeDelay();
            var newPlane = (PlaneType)Random.Range(0, 3);

            var direction = 0;
            while (direction == 0)
            {
                direction = Random.Range(-1, 2);
            }

            var oldDirection = GetPlaneNormal(_currentPlane);
            var newDirection = GetPlaneNormal(newPlane);

            // Same plane: a 1-in-3 draw keeps the track straight. That early return leaves
            // noTurnCounter and the plane as they were, although the countdown has already been
            // reset.
            if (newPlane == _currentPlane)
            {
                var makeStraight = Random.Range(0, 3) == 0;
                if (makeStraight)
                {
                    return;
                }

                var newMoveDirection = _moveDirection;
                // Takes the first normal that is neither the current plane's own entry nor
                // parallel to the move direction, and signs it with the random direction, giving a
                // sideways turn within the plane.
                foreach (var planePair in PlaneNormals)
                {
                    if (planePair.Key == _currentPlane || planePair.Value == _moveDirection || planePair.Value == -1 * _moveDirection)
                    {
                        continue;
                    }

                    newMoveDirection = planePair.Value * direction;
                    break;
                }

                if (IsPlatformOnAWay(NextPlatformPosition, newMoveDirection))
                {
                    MakeTurn();
                    return;
                }

                _moveDirection = newMoveDirection;
                var newTurnPosition = NextPlatformPosition + oldDirection * TurnPointPlatformOffset;
                CreateTurnPoint(newTurnPosition, _moveDirection, newPlane, NextPlatformPosition);
            }
            else
            {
                // Plane change: the ball leaves along the old plane's normal, signed. Every early
                // return below also clears the pending shift, so neither a retry nor the next
                // platform inherits one.
                _platformShift = null;
                var newMoveDirection = oldDirection * direction;
                // Only the first entry for this plane pair is checked. If that entry rejects the
                // direction pair, the whole turn is drawn again.
                foreach (var pathData in ForbiddenDirections)
                {
                    if (!pathData.IsBelong(_currentPlane, newPlane))
                    {
                        continue;
                    }

                    if (pathData.IsValid(_moveDirection, newMoveDirection))
                    {
                        break;
                    }
                    else
                    {
                        MakeTurn();
                        return;
                    }
                }

                Vector3? platformShift = null;
                foreach (var platformShiftData in PlaneShifts)
                {
                    if (!platformShiftData.IsSame(_currentPlane, newPlane, newMoveDirection))
                    {
                        continue;
                    }

                    platformShift = platformShiftData.Shift;
                    break;
                }

                _platformShift = platformShift;

                // Leaving outward along the old normal. The turn point sits past the last
                // platform, half a platform back along the new normal.
                if (newMoveDirection == oldDirection)
                {
                    var turnPosition = LastPlatformPosition + oldDirection * TurnPointPlatformOffset - PlatformSize / 2 * newDirection;
                    // Whether the new plane's normal and the move direction differ, as judged by
                    // Utils.AbsEqual. If so, the turn point is pushed out by 2.5 ball radii along
                    // the new normal.
                    var isConnectionUnEqual = !Utils.AbsEqual(newDirection, _moveDirection);
                    if (isConnectionUnEqual)
                    {
                        turnPosition = turnPosition + _ballRadius * newDirection * 2.5f;
                    }

                    // Shifted variant. It first checks that both the shift and the path after it
                    // are clear. Then it spawns a forced blank, which consumes the shift, and
                    // restores the shift so the following platform is offset too. Two turn points
                    // take the ball across the shift and then into the new direction.
                    if (isConnectionUnEqual && _platformShift != null)
                    {
                        if (IsPlatformOnAWay(LastPlatformPosition, _platformShift.Value) ||
                            (IsPlatformOnAWay(LastPlatformPosition + (_platformShift.Value.normalized * PlatformSize * 2), newMoveDirection)))
                        {
                            _platformShift = null;
                            MakeTurn();
                            return;
                        }

                        SpawnPlatform(true, false);
                        _platformShift = platformShift;
                        var nextTurnPosition = turnPosition + (_platformShift.Value.normalized * PlatformSize);
                        CreateTurnPoint(turnPosition, (nextTurnPosition - turnPosition).normalized, _currentPlane,
                            NextPlatformPosition);
                        CreateTurnPoint(nextTurnPosition, newMoveDirection, newPlane,
                            NextPlatformPosition + _platformShift.Value.normalized * PlatformSize);
                    }
                    else
                    {
                        if (IsPlatformOnAWay(LastPlatformPosition, newMoveDirection))
                        {
                            _platformShift = null;
                            MakeTurn();
                            return;
                        }

                        // Single turn point, nudged 0.05 along the new normal.
                        CreateTurnPoint(turnPosition + newDirection * 0.05f, newMoveDirection, newPlane,
                            NextPlatformPosition);
                    }
                }
                else
                {
                    // Moving inward, against the old normal. Before the two turn points are made,
                    // the plane pair's transition material is picked for the next blank.
                    if (IsPlatformOnAWay(NextPlatformPosition, newMoveDirection))
                    {
                        _platformShift = null;
                        MakeTurn();
                        return;
                    }

                    foreach (var blankPlatform in SpecialBlankPlatformsMaterials)
                    {
                        if (!blankPlatform.IsBelong(_currentPlane, newPlane))
                        {
                            continue;
                        }

                        _blankPlatformSpecialMat = blankPlatform.Mat;
                        break;
                    }

                    // The first point's direction is the diagonal toward the second point, which
                    // lies further along the new normal by the offset plus one ball radius. The
                    // ball therefore cuts across the corner. Any shift found in PlaneShifts stays
                    // set and is used by the next CreatePlatform.
                    var firstTurnPosition = NextPlatformPosition + oldDirection * TurnPointPlatformOffset;
                    var nextSecondTurnPosition = NextPlatformPosition + oldDirection * TurnPointPlatformOffset + newDirection * TurnPointPlatformOffset +
                                             _ballRadius * newDirection;
                    var fakeDirection = (nextSecondTurnPosition - firstTurnPosition).normalized;
                    CreateTurnPoint(firstTurnPosition, fakeDirection, _currentPlane, NextPlatformPosition);
                    CreateTurnPoint(nextSecondTurnPosition, newMoveDirection, newPlane, NextPlatformPosition);
                }

                _moveDirection = newMoveDirection;
            }
            // Reached only when a turn is committed. It resets the path counter that drives zoom.
            noTurnCounter = 0;
            _currentPlane = newPlane;
        }

        /// <summary>
        /// Looks AmountOfPlatforms entries back from the newest sample, plus the look-ahead
        /// offsets. For example, with 50 entries, 20 platforms and 10/13, it compares entries 40
        /// and 43. Nothing happens until enough entries exist for both indices to be non-negative.
        /// </summary>
        private void ZoomInOutOnUpOrDownPlatforms()
        {
            const int TOTAL_TIME_TO_ZOOM_OUT = 1;

            int _countNoTurnArrayList = noTurnArrayList.Count;
            int _firstPossiblePath = _countNoTurnArrayList - AmountOfPlatforms + _preStepMinTemp;
            int _secondPossiblePath = _countNoTurnArrayList - AmountOfPlatforms + _preStepMaxTemp;
            if (noTurnArrayList == null || _countNoTurnArrayList <= _firstPossiblePath || _countNoTurnArrayList <= _secondPossiblePath ||
                _firstPossiblePath < 0 || _secondPossiblePath < 0)
            {
                return;
            }

        // Acts when the counter rose between the two samples, or when the speed is at or below 2
        // or at or above 4.9. At exactly 2, no speed branch matches, so the choice falls through
        // to the sample checks.
        if ((int) noTurnArrayList[_firstPossiblePath] < (int) noTurnArrayList[_secondPossiblePath] ||
            Player.Speed <= 2f || Player.Speed >= 4.9f)
        {
            float previousZoomOut = ZoomOutNeeded;
            if (Player.Speed < 2f)
            {
                ZoomOutNeeded = FieldOfViewZoomIn;
                _preStepMinTemp = k_PreStepBaseMin;
                _preStepMaxTemp = k_PreStepBaseMax;
            }
            else if (Player.Speed >= 4.9f)
            {
                ZoomOutNeeded = FieldOfViewZoomOut;
                _preStepMinTemp = k_PreStepBaseMin;
                _preStepMaxTemp = k_PreStepBaseMax;
            }
            else if ((int)noTurnArrayList[_firstPossiblePath] >= 1000)
            {
                ZoomOutNeeded = FieldOfViewExtreme;
                _preStepMinTemp = 4;
                _preStepMaxTemp = 7;
            }
            else if ((int)noTurnArrayList[_firstPossiblePath] > 0 && (int)noTurnArrayList[_firstPossiblePath] < 999)
            {
                ZoomOutNeeded = FieldOfViewMax;
                _preStepMinTemp = k_PreStepBaseMin;
                _preStepMaxTemp = k_PreStepBaseMax;
            }
            else if ((int)noTurnArrayList[_firstPossiblePath] == 0)
            {
                ZoomOutNeeded = FieldOfViewNormal;
                _preStepMinTemp = k_PreStepBaseMin;
                _preStepMaxTemp = k_PreStepBaseMax;
            }

                // A sample of exactly 999 matches no branch and leaves the target unchanged, so it
                // returns here, as does any choice equal to the current target.
                if (Mathf.Approximately(previousZoomOut, ZoomOutNeeded))
                {   
                    return;
                }
                Camera.main.DOFieldOfView(ZoomOutNeeded, TOTAL_TIME_TO_ZOOM_OUT).OnComplete(() => { });
            }
        }

        /// <summary>
        /// Integer Random.Range excludes the max, so the defaults 5 and 10 give a gap of 5 to 9
        /// platforms. GetPathChangeDelay below works the same way.
        /// </summary>
        private int GetScoreGemChangeDelay()
        {
            return Random.Range(MinGemDensity, MaxGemDensity);
        }

        private int GetPathChangeDelay()
        {
            return Random.Range(MinTurnoverPlatforms, MaxTurnoverPlatforms);
        }

        /// <summary>
        /// Refills the queue to AmountOfPlatforms + 1 before releasing; for example, a count of 18
        /// with 20 spawns 3. Filling first keeps the queue from emptying while old platforms are
        /// dropped.
        /// </summary>
        private void OnPlatformContact(Platform platform)
        {
            _lastContactedPlatform = platform;

            for (int platformCounter = ActivePlatforms.Count; platformCounter <= AmountOfPlatforms; ++platformCounter)
            {
                SpawnPlatform();
            }
            
            ReleasePlatform();
        }

        [SerializeField]
        protected Queue<Platform> ActivePlatforms;
        [SerializeField]
        protected Vector3 NextPlatformPosition;
        [SerializeField]
        protected Vector3 LastPlatformPosition;

        /// <summary>
        /// Drops platforms from the head while their PathIdx &lt;= the player's path position minus
        /// PlatformDestructionOffset; for example, at position 30 with offset 5, everything up to
        /// 25. Queue.Peek throws on an empty queue, so at least one platform must stay ahead of
        /// that mark.
        /// </summary>
        private void ReleasePlatform()
        {
            Platform platform = ActivePlatforms.Peek();

            while (platform.PathIdx <= Player.PathPosition - PlatformDestructionOffset)
            {
                ActivePlatforms.Dequeue();
                // Blanks, and the first colored platform dropped after a revive, are moved to the
                // trash parent and slid 20 units back along their move direction over 1.5 s. Other
                // colored platforms leave the queue but stay in the scene.
                if (!platform.IsColored || _destoryColorQueueAfterRevive)
                {
                    if (platform.IsColored)
                    {
                        _destoryColorQueueAfterRevive = false;
                    }
                    platform.transform.parent = PlatformsTrashParent;
                    platform.gameObject.transform.DOMove(platform.gameObject.transform.position - (platform.MoveDirection * 20), 1.5f);
                }
                platform = ActivePlatforms.Peek();

            }
        }




        /// <summary>
        /// forceBlank is used by MakeTurn for the shift platform. availableForOutfit=false keeps
        /// arrows and gems off a platform.
        /// </summary>
        protected void SpawnPlatform(bool forceBlank = false, bool availableForOutfit = true)
        {
            const int SCORE_GEM_DUE = 0;

            _requireTurn = false;

            if (SpecialPlatforms == null || SpecialPlatforms.Length == 0)
            {
                Debug.LogErrorFormat("No platforms found to spawn");
                return;
            }

            Platform platform;
            bool _isCurrentPlatformPowerUpCube = false;

            // While either tutorial flag is off, a platform that follows a turn platform is always
            // blank.
            if ((GameDataManager.Instance.IsColorCubeTutorialActivated == false ||
                GameDataManager.Instance.IsPowerUpCubeTutorialActivated == false))
            {
                if (CurrentCreatedPlatform != null)
                {
                    _isCurrentPlatformPowerUpCube = CurrentCreatedPlatform.IsTurnPlatform;
                }
            }

            // Blank path: a blank is spawned while the countdown runs, when forced, or by the rule
            // above.
            if (BlankPlatformsToSpawn > 0 || forceBlank || _isCurrentPlatformPowerUpCube)
            {
                // A turn is due when the path countdown has reached 0, unless this is MakeTurn's
                // own forced blank.
                _requireTurn = _pathCounter <= 0 && !forceBlank;

                if (_requireTurn && !_rotatableSpawned)
                {
                    availableForOutfit = false;
                    MakeTurn();
                }
                // When a due turn is deferred right after a special platform, this blank does not
                // use up the countdown.
                if (!(_rotatableSpawned && _requireTurn))
                {
                    --BlankPlatformsToSpawn;
                }

                bool showArrow = false;

                if (!_requireTurn && !forceBlank)
                {
                    // The arrow counter drops on every non-turn, non-forced blank, even when the
                    // other conditions fail. An arrow also needs at least two platforms left
                    // before the next turn.
                    if ((_arrowCounter -= 1) <= 0 && _pathCounter > 1 && availableForOutfit)
                    {
                        showArrow = true;
                        _arrowCounter = PathArrowSpawnDensity;
                    }
                }

                platform = CreatePlatform(BlankPlatform, showArrow);
                _rotatableSpawned = false;
            }
            else
            {
                // Weighted pick, with PlatformSelector giving non-repeatable platforms a weight of
                // 0 straight after themselves. It then draws the next blank run.
                var data = SpecialPlatforms.RandomElementByWeight(PlatformSelector);
                _lastSpawnedSpecialPlatformObjects = data.Platform.gameObject;
                platform = CreatePlatform(data.Platform);

                BlankPlatformsToSpawn = Random.Range(PlatformMinDistance, PlatformMaxDistance + 1);

                _rotatableSpawned = true;
            }

            // Samples the zoom counter once per spawn, before the position step for the following
            // platform.
            TrackPathForZoom();

            if (!platform.IsColored && _blankPlatformSpecialMat != null)
            {
                platform.SetMaterial(_blankPlatformSpecialMat);
            }

            platform.AvailableForOutfit = availableForOutfit;
            _blankPlatformSpecialMat = null;
            
            --_pathCounter;
            ++TotalPlatformCounter;

            // Links the new platform to the previous one. When the new one is colored or a
            // power-up, the previous platform's collider is flattened to a depth of 0.05.
            if (CurrentCreatedPlatform != null)
            {
                CurrentCreatedPlatform.NextPlatform = platform;

                if (CurrentCreatedPlatform.NextPlatform.IsColored || CurrentCreatedPlatform.NextPlatform.IsPowerUpCube)
                {
                    CurrentCreatedPlatform.CachedBoxCollider.size = new Vector3(1, 1, 0.05f);
                }

                platform.PrevPlatform = CurrentCreatedPlatform;
            }

            CurrentCreatedPlatform = platform;
            --_scoreGemsCounter;

            // A gem is spawned once the countdown reaches 0, but never on forced blanks, turn
            // platforms, platforms without outfits or power-up cubes. Until a platform passes
            // these checks, the countdown keeps falling below 0.
            if (_scoreGemsCounter <= SCORE_GEM_DUE &&
                Player != null &&
                !forceBlank &&
                !_requireTurn &&
                platform.AvailableForOutfit &&
                !platform.IsPowerUpCube)
            {
                SpawnScoreGem(platform);
            }
        }

        /// <summary>
        /// Landscape adds 1 for moves along ±y or -z. Portrait adds 1000 for -z, and 1 for ±x, +z
        /// or -y. Any other direction leaves the counter as it is.
        /// </summary>
        private void TrackPathForZoom()
        {
            if (Screen.width > Screen.height)
            {
                if (Mathf.Approximately(_moveDirection.y, 1) ||
                    Mathf.Approximately(_moveDirection.y, -1) ||
                    Mathf.Approximately(_moveDirection.z, -1))
                {
                    noTurnCounter += 1;
                }
            }
            else
            {
                if (Mathf.Approximately(_moveDirection.z, -1))
                {
                    noTurnCounter += 1000;
                }
                else if (Mathf.Approximately(_moveDirection.x, 1) ||
                         Mathf.Approximately(_moveDirection.x, -1) ||
                         Mathf.Approximately(_moveDirection.z, 1) ||
                         Mathf.Approximately(_moveDirection.y, -1))
                {
                    noTurnCounter += 1;
                }
            }

            noTurnArrayList.Add(noTurnCounter);
        }

        /// <summary>
        /// Weight for RandomElementByWeight: 0 blocks a non-repeatable platform from following
        /// itself; otherwise its Chance.
        /// </summary>
        private float PlatformSelector(PlatformData data)
        {
            if (!data.CanRepeat && data.Platform == _lastSpawnedSpecialPlatformObjects)
            {
                return 0;
            }

            return data.Chance;
        }

        /// <summary>
        /// Restarts the gem countdown and places a random gem prefab at the platform's position,
        /// passing the gem's own Score to Initialize.
        /// </summary>
        private void SpawnScoreGem(Platform p)
        {
            _scoreGemsCounter = GetScoreGemChangeDelay();

            var gemSampleId = Random.Range(0, ScoreGems.Length);

            GameObject newObject = Instantiate(ScoreGems[gemSampleId].gameObject, p.CachedTransform.position, Quaternion.identity);
            var sg = newObject.GetComponent<ScoreGem>();
            sg.Initialize(sg.Score,p, ScoreGemsParent);
        }

        /// <summary>
        /// Records TotalPlatformCounter as the turn index. The platform created next, which has not
        /// yet incremented the counter, is then flagged as the turn platform.
        /// </summary>
        private void CreateTurnPoint(Vector3 pos, Vector3 direction, PlaneType plane, Vector3 alignPos)
        {
            var obj = Instantiate(TurnPointSample.gameObject, pos, Quaternion.identity);
            TurnPoint tp = obj.GetComponent<TurnPoint>();
            tp.Initialize(direction, ++_turnCounter, TurnPointParent, plane, alignPos, TotalPlatformCounter, CurrentCreatedPlatform);
            _turningPoints.Add(tp);
            _lastPlatformTurnIndex = TotalPlatformCounter;
        }

        /// <summary>
        /// A pending shift overrides the normal position and is used only once. After the platform
        /// is placed, NextPlatformPosition advances by the platform's offset along the current move
        /// direction.
        /// </summary>
        private Platform CreatePlatform(GameObject prefab, bool showArrow = false)
        {
            if (_platformShift != null)
            {
                NextPlatformPosition = LastPlatformPosition + _platformShift.Value;
                _platformShift = null;
            }

            Platform platform;
            var newPlatform = Instantiate(prefab, NextPlatformPosition, Quaternion.identity);
            platform = newPlatform.GetComponent<Platform>();
            var isTurnPlatform = _lastPlatformTurnIndex == TotalPlatformCounter;
            platform.Initialize(TotalPlatformCounter, PlatformsParent, _moveDirection, _currentPlane, GetPlaneNormal(_currentPlane), Player, showArrow, isTurnPlatform);
            ActivePlatforms.Enqueue(platform);

            if (ColorCubePassed == 0 && 
                platform.IsColored && 
                FirstColorOfColorCube == 0)
            {
                // The color is taken from the cube's rotation one step ahead, wrapped to 0–360,
                // and passed to the ball's RandomizeColor.
                FirstColorOfColorCube = platform.DetectColorByRotation(NGUIMath.WrapAngle360(platform.Rotation + 1 * platform.RotationStep));
                Player.RandomizeColor(FirstColorOfColorCube);
            }

            LastPlatformPosition = NextPlatformPosition;
            NextPlatformPosition += platform.GetOffset() * _moveDirection;

            return platform;
        }

        /// <summary>
        /// An unknown name falls back to the default model. The new model replaces the first child
        /// of the model container and takes over its scale and animator controller.
        /// </summary>
        public void SetCharacter(string i_CharacterName)
        {
            GameObject _CharacterModel;
            
            CharactersDictionary.Dict.TryGetValue(i_CharacterName, out _CharacterModel);
            _CharacterModel = _CharacterModel ?? CharactersDictionary.CharacterDefault.CharacterModel;

            if (_CharacterModel != null && Player != null)
            {
                var _oldModel = Player.ModelContainer.transform.GetChild(0);
                var _newChar = Instantiate(_CharacterModel);
                _newChar.transform.SetParent(Player.ModelContainer.transform);
                _newChar.transform.localPosition = Vector3.zero;
                _newChar.transform.localRotation = Quaternion.Euler(Vector3.zero);
                _newChar.transform.localScale = _oldModel.localScale;
                _newChar.GetComponent<Animator>().runtimeAnimatorController = _oldModel.GetComponent<Animator>().runtimeAnimatorController;
                _newChar.GetComponent<Animator>().enabled = false;
                // Looks for a direct child named "mesh_Base", then "Base", and adds a MeshExploder
                // to it. The ball receives the first MeshExploder found under the new model.
                var _meshToExplode = _newChar.transform.FindChild("mesh_Base");
                if (_meshToExplode == null)
                {
                    _meshToExplode = _newChar.transform.FindChild("Base");
                }
                var _meshExploder = _meshToExplode.gameObject.AddComponent<MeshExploder>();
                _meshExploder.shadersAlreadyHandleTransparency = true;
                Player.MeshExploder = _newChar.GetComponentInChildren<MeshExploder>();
                _newChar.SetLayerRecursively(Player.ModelContainer.layer);
                Destroy(_oldModel.gameObject);
            }
            // Saves the resolved model's name, so a fallback stores the default's name. This line
            // runs even when Player is null and the swap above was skipped.
            GameDataManager.Instance.SelectedCharacter = _CharacterModel.name;
        }
    }
}
