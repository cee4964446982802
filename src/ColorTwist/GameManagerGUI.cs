/*
 * Drives the game's menu layer: it switches between panels such as the start screen, game over,
 * revive, store, tutorial, pause and quit prompts, and ties those switches to game signals, ad
 * events, analytics timers and scene reloads. Start subscribes to the game-over, revive and
 * back-button signals, then either shows the start screen or starts the game at once. A run ends
 * through OnGameOverRevive, which offers a revive or dispatches OnGameOver. Showing the game-over
 * panel begins loading the game scene in the background with activation held back, and a later
 * restart or return to the menu releases that load. Panel changes made through Show and Hide go
 * through SetGUI, which also resets the time scale and the m_IsGUIHidden flag that gates pausing.
 */
using TabTale;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ColorTwist;
using Constants = ColorTwist.Constants;
using TabTale.Publishing;
using System.Collections;
using UnityEngine.SceneManagement;

namespace ColorTwist
{
    public class GameManagerGUI : GameView
    {
        public GameObject GUI;
        public GameObject StartGUI;
        public GameObject GameOverGUI;
        public GameObject ReviveGUI;
        public GameObject StoreGUI;
        public GameObject TutorialGUI;
        public GameObject QuitGameGUI;
        public GameObject PauseGameGUI;
        [HideInInspector]
        public TutorialController TutorialController;
        public GameObject HighScorePopUpGUI;
        public GameObject AchievementPopUpGUI;
        public Constants.eOrigin CurrentPlayerOrigin;

        public string GameSceneName = "Game";
        /// <summary>
        /// Set by LoadSceneAsync once the game-over panel appears; while it is non-null,
        /// RestartGame and ShowStartMenuGUI finish this load instead of loading the scene
        /// themselves.
        /// </summary>
        AsyncOperation m_AsyncSceneLoading;

        Image m_GUIModal;
        /// <summary>
        /// Alpha of the root GUI image, read in Start and put back by CloseTutorial after
        /// OpenTutorial dims it.
        /// </summary>
        float m_GUIModlaOrginalAlpha;

        public GameObject GamePlay;

        /// <summary>
        /// True while SetGUI has no panel shown, which is the only time the pause panel can open;
        /// starts true.
        /// </summary>
        private bool m_IsGUIHidden = true;
        private static GameManagerGUI m_Instance = null;

        [Inject]
        public TabTale.SoundManager SoundManager { get; set; }
        [Inject]
        public RequestInterstitialSignal requestInterstitialSignal { get; set; }
        [Inject]
        public InterstitialDoneSignal interstitialDoneSignal { get; set; }
        [Inject]
        public LocationShownSignal locationShownSignal { get; set; }
        [Inject]
        public LocationClosedSignal locationClosedSignal { get; set; }
        [Inject]
        public IBillingService billingService { get; set; }

        /// <summary>
        /// Found by scene lookup when none is cached or the cached one was destroyed, so a scene
        /// reload does not keep a destroyed instance; Start refreshes the cache.
        /// </summary>
        public static GameManagerGUI Instance
        {
            get
            {
                m_Instance = m_Instance != null ? m_Instance : FindObjectOfType<GameManagerGUI>();
                return m_Instance;
            }
        }

        protected override void Start()
        {
            base.Start();

            m_Instance = FindObjectOfType<GameManagerGUI>();

            TutorialController = TutorialGUI.GetComponent<TutorialController>();

            // The root image is the one whose alpha the tutorial changes; every alpha step is
            // skipped when the root has no Image.
            m_GUIModal = GUI.GetComponent<Image>();
            if (m_GUIModal != null)
            {
                m_GUIModlaOrginalAlpha = m_GUIModal.color.a;
            }

            // These listeners are removed in OnDestroy, so a reloaded scene does not leave
            // handlers pointing at a destroyed view.
            SignalProvider.OnGameOver.AddListener(OnGameOver);
            SignalProvider.OnGameOverRevive.AddListener(OnGameOverRevive);
            SignalProvider.OnBackButtonPressed.AddListener(ToggleQuitGameGUI);

            // On the first run only, both sound layers are unmuted and the music is started.
            if (GameManager.s_IsFirstRun == true)
            {
                SoundManager.UnMuteSoundLayer(SoundLayer.Main);
                SoundManager.UnMuteSoundLayer(SoundLayer.Music);
                SoundManager.PlaySound(SoundMappingExtended.Map.Music, SoundLayer.Music, true);
            }
            CurrentPlayerOrigin = Constants.eOrigin.start_screen;
            // RestartGame sets s_IsStartGameImmediately before reloading; clearing it here means
            // the reload skips the start screen once, and a later load shows it again.
            if (!GameManager.s_IsStartGameImmediately)
            {
                // With the final argument true, DOTween counts the delay in real time, so the
                // start-screen timer begins one second later even if the time scale is zero.
                DOVirtual.DelayedCall(1,delegate {
                    AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.start_screen_length);
                }, true);

                Show(StartGUI);
            }
            else
            {
                GameManager.s_IsStartGameImmediately = false;

                Hide();
            }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            // Ad display signals freeze and resume game time; OnUnRegister removes the same
            // handlers.
            locationShownSignal.AddListener(onLocationShownDispatched);
            locationClosedSignal.AddListener(onLocationClosedDispatched);
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();

