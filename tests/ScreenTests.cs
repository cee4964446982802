/*
 * Tests screen-level behaviour by driving the game through its host with xUnit. The areas covered
 * are popups, achievements, music, the store, pause and quit, ads, links, app pause, the back key,
 * platform marking, a kept object and public calls. Each test clicks named controls, advances
 * simulated time with Wait or RunUntil, and then checks GUI activity, Time.timeScale, saved JSON
 * or log lines in EngineHost.Lines. Steer keeps a run alive until a caller's condition holds, so
 * score-based tests can reach a target. Count tallies log lines so that a test can compare counts
 * taken before and after an action.
 */
using System;
using System.IO;
using System.Linq;
using ColorTwist;
using Host;
using LitJson;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Popups, achievements, music, store, pause/quit, ads, links, app pause, back key,
    /// plane marks, kept object, public calls.</summary>
    public class ScreenTests : GameTest
    {
        /// <summary>Taps while the next colour cube does not show the ball's colour.</summary>
        static bool Steer(Func<bool> done)
        {
            // The lambda returns done() on every pass, so Steer succeeds as soon as the caller's
            // condition holds, within the limit of 50 passed to RunUntil.
            return RunUntil(() =>
            {
                Platform n = Game.GetNextRotatablePlatform();
                // It taps only when a colored next platform exists, shows a different colour and
                // is not rotation-locked. PublicCallsWork shows that a tap changes a platform's
                // colour, so tapping a matching platform would turn it away from the ball.
                if (n != null && n.IsColored && n.CurrentColor != Game.Player.Color && !InputManager.Instance.IsRotationLocked)
                    Click("Tap");
                return done();
            }, 50);
        }

        /// <summary>
        /// This counts lines rather than testing for presence, so a before/after pair can prove
        /// that nothing new was logged.
        /// </summary>
        static int Count(string text) { return EngineHost.Lines.Count(l => l.Contains(text)); }

        [Fact]
        public void HighScorePopUpShowsOncePerRunWithSound()
        {
            // With a stored high score of 1, the first points of the run beat it, so the popup is
            // due early.
            GameDataManager.Instance.HighScore = 1;
            SkipTutorials();
            Click("Play");
            int shown = 0;
            bool was = false;
            Assert.True(Steer(() =>
            {
                bool a = Gui.HighScorePopUpGUI.activeSelf;
                // Only rising edges of activeSelf are counted, so a popup that stays visible for
                // many frames counts once, while a second showing would make shown 2.
                if (a && !was) shown++;
                was = a;
                // Reaching score 20 is the stretch over which the popup must not show again.
                return Score.Score >= 20;
            }));
            Assert.Equal(1, shown);
            Assert.Equal(1, Count("Sound: high_score_boom"));
        }

        [Fact]
        public void ScoreAchievementShowsPopUpGrantsGemsAndReadsCloud()
        {
            SkipTutorials();
            Click("Play");
            int before = 0;
            Assert.True(Steer(() =>
            {
                // before is refreshed on every pass while the score is below 10, so it holds the
                // diamonds from the last check before the tenth point. Only the 10-gem grant
                // separates it from the final total.
                if (Score.Score < 10) before = Score.TotalDiamonds;
                return Score.Score >= 10;
            }));
            // Exactly 10 is expected because Steer stops on the first pass where the score reaches
            // 10.
            Assert.Equal(10, Score.Score);
            Assert.Equal(before + 10, Score.TotalDiamonds);
            Assert.True(Gui.AchievementPopUpGUI.activeSelf);
            Assert.Equal("10 POINTS!", Gui.AchievementPopUpGUI.GetComponentInChildren<UnityEngine.UI.Text>().text);
            // The popup is still visible at 1.4 s and gone by 1.6 s, which brackets how long it
            // stays on screen.
            Wait(1.4f);
            Assert.True(Gui.AchievementPopUpGUI.activeSelf);
            Wait(0.2f);
            Assert.False(Gui.AchievementPopUpGUI.activeSelf);

            AchievementsManager am = AchievementsManager.Instance;
            // Progress of 25 is written to the social service and read back through the cloud;
            // only ScoreAchievements[1] is expected to become completed.
            am.SetCloudAchievement("Score25", 25);
            Assert.Equal(25, ((SocialService)Injector.Get<ISocialService>()).Progress["Score25"]);
            am.ReadCloudAchievements();
            Assert.True(am.ScoreAchievements[1].AchievementCompleted);
            Assert.False(am.ScoreAchievements[0].AchievementCompleted);
        }

        [Fact]
        public void AchievementStateRoundTripsThroughSave()
        {
            var m = new AchievementStateModel();
            // An unknown key yields a tracker at progress 0, and later lookups return that same
            // cached instance.
            AchievementTrackerData t = m.GetAchievementTrackerData("a");
            Assert.Equal(0, t.progress);
            t.progress = 3;
            t.isDone = true;
            Assert.True(m.SaveAchievementProgress());
            Assert.Same(t, m.GetAchievementTrackerData("a"));
            // Resetting the injector and building a new model means the values can only come from
            // what SaveAchievementProgress stored. Key "b" was never saved, so it reads as 0 and
            // false.
            Injector.Reset();
            var n = new AchievementStateModel();
            Assert.Equal(3, n.GetAchievementProgress("a"));
            Assert.True(n.GetAchievementStatus("a"));
            Assert.Equal(0, n.GetAchievementProgress("b"));
            Assert.False(n.GetAchievementStatus("b"));
        }

        [Fact]
        public void MusicButtonMutesAndSwapsIcons()
        {
            var sound = Injector.Get<TabTale.SoundManager>();
            MusicToggle music = UnityEngine.Object.FindObjectOfType<MusicToggle>();
            Assert.True(music.MusicOnIcon.gameObject.activeSelf);
            Click("Music");
            Assert.True(sound.IsLayerMuted(SoundLayer.Music));
            Assert.False(music.MusicOnIcon.gameObject.activeSelf);
            Assert.True(music.MusicOffIcon.gameObject.activeSelf);
            // Counts taken before and after PlaySound on the muted layer must match, showing that
            // a muted layer logs no music sound.
            int n = Count("Sound: music");
            sound.PlaySound(SoundMappingExtended.Map.Music, SoundLayer.Music, true);
            Assert.Equal(n, Count("Sound: music"));
            Click("Music");
            Assert.False(sound.IsLayerMuted(SoundLayer.Music));
            Assert.True(music.MusicOnIcon.gameObject.activeSelf);
            Assert.False(music.MusicOffIcon.gameObject.activeSelf);
        }

        [Fact]
        public void StoreOpensSelectsCharacterAndCloses()
        {
            // The test waits 1.1 s on the start screen before opening the store;
            // start_screen_length is expected to be logged once the store opens.
            Wait(1.1f);
            Click("Store");
            Assert.True(Gui.StoreGUI.activeSelf);
            Assert.False(Gui.GamePlay.activeSelf);
            Assert.True(Logged("Analytics: character_shop"));
            Assert.True(Logged("Analytics: start_screen_length seconds="));
            Wait(0.1f);
            // After 0.1 s the character list is expected to be 400 wide.
            Assert.Equal(400f, Gui.StoreGUI.transform.Find("CharacterList").GetComponent<RectTransform>().sizeDelta.x);
            int flickers = 0;
            Action flicker = () => flickers++;
            SignalProvider.OnDiamondsFlicker.AddListener(flicker);
            // With 0 diamonds, buying Runner fails: one diamond flicker fires, diamonds stay 0 and
            // Roller stays selected.
            Click("SelectRunner");
            SignalProvider.OnDiamondsFlicker.RemoveListener(flicker);
            Assert.Equal((1, 0, "Roller"), (flickers, Score.TotalDiamonds, GameDataManager.Instance.SelectedCharacter));
            // Granting 110 diamonds lets the second attempt succeed. 110 minus the price leaves
            // 10, so Runner costs 100, and the unlocked count rises to 2.
            Program.Run("ad Diamonds 110");
            Click("SelectRunner");
            Assert.Equal((10, 2), (Score.TotalDiamonds, GameDataManager.Instance.UnlockedCharactersCounter));
            Assert.True(Logged("Social: progress ACHIEVEMENT_ID_RUNNER 100"));
            Transform models = Game.Player.ModelContainer.transform;
            Assert.Equal(1, models.childCount);
            Assert.Equal("Runner(Clone)", models.GetChild(0).name);
            Assert.Equal("Runner", GameDataManager.Instance.SelectedCharacter);
            Click("CloseStore");
            Assert.True(Logged("Analytics: shop_length seconds="));
            Assert.True(Gui.StartGUI.activeSelf);
            Assert.True(Gui.GamePlay.activeSelf);
            // After the reload, the Runner model is still shown. Switching to Roller and back then
            // leaves diamonds at 10, so an owned character is not charged again.
            Reload();
            Assert.Equal("Runner(Clone)", Game.Player.ModelContainer.transform.GetChild(0).name);
            Click("Store");
            Click("SelectRoller");
            Click("SelectRunner");
            Assert.Equal(("Runner", 10), (GameDataManager.Instance.SelectedCharacter, Score.TotalDiamonds));
        }

        [Fact]
        public void PauseOnlyWithoutPanelAndQuitClosesTimedEvents()
        {
            Wait(1.1f);
            // On the start screen Pause neither shows its panel nor stops time; it does both only
            // during play, as checked after the reload.
            Click("Pause");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Gui.PauseGameGUI.activeSelf);
            // The quit dialog sets timeScale to 0, and QuitNo restores it to 1.
            Click("Quit");
            Assert.True(Gui.QuitGameGUI.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Click("QuitNo");
            Assert.False(Gui.QuitGameGUI.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Click("Quit");
            Click("QuitYes");
            Assert.True(EngineHost.QuitRequested);
            // After QuitYes requests a quit, Program.Quit must log the start-screen duration and
            // leave no timed event open.
            Program.Quit();
            Assert.True(Logged("Analytics: start_screen_length seconds="));
            Assert.Empty(AnalyticsManager.Instance.EventsState);

            Reload();
            Click("Play");
            Click("Pause");
            Assert.True(Gui.PauseGameGUI.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Click("Resume");
            Assert.False(Gui.PauseGameGUI.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void InterstitialFreezesTimeAndDiamondAdIsSaved()
        {
            float shownScale = -1f;
            // The probe records timeScale at the moment the ad location is shown, because by the
            // later checks time has returned to 1.
            Action<LocationResult> probe = r => shownScale = Time.timeScale;
            Injector.Get<LocationShownSignal>().AddListener(probe);
            Click("Play");
            Wait(0.5f);
            Game.Player.Kill();
            Wait(0.7f);
            Injector.Get<LocationShownSignal>().RemoveListener(probe);
            Assert.True(Logged("Ads: interstitial"));
            Assert.True(Logged("Analytics: ad_show"));
            Assert.Equal(0f, shownScale);
            Assert.Equal(1f, Time.timeScale);

            int before = Score.TotalDiamonds;
            // A successful console command returns null. The grant must also reach gamedata.json
            // in the Save folder, e.g. 30 diamonds before leaves Diamonds at 80 on disk.
            Assert.Null(Program.Run("ad Diamonds 50"));
            Assert.Equal(before + 50, Score.TotalDiamonds);
            JsonData saved = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Save, "gamedata.json")));
            Assert.Equal(before + 50, (int)saved["Diamonds"]);
        }

        [Fact]
        public void RateUsOpensStoreLinkShareAndRewardVideoLog()
        {
            Click("RateUs");
            Assert.True(Logged("OpenURL: market://"));
            Assert.True(Logged("Analytics: rate_us"));
            Click("Play");
            // With one life left, a single Kill ends the run, and the game-over screen must appear
            // within a RunUntil limit of 2.
            Game.PlayerLives = 1;
            Game.Player.Kill();
            Assert.True(RunUntil(() => Gui.GameOverGUI.activeSelf, 2));
            Click("Share");
            Click("RewardVideo");
            // Share and RewardVideo are only checked for the warnings they log.
            Assert.True(Logged("[Warning] Share"));
            Assert.True(Logged("[Warning] RewardVideoClick"));
        }

        [Fact]
        public void AppPauseEndsTimedEventsAndResumeStartsThem()
        {
            Wait(1.1f);
            var a = AnalyticsManager.Instance;
            Assert.Contains(Constants.eAnalyticsEvents.start_screen_length, a.EventsState);
            // Pausing ends every open timed event, logs its duration and moves it to
            // EventsStateHistory. Resuming restarts events from the history and clears it.
            Program.Run("pause");
            Assert.Empty(a.EventsState);
            Assert.Contains(Constants.eAnalyticsEvents.start_screen_length, a.EventsStateHistory);
            Assert.True(Logged("Analytics: start_screen_length seconds="));
            Program.Run("resume");
            Assert.Contains(Constants.eAnalyticsEvents.start_screen_length, a.EventsState);
            Assert.Empty(a.EventsStateHistory);
        }

        [Fact]
        public void EscapeDispatchesBackButton()
        {
            // Escape toggles the quit dialog and time together. A press of R between toggles does
            // not stop Escape from opening the dialog again.
            Program.Run("key Escape");
            Assert.True(Gui.QuitGameGUI.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Program.Run("key Escape");
            Assert.False(Gui.QuitGameGUI.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Program.Run("key R");
            Program.Run("key Escape");
            Assert.True(Gui.QuitGameGUI.activeSelf);
        }

        [Fact]
        public void BallPaintsPlatformPlaneAndTiles()
        {
            Click("Play");
            // Once the ball has passed index 3, platform 2 is behind it and must show the ball's
            // colour on its plane and on its PlaneTile child.
            Assert.True(RunUntil(() => Game.Player.PathPosition >= 3, 10));
            Platform p = Game.GetPlatformByIdx(2);
            Color c = Utils.ParseColor(Game.Player.Color);
            Assert.True(p.PlayerPlane.enabled);
            Assert.Equal(c, p.PlayerPlane.color);
            Assert.Equal(c, p.PlayerPlane.transform.Find("PlaneTile").GetComponent<SpriteRenderer>().color);
            // A platform three ahead of the ball has not been reached, so its plane stays disabled
            // and its tile keeps another colour.
            Platform ahead = Game.GetPlatformByIdx(Game.Player.PathPosition + 3);
            Assert.False(ahead.PlayerPlane.enabled);
            Assert.NotEqual(c, ahead.PlayerPlane.transform.Find("PlaneTile").GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void KeptObjectSurvivesReloadsAlone()
        {
            // The instance found before the R key and the reload must still exist, converting to
            // true under Unity's object test. It must be the only DontDestoryOnLoad, and only one
            // AnalyticsManager may exist.
            DontDestoryOnLoad kept = UnityEngine.Object.FindObjectOfType<DontDestoryOnLoad>();
            Program.Run("key R");
            Reload();
            Assert.True(kept);
            Assert.Same(kept, Assert.Single(UnityEngine.Object.FindObjectsOfType<DontDestoryOnLoad>()));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AnalyticsManager>());
        }

        [Fact]
        public void PublicCallsWork()
        {
            Game.ChangeGodMode(true);
            Assert.True(Game.Player.IsInvincible);
            Game.ChangeGodMode(false);
            Assert.False(Game.Player.IsInvincible);

            Platform p = Game.GetNextRotatablePlatform();
            int r = p.Rotation;
            BaseColor color = p.CurrentColor;
            // Tapping the platform's own screen point advances its rotation by one step, wrapped
            // into 0 to 360. For example, a rotation of 350 with a step of 20 gives 10.
            Game.RotateNearestPlatformToTap(Camera.main.WorldToScreenPoint(p.transform.position));
            Assert.Equal(NGUIMath.WrapAngle360(r + p.RotationStep), p.Rotation);
            Assert.True(p.IsColored);
            Assert.NotEqual(color, p.CurrentColor);

            // Index lookups return the platform whose PathIdx matches, or null when the index is
            // out of range, as 9999 is here.
            Assert.Equal(3, Game.GetPlatformByIdx(3).PathIdx);
            Assert.Null(Game.GetPlatformByIdx(9999));

            int errors = Count("[Error]");
            // Log.Assert returns true and logs an error only when its condition is false,
            // formatting its arguments, so "bad 7" and "oops 8" add exactly two error lines.
            Assert.False(ColorTwist.Log.Assert(true, "fine"));
            Assert.Equal(errors, Count("[Error]"));
            Assert.True(ColorTwist.Log.Assert(false, "bad {0}", 7));
            Assert.True(Logged("bad 7"));
            ColorTwist.Log.Error("oops {0}", 8);
            Assert.Equal(errors + 2, Count("[Error]"));
            Assert.True(Logged("oops 8"));
        }
    }
}
