/*
 * Drives whole runs of the game and checks the results: each test presses GUI buttons by name,
 * lets game time pass with Wait or RunUntil, then inspects the ball, score, GUI panels, save file
 * and logged lines for sound, ads, analytics and social calls. The static helpers at the top reach
 * the player ball through Game and wrap common steps. Play starts a run with tutorials skipped,
 * Die forces the last life to be lost, Ahead scans the upcoming track for a matching platform, and
 * SolveTutorial taps until the tutorial panel closes. Several tests rely on step order, such as
 * setting the score before a kill.
 */
using System;
using System.IO;
using System.Linq;
using ColorTwist;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The run itself: start, track, twist, cubes, lives, game over, restart, gems, power-ups, difficulty, tutorials.
    /// </summary>
    public class RunTests : GameTest
    {
        /// <summary>
        /// Re-reads Game.Player on every access, so tests that restart or reload the game still
        /// reach the current ball.
        /// </summary>
        static PlayerBall Ball { get { return Game.Player; } }

        /// <summary>
        /// All four conditions must hold: start menu hidden, ball component enabled, ball visual
        /// shown and input accepted. Tests check this after Play, Restart and the R key.
        /// </summary>
        static bool Running { get { return !Gui.StartGUI.activeSelf && Ball.enabled && Ball.Visual.activeSelf && InputManager.Instance.IsInputEnabled; } }

        static Platform Ahead(Func<Platform, bool> what)
        {
            // Assigned inside the polling lambda, so the match is still available after RunUntil
            // returns.
            Platform found = null;
            // Each poll looks at the 30 path indices after the ball's current one and skips empty
            // indices (null platforms), with 10 as the RunUntil limit.
            Assert.True(RunUntil(() => (found = Enumerable.Range(Ball.PathPosition + 1, 30).Select(Game.GetPlatformByIdx).FirstOrDefault(p => p != null && what(p))) != null, 10));
            return found;
        }

        static void Play()
        {
            // Skipping tutorials first keeps the new run from pausing at the first cube.
            SkipTutorials();
            Click("Play");
            Wait(0.1f);
        }

        static void Die()
        {
            // Lowering lives to 1 makes this kill the final one, so tests reach game over rather
            // than a revive offer. The one-second wait lets the death play out.
            Game.PlayerLives = 1;
            Ball.Kill();
            Wait(1);
        }

        /// <summary>Taps while the tutorial shows, until it closes.</summary>
        static void SolveTutorial()
        {
            // The cap of 20 taps, spaced 0.6 apart, stops the loop if the panel never closes.
            for (int i = 0; i < 20 && Gui.TutorialGUI.activeSelf; i++)
            {
                Click("Tap");
                Wait(0.6f);
            }
        }

        [Fact]
        public void PlayHidesMenuShowsBallAndTakesTaps()
        {
            Vector3 at = Ball.transform.position;
            // Before Play the ball must stay put, and a tap must neither show it nor turn a cube
            // (no turn sound).
            Wait(0.5f);
            Assert.Equal(at, Ball.transform.position);
            Click("Tap");
            Assert.False(Ball.Visual.activeSelf || Logged("Sound: color_cube_turn"));
            // Forcing the visual to spin lets the later check on nonzero local angles confirm that
            // rotation is applied during the run.
            Ball.IsRotateVisual = true;
            Click("Play");
            Wait(0.5f);
            Assert.True(Running);
            Assert.False(Logged("[Exception]"));
            Assert.NotEqual(Vector3.zero, Ball.Visual.transform.localEulerAngles);
            // Moving more than 0.5 along z within half a second shows the ball is travelling
            // forward.
            Assert.True(Ball.transform.position.z > at.z + 0.5f);
            Click("Tap");
            Assert.True(Logged("Sound: color_cube_turn"));
        }

        [Fact]
        public void BallFollowsTrackThroughTurnsAndPlanes()
        {
            SkipTutorials();
            // God mode keeps the ball alive for the 600 steps of 0.1, so the flags below can
            // record whether arrows, gems, filled trash and hidden targets appear at any point.
            Game.IsGodMode = true;
            Platform first = Game.GetPlatformByIdx(0);
            var planes = new System.Collections.Generic.HashSet<PlaneType>();
            var fovs = new System.Collections.Generic.HashSet<float>();
            bool arrow = false, gem = false, trash = false, hidden = false;
            // Records the plane of every platform rolled over. The listener is removed after the
            // loop so it does not outlive the test.
            Action<Platform> roll = p => planes.Add(p.Plane);
            SignalProvider.OnPlatformRollover.AddListener(roll);
            Click("Play");
            for (int i = 0; i < 600; i++)
            {
                Wait(0.1f);
                fovs.Add(Camera.main.fieldOfView);
                arrow |= Object.FindObjectsOfType<SpriteRenderer>().Any(s => s.name == "Arrow");
                gem |= Object.FindObjectsOfType<ScoreGem>().Length > 0;
                trash |= Object.FindObjectsOfType<Transform>().Any(t => t.name == "PlatformsTrash" && t.childCount > 0);
                hidden |= Object.FindObjectsOfType<Platform>().Any(p => !p.transform.Find("Target").gameObject.activeSelf);
            }
            SignalProvider.OnPlatformRollover.RemoveListener(roll);
            Assert.True(Ball.PathPosition > 100);
            Assert.True(planes.Count > 1);
            Assert.False(Logged("Ball missed"));
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // first platform was removed once passed.
            Assert.True(first == null);
            Assert.True(arrow && gem && trash);
            Assert.True(fovs.Count > 1);
            Assert.True(hidden);
        }

        [Fact]
        public void TapTurnsNextCubeOncePerTween()
        {
            Click("Play");
            Platform cube = Game.GetNextRotatablePlatform();
            Assert.True(cube.IsColored);
            Transform target = cube.transform.Find("Target");
            Vector3 up = target.rotation * Vector3.up;
            // Expected rotation after exactly one step, wrapped into 0–360; for example, 270 plus
            // a step of 120 gives 30.
            int turned = NGUIMath.WrapAngle360(cube.Rotation + cube.RotationStep);
            BaseColor colour = cube.CurrentColor;
            Click("Tap");
            // The second tap lands while the first turn is still animating. The assert on a single
            // step shows that tap is ignored.
            Click("Tap");
            Wait(0.3f);
            Assert.Equal(turned, cube.Rotation);
            // A zero dot product means the target's up vector now points 90 degrees from where it
            // did.
            Assert.Equal(0f, Vector3.Dot(up, target.rotation * Vector3.up), 3);
            Assert.NotEqual(colour, cube.CurrentColor);
            Assert.Equal(cube.DetectColorByRotation(turned), cube.CurrentColor);
        }

        [Fact]
        public void RightColourScoresWrongColourKills()
        {
            // A fixed seed makes the generated track and its colours repeatable, which the colour
            // expectations below rely on.
            UnityEngine.Random.InitState(3);
            Play();
            var cube = (ColoredPlatform)Ahead(p => p.IsColored);
            while (Ball.PathPosition < cube.PathIdx - 1)
            {
                // Taps only while this cube is the next one to turn and shows the wrong colour,
                // stopping one index before it.
                if (Game.GetNextRotatablePlatform() == cube && cube.CurrentColor != Ball.Color) Click("Tap");
                Wait(0.12f);
            }
            BaseColor colour = Ball.Color;
            Assert.Equal(colour, cube.CurrentColor);
            ColoredPlatform after = cube.GetNextColoredPlatform();
            // The colour the following cube would show after one turn. It must differ from the
            // ball's colour so that, with no more taps, the run later loses a life.
            BaseColor next = after.DetectColorByRotation(NGUIMath.WrapAngle360(after.Rotation + after.RotationStep));
            Assert.NotEqual(colour, next);
            // Counting earlier colour-change sounds lets the test require exactly one new sound
            // from passing this cube.
            int sounds = EngineHost.Lines.Count(l => l.Contains("Sound: color_change"));
            Assert.True(RunUntil(() => Score.Score > 0, 20));
            // Matching the cube yields exactly 5 points, shown as a floating "5" in the ball's
            // colour.
            Assert.Equal(5, Score.Score);
            Assert.Equal(sounds + 1, EngineHost.Lines.Count(l => l.Contains("Sound: color_change")));
            Assert.Contains(Object.FindObjectsOfType<TextMesh>(), t => t.text == "5" && t.color.Equals(Utils.ParseColor(colour)));
            Assert.Equal(next, Ball.Color);
            Wait(0.2f);
            // Destroyed after being passed, so it compares equal to null.
            Assert.True(cube == null);
            Assert.True(RunUntil(() => Game.PlayerLives < 2, 20));
            Assert.True(Logged("Sound: ball_kill"));
            // Losing a life leaves the score untouched.
            Assert.Equal(5, Score.Score);
        }

        [Fact]
        public void FirstDeathOffersReviveSecondEndsGame()
        {
            Play();
            Wait(1);
            // The score is set to the threshold before the kill so a revive can be offered.
            // Without internet the game goes straight to game over, hence the early return.
            Score.Score = Game.MinimumScoreBeforeReviveIsShown;
            Ball.Kill();
            Wait(1);
            Assert.Equal(1, Game.PlayerLives);
            Assert.True(Logged("Ads: interstitial"));
            if (!TabTale.Injector.Get<TabTale.NetworkCheck>().HasInternetConnection())
            {
                Assert.True(Gui.GameOverGUI.activeSelf);
                return;
            }
            Assert.True(Gui.ReviveGUI.activeSelf);
            Program.Run("ad Revive");
            Assert.False(Gui.ReviveGUI.activeSelf);
            // After the revive the ball stays invincible while moving for at least 2 seconds, and
            // is no longer invincible by 3.
            Assert.True(Ball.gameObject.activeSelf && Ball.IsInvincible);
            Vector3 at = Ball.transform.position;
            Wait(2);
            Assert.True(Ball.IsInvincible && Vector3.Distance(at, Ball.transform.position) > 0.5f);
            Wait(1);
            Assert.False(Ball.IsInvincible);
            Ball.Kill();
            Wait(1);
            Assert.True(Gui.GameOverGUI.activeSelf);
        }

        [Fact]
        public void SkippingReviveEndsGame()
        {
            Play();
            Score.Score = Game.MinimumScoreBeforeReviveIsShown;
            Ball.Kill();
            Wait(1);
            // The revive panel must show exactly when a connection is available.
            Assert.Equal(TabTale.Injector.Get<TabTale.NetworkCheck>().HasInternetConnection(), Gui.ReviveGUI.activeSelf);
            if (!Gui.ReviveGUI.activeSelf) return;
            Click("SkipRevive");
            Assert.True(Gui.GameOverGUI.activeSelf && Logged("Analytics: RV_revive_skip"));
        }

        [Fact]
        public void GameOverSavesReportsAndShowsPanel()
        {
            Play();
            Score.Score = 12;
            Die();
            Assert.True(Gui.GameOverGUI.activeSelf);
            string saved = File.ReadAllText(Path.Combine(Save, "gamedata.json"));
            // The game-over path saves high score 12 and 1 attempt, posts 12 to the leaderboard,
            // and reports the 10-point achievement with 100. The 25-point achievement is not
            // reported at a score of 12.
            Assert.Contains("\"HighScore\":12", saved);
            Assert.Contains("\"Attempts\":1", saved);
            Assert.True(Logged("Social: score YOUR_LEADERBOARD_ID 12"));
            Assert.True(Logged("Analytics: played"));
            Assert.True(Logged("Social: progress ACHIEVEMENT_ID_10_POINTS 100"));
            Assert.False(Logged("ACHIEVEMENT_ID_25_POINTS"));
        }

        [Fact]
        public void RestartRunsAtOnceHomeShowsMenu()
        {
            Play();
            Die();
            GameManager old = Game;
            Click("Restart");
            Wait(0.1f);
            // Restart and the R key each replace the GameManager (the old one compares null) and
            // start running at once. Home returns to the menu with the ball disabled.
            Assert.True(old == null && Running);
            old = Game;
            Program.Run("key R");
            Wait(0.1f);
            Assert.True(old == null && Running);
            Die();
            old = Game;
            Click("Home");
            Wait(0.1f);
            Assert.True(old == null && Gui.StartGUI.activeSelf && !Ball.enabled);
            // Loading the scene directly must bring back all three singletons.
            EngineHost.LoadScene(GameScene.Name);
            Assert.True(GameManagerGUI.Instance && GameManager.Instance && InputManager.Instance);
        }

        [Fact]
        public void GemAddsValueTimesMultiplier()
        {
            Play();
            Score.MultiplicationScoreFactor = 3;
            // Snapshot taken before collection. Single then requires exactly one of these gems to
            // have been destroyed, and its value times 3 must equal the diamond total.
            ScoreGem[] gems = Object.FindObjectsOfType<ScoreGem>();
            Assert.True(RunUntil(() => Score.TotalDiamonds > 0, 20));
            Assert.Equal(gems.Single(g => g == null).Score * 3, Score.TotalDiamonds);
            Assert.True(Logged("Sound: gem_money_double"));
        }

        [Fact]
        public void PowerUpCubeSpeedsBallForItsDuration()
        {
            Play();
            Game.IsGodMode = true;
            Platform cube = Ahead(p => p.IsPowerUpCube);
            // Keeps tapping until the cube's current side reads 180, then lets the ball roll over
            // it.
            while (cube.CurrentSide.Rotation != 180)
            {
                Click("Tap");
                Wait(0.2f);
            }
            GameObject side = cube.CurrentSide.PowerUp3DObject;
            float speed = Ball.Speed;
            float duration = Ball.PowerUps[0].powerUp.GetComponent<PowerUp>().PowerUpDuration;
            Assert.True(RunUntil(() => Ball.Speed != speed, 20));
            Assert.Equal(speed * 2, Ball.Speed, 3);
            Assert.True(side == null && Ball.Animator.GetBool("IsSpeedRun"));
            // Speed is still doubled 0.1 before the duration ends and restored 0.1 after it ends.
            Wait(duration - 0.1f);
            Assert.Equal(speed * 2, Ball.Speed, 3);
            Wait(0.2f);
            Assert.Equal(speed, Ball.Speed, 3);
            Assert.False(Ball.Animator.GetBool("IsSpeedRun"));
        }

        [Fact]
        public void PowerUpsApplyThenUndo()
        {
            Play();
            // The casts below depend on this order: two speed boosts at indices 0 and 1, double
            // score at 2, protection at 3.
            PowerUp[] ups = Ball.PowerUps.Select(p => p.powerUp.GetComponent<PowerUp>()).ToArray();
            float speed = Ball.Speed;
            ((PowerUp_SpeedBoost)ups[0]).SpeedChange();
            ((PowerUp_SpeedBoost)ups[1]).SpeedChange();
            ((PowerUp_DoubleScore)ups[2]).IncreaseGemValue();
            ((PowerUp_Protection)ups[3]).ActivateProtection();
            // With both speed changes applied the ball ends at half speed; for example, a speed of
            // 10 becomes 5.
            Assert.Equal(speed / 2, Ball.Speed, 3);
            Assert.Equal(2, Score.MultiplicationScoreFactor);
            Assert.True(Ball.IsPowerUpProtection);
            // Every effect must be undone once the first power-up's duration has passed, including
            // the speed tween.
            Wait(ups[0].PowerUpDuration + 0.1f);
            Assert.Equal(speed, Ball.Speed, 3);
            Assert.Equal(1, Score.MultiplicationScoreFactor);
            Assert.False(Ball.IsPowerUpProtection || Game.PowerUpSpeedChange.isActive);
        }

        [Fact]
        public void PowerUpEndsAlthoughATutorialShows()
        {
            // Tutorials are left on here so that one appears while double score is still active.
            Click("Play");
            Wait(1);
            ((PowerUp_DoubleScore)Ball.PowerUps[2].powerUp.GetComponent<PowerUp>()).IncreaseGemValue();
            Assert.True(RunUntil(() => Gui.TutorialGUI.activeSelf, 10));
            SolveTutorial();
            Wait(4);
            Assert.Equal(1, Score.MultiplicationScoreFactor);
        }

        [Fact]
        public void ScoreStepsSpeedUpBallWhileRunning()
        {
            SkipTutorials();
            float speed = Ball.Speed, radius = Game.IntersectionRadius;
            GameManager.PlatformData[] specials = Game.SpecialPlatforms;
            float cubes = specials[0].Chance, ups = specials[1].Chance;
            // Adding 4 before starting and 1 after changes nothing. The next 3 points bring the
            // added total to 8, which applies one step: speed ×1.004, radius ×0.996, and chances
            // +0.4 and +0.5. Adding 44 more leaves speed at that single step.
            Score.AddScore(4);
            Click("Play");
            Wait(0.1f);
            Score.AddScore(1);
            Assert.Equal(speed, Ball.Speed);
            Score.AddScore(3);
            Assert.Equal(speed * 1.004f, Ball.Speed, 4);
            Assert.Equal(radius * 0.996f, Game.IntersectionRadius, 4);
            Assert.Equal(cubes + 0.4f, specials[0].Chance, 4);
            Assert.Equal(ups + 0.5f, specials[1].Chance, 4);
            Score.AddScore(44);
            Assert.Equal(speed * 1.004f, Ball.Speed, 4);
        }

        [Fact]
        public void TutorialsStopBallUntilSolvedThenEndForGood()
        {
            Click("Play");
            Platform cube = Ahead(p => p.IsRotatable);
            Assert.True(cube.IsColored && RunUntil(() => Gui.TutorialGUI.activeSelf, 10));
            Vector3 at = Ball.transform.position;
            Wait(1);
            // While the tutorial shows, the ball waits one index before the cube with zero speed
            // and no movement.
            Assert.True(Ball.Speed == 0f && at == Ball.transform.position);
            Assert.Equal(cube.PathIdx - 1, Ball.PathPosition);
            SolveTutorial();
            Assert.True(RunUntil(() => Ball.PathPosition >= cube.PathIdx, 5));
            Assert.Equal(cube.Score, Score.Score);
            int closes = 1;
            // Counts tutorial views, up to 12, until the game marks the cube tutorial as done. The
            // view count must reach AutoCloseTutorialAfterViews, and the flag must be saved.
            for (; closes < 12 && !GameDataManager.Instance.IsColorCubeTutorialActivated; closes++)
            {
                Assert.True(RunUntil(() => Gui.TutorialGUI.activeSelf, 20));
                SolveTutorial();
            }
            Assert.True(GameDataManager.Instance.IsColorCubeTutorialActivated && closes >= Game.AutoCloseTutorialAfterViews);
            Assert.Contains("\"IsColorCubeTutorialActivated\":true", File.ReadAllText(Path.Combine(Save, "gamedata.json")));
            Assert.False(RunUntil(() => Gui.TutorialGUI.activeSelf, 5));
        }

        [Fact]
        public void FailingFirstCubeBringsTutorialsBack()
        {
            Play();
            int times = Game.ShowTutorialIfFailedFirstCubeXtimes;
            // With tutorials skipped and no taps, each run fails at the first cube. The flag stays
            // set until the last allowed failure, which clears it, resets the counter and brings
            // the tutorial back.
            for (int i = 1; i <= times; i++)
            {
                Assert.True(RunUntil(() => Gui.GameOverGUI.activeSelf, 30));
                Click("Restart");
                Wait(0.1f);
                Assert.Equal(i < times, GameDataManager.Instance.IsColorCubeTutorialActivated);
            }
            Assert.False(GameDataManager.Instance.IsPowerUpCubeTutorialActivated);
            Assert.Equal(0, GameManager.s_FirstAttemptFailedCounter);
            Assert.True(RunUntil(() => Gui.TutorialGUI.activeSelf, 20));
        }
    }
}