            locationShownSignal.RemoveListener(onLocationShownDispatched);
            locationClosedSignal.RemoveListener(onLocationClosedDispatched);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            SignalProvider.OnGameOver.RemoveListener(OnGameOver);
            SignalProvider.OnGameOverRevive.RemoveListener(OnGameOverRevive);
            SignalProvider.OnBackButtonPressed.RemoveListener(ToggleQuitGameGUI);
        }

        public void StartGame()
        {
            // Closes the start-screen timer and opens the timer for this attempt, then hides every
            // panel before gameplay starts.
            AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.start_screen_length);
            AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.attempt_length);

            Hide();
            GameManager.Instance.StartGame();
        }

        public void RestartGame()
        {
            // Kills all running tweens before the scene is replaced, so none keeps animating
            // objects of the old scene.
            DG.Tweening.DOTween.KillAll();
            GameManager.s_IsStartGameImmediately = true;

            AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.attempt_length);
            AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.end_screen_length);

            // After a game over a load is usually already prepared, and allowing activation
            // finishes it; otherwise the scene is loaded synchronously and replaces the current
            // one.
            if (m_AsyncSceneLoading != null)
            {
                m_AsyncSceneLoading.allowSceneActivation = true;
            }
            else
            {
                SceneManager.LoadScene(GameSceneName, LoadSceneMode.Single);
            }
        }

        private IEnumerator LoadSceneAsync(string name)
        {
            // Activation is held back so the scene loads while the game-over panel shows; Unity
            // stops progress at 0.9 until allowSceneActivation becomes true.
            m_AsyncSceneLoading = SceneManager.LoadSceneAsync(name);
            m_AsyncSceneLoading.allowSceneActivation = false;

            // The coroutine only waits for that point; the operation stays in m_AsyncSceneLoading
            // until RestartGame or ShowStartMenuGUI releases it.
            while (m_AsyncSceneLoading.progress < 0.9f)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        [Inject]
        public NetworkCheck networkCheck { get; set; }

        public void OnGameOverRevive()
        {
            // Turns off event logging on pause before the interstitial request;
            // onLocationClosedDispatched turns it back on when an ad closes.
            GameManager.Instance.IsLogEventEnabledOnApplicationPause = false;
            requestInterstitialSignal.Dispatch();

            // Without an injected network check the device counts as offline, so no revive is
            // offered.
            bool networkState = false;
            if ( networkCheck != null )
            {
                networkState = networkCheck.HasInternetConnection();
            }

            // A revive needs both a score at or above the threshold and a connection. Example:
            // with threshold 10, a score of 12 while online shows the revive panel, while a score
            // of 9 dispatches OnGameOver, which this class and ScoreManager both handle.
            if (ScoreManager.Instance.Score >= GameManager.Instance.MinimumScoreBeforeReviveIsShown && networkState)
            {
                ShowReviveGUI();
            }
            else
            {
                SignalProvider.OnGameOver.Dispatch();
            }
        }

        public void OnReviveSkip()
        {
            // Reports the skipped revive, then ends the run the same way a refused revive does.
            AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.RV_revive_skip, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.game_time, Constants.eAnalyticsValues.score, Constants.eAnalyticsValues.seconds_left);
            SignalProvider.OnGameOver.Dispatch();
        }

        void onLocationShownDispatched(LocationResult i_LocationResult)
        {
            AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.ad_show, Constants.eAnalyticsValues.game_time);
            // Freezes game time while an ad is showing; onLocationClosedDispatched sets it back to
            // 1.
            Time.timeScale = 0;
        }

        void onLocationClosedDispatched(LocationResult i_LocationResult)
        {
            Time.timeScale = 1;
            GameManager.Instance.IsLogEventEnabledOnApplicationPause = true;
        }

        public void OnGameOver()
        {
            // Ends the attempt timer and starts the end-screen timer, which RestartGame,
            // GoToMainMenuFromEndScreen or OpenStore later close.
            AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.attempt_length);
            AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.end_screen_length);

            ShowGameOverGUI();
        }

        public void GoToMainMenuFromEndScreen()
        {
            AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.end_screen_length);
            ShowStartMenuGUI();
        }

        public void ShowStartMenuGUI()
        {
            // When a game-over preload is waiting, letting it activate reloads the scene, and the
            // new scene's Start shows the start screen; otherwise the panel is shown in place.
            if (m_AsyncSceneLoading != null)
            {
                m_AsyncSceneLoading.allowSceneActivation = true;
            }
            else
            {
                Show(StartGUI);
            }
        }

        public void ShowGameOverGUI()
        {
            // The panel is shown once per game over, and a second call only logs an error. The
            // origin is set to end_screen so OpenStore closes the matching timer.
            if (!GameOverGUI.activeSelf)
            {
                CurrentPlayerOrigin = ColorTwist.Constants.eOrigin.end_screen;

                Show(GameOverGUI);

                AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.played, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.coins_collected, Constants.eAnalyticsValues.score, Constants.eAnalyticsValues.revive, Constants.eAnalyticsValues.origin, Constants.eAnalyticsValues.game_time, Constants.eAnalyticsValues.fail_reason);
                AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.character_shop_impression, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.game_time, Constants.eAnalyticsValues.origin);

                // Starts the background reload that a restart or a return to the menu will
                // activate.
                StartCoroutine(LoadSceneAsync(GameSceneName));
            }
            else
            {
                Debug.LogError("BUG: TRIED TO RELOAD GameOverGUI!");
            }
        }

        public void Show(GameObject i_GUIToShow)
        {
            SetGUI(true, i_GUIToShow);

            // The start-screen signal is sent after the switch, so listeners find the start panel
            // already active.
            if (i_GUIToShow == StartGUI)
            {
                SignalProvider.OnStartGUIShown.Dispatch();
            }
        }

        public void Hide()
        {
            SetGUI(false);
        }

        public void HideQuitGameGUI()
        {
            QuitGameGUI.SetActive(false);
            Time.timeScale = 1;
        }


        public void ShowQuitGameGUI()
        {
            QuitGameGUI.SetActive(true);
            Time.timeScale = 0;
        }

        public void ToggleQuitGameGUI()
        {
            // The new time scale is taken from the state before the flip: opening the prompt sets
            // 0 and closing it sets 1.
            Time.timeScale = QuitGameGUI.activeSelf ? 1 : 0;
            QuitGameGUI.SetActive(!QuitGameGUI.activeSelf);
        }

        public void TogglePauseGameGUI()
        {
            // Pausing is ignored while any panel is shown, so a menu is never covered by the pause
            // screen.
            if (m_IsGUIHidden)
            {
                Time.timeScale = PauseGameGUI.activeSelf ? 1 : 0;
                PauseGameGUI.SetActive(!PauseGameGUI.activeSelf);
            }
        }

        public void ShowPauseGameGUI()
        {
            if (m_IsGUIHidden)
            {
                PauseGameGUI.SetActive(true);
                Time.timeScale = 0;
            }
        }

        public void HidePauseGameGUI()
        {
            PauseGameGUI.SetActive(false);
            Time.timeScale = 1;
        }

        public void SetGUI(bool i_IsActive, GameObject i_Show = null)
        {
            // Each switch resumes time and hides all nine panels, including quit and pause, so
            // after the call at most the panel passed in is active.
            Time.timeScale = 1;
            m_IsGUIHidden = true;

            StartGUI.SetActive(false);
            GameOverGUI.SetActive(false);
            StoreGUI.SetActive(false);
            ReviveGUI.SetActive(false);
            TutorialGUI.SetActive(false);
            HighScorePopUpGUI.SetActive(false);
            AchievementPopUpGUI.SetActive(false);
            QuitGameGUI.SetActive(false);
            PauseGameGUI.SetActive(false);

            // m_IsGUIHidden stays true only when no panel is passed, as Hide does.
            if (i_Show != null)
            {
                i_Show.SetActive(true);
                m_IsGUIHidden = false;
            }

            // Sent on every switch, Hide included.
            SignalProvider.OnGUISwitch.Dispatch();
        }

        void ShowReviveGUI()
        {
            Show(ReviveGUI);
        }

        public void OpenAchievementPopUp(string text)
        {
            // Writes the text into the first Text found under the popup before showing it; nothing
            // here closes the popup on a timer.
            AchievementPopUpGUI.GetComponentInChildren<Text>().text = text;
            AchievementPopUpGUI.SetActive(true);
        }

        public void CloseAchievementPopUp()
        {
            AchievementPopUpGUI.SetActive(false);
        }

        public void CloseRevive()
        {
            ReviveGUI.SetActive(false);
        }

        public void OpenHighScore()
        {
            HighScorePopUpGUI.SetActive(true);
            // Slides the popup to local Y 320 over 0.75 seconds, then CloseHighScore waits 0.3
            // seconds and moves it to 550 over 0.6 seconds, so the whole show lasts about 1.65
            // seconds before it is deactivated.
            HighScorePopUpGUI.transform.DOLocalMoveY(320, 0.75f).OnComplete(() => CloseHighScore());
        }

        public void OpenAppPage()
        {
            AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.rate_us, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.game_time);
            Application.OpenURL(Constants.k_GooglePlayLink);
        }

        public void CloseHighScore()
        {
            // The snapping argument rounds positions to whole units during the move.
            HighScorePopUpGUI.transform.DOLocalMoveY(550, 0.6f, true).SetDelay(0.3f).OnComplete(() => HighScorePopUpGUI.SetActive(false));
        }

        public void OpenTutorial()
        {
            if (m_GUIModal != null)
            {
                var resultColor = m_GUIModal.color;
                // Dims the root image to alpha 100/255, about 0.39, while the tutorial shows;
                // CloseTutorial restores the value saved in Start.
                resultColor.a = 100F / 255F;
                m_GUIModal.color = resultColor;
            }
            Show(TutorialGUI);
        }

        public void CloseTutorial()
        {
            // Hide runs before the alpha is restored, so the root image regains its original look
            // with no panel shown.
            TutorialController.IsShown = false;
            Hide();

            if (m_GUIModal != null)
            {
                var resultColor = m_GUIModal.color;
                resultColor.a = m_GUIModlaOrginalAlpha;
                m_GUIModal.color = resultColor;
            }
        }

        public void OpenStore()
        {
            // Gameplay objects are turned off while the store shows, and CloseStore turns them
            // back on.
            if (GamePlay != null)
            {
                GamePlay.SetActive(false);
            }

            AnalyticsManager.Instance.ReportAnalytics(Constants.eAnalyticsEvents.character_shop, Constants.eAnalyticsValues.coin_balance, Constants.eAnalyticsValues.game_time, Constants.eAnalyticsValues.score, Constants.eAnalyticsValues.origin);
            // Closes whichever screen timer matches where the store was opened from, then starts
            // the shop timer.
            if (CurrentPlayerOrigin == Constants.eOrigin.start_screen)
            {
                AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.start_screen_length);
            }
            else
            {
                AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.end_screen_length);
            }
            AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.shop_length);

            SignalProvider.OnStoreOpen.Dispatch();
            Show(StoreGUI);
        }

        public void CloseStore()
        {
            if (GamePlay != null)
            {
                GamePlay.SetActive(true);
            }

            AnalyticsManager.Instance.EndReportAnalytics(Constants.eAnalyticsEvents.shop_length);
            // The start-screen timer restarts only for a store opened from the start screen;
            // ShowStartMenuGUI may then reload the scene if a game-over preload is waiting.
            if (CurrentPlayerOrigin == Constants.eOrigin.start_screen)
            {
                AnalyticsManager.Instance.StartReportAnalytics(Constants.eAnalyticsEvents.start_screen_length);
            }
            ShowStartMenuGUI();
        }

        public void OnRewardVideoClick()
        {
            Debug.LogWarning("RewardVideoClick");
        }

        public void Share()
        {
            Debug.LogWarning("Share");
        }
        public void QuitGame()
        {
            // When ExecutedGPOnGameStart is set, time events are closed and the process is ended
            // directly instead of through Application.Quit.
            if ( GameDataManager.Instance.ExecutedGPOnGameStart )
            {
                GameManager.Instance.CloseTimeEvents();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            Application.Quit();
        }

        private void Update()
        {
            // The R key restarts the game, and Escape on key release sends the back-button signal
            // that Start wired to ToggleQuitGameGUI; Unity reports the Android back button as
            // Escape.
            if (Input.GetKeyDown(KeyCode.R))
            {
                RestartGame();
            }

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                SignalProvider.OnBackButtonPressed.Dispatch();
            }
        }
    }
}
