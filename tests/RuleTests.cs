/*
 * Checks game rules case by case inside the running scene: Q reads GameManager's private
 * ActivePlatforms queue by reflection, Blank tells plain platforms from subclasses by exact type,
 * and Make clones a special-platform prefab. Tests drive the host through GameTest's Click, Wait
 * and RunUntil, or call game methods such as OnBallContact directly, then check Game, Gui, Score,
 * GameDataManager and the host's log. Log counts run over a whole test, reloads included, so
 * expected counts are running totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ColorTwist;
using TabTale;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on, related cases grouped.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Public and non-public, instance and static, so one constant serves the instance fields
        /// and the static m_Instance.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// The queue test keeps one result and watches it change frame by frame, so it relies on
        /// this being the game's own queue object.
        /// </summary>
        static Queue<Platform> Q { get { return (Queue<Platform>)typeof(GameManager).GetField("ActivePlatforms", Any).GetValue(Game); } }

        /// <summary>
        /// Exact type match, so any subclass such as ColoredPlatform is not blank.
        /// </summary>
        static bool Blank(Platform p) { return p.GetType() == typeof(Platform); }

        /// <summary>
        /// Index 0 is used as a colour cube and index 1 as the power-up cube.
        /// </summary>
        static T Make<T>(int special) { return Object.Instantiate(Game.SpecialPlatforms[special].Platform).GetComponent<T>(); }

        // ColoredPlatform.OnBallContact: god mode and invincibility pass (and score), protection spares without passing, a match scores, a plain mismatch kills.
        [Fact]
        public void ColourMismatchKillsUnlessGodInvincibleOrProtectedMatchScores()
        {
            Click("Play");
            PlayerBall ball = Game.Player;
            ColoredPlatform cube = Q.OfType<ColoredPlatform>().First();
            // Red unless the cube is Red, then Green, so every Hit(other) is a mismatch.
            BaseColor other = cube.CurrentColor == BaseColor.Red ? BaseColor.Green : BaseColor.Red;
            void Hit(BaseColor c) { ball.Color = c; cube.OnBallContact(ball); }
            Game.IsGodMode = true;
            Hit(other);
            Game.IsGodMode = false;
            ball.IsInvincible = true;
            Hit(other);
            ball.IsInvincible = false;
            ball.IsPowerUpProtection = true;
            Hit(other);
            // Two passes: god mode and invincibility were counted and scored; the protected hit
            // was spared without either.
            Assert.Equal(2, Game.ColorCubePassed);
            Assert.Equal(2 * cube.Score, Score.Score);
            ball.IsPowerUpProtection = false;
            Hit(cube.CurrentColor);
            Assert.Equal(3, Game.ColorCubePassed);
            Assert.Equal(3 * cube.Score, Score.Score);
            Assert.True(ball.gameObject.activeSelf);
            Assert.Equal(2, Game.PlayerLives);
            // With every flag off, a mismatch hides the ball and takes a life (2 to 1) but adds no
            // pass.
            Hit(other);
            Assert.False(ball.gameObject.activeSelf);
            Assert.Equal(1, Game.PlayerLives);
            Assert.Equal(3, Game.ColorCubePassed);
        }

        // Revive needs score >= MinimumScoreBeforeReviveIsShown and a network (the machine's: the stand-in asks it); the second death ends the game.
        [Fact]
        public void FirstDeathOffersReviveOnlyWithScoreAndNetworkSecondEndsGame()
        {
            bool net = Injector.Get<NetworkCheck>().HasInternetConnection();
            int min = Game.MinimumScoreBeforeReviveIsShown;
            // Sets the score, kills the ball, then runs 0.7 s of frames before the checks.
            void Die(int score) { Score.Score = score; Game.Player.Kill(); Wait(0.7f); }
            // A running total over the test: the log keeps lines across reloads, hence 1, then 3,
            // then still 3.
            int Ads() { return EngineHost.Lines.Count(l => l.Contains("Ads: interstitial")); }
            SkipTutorials();
            Click("Play");
            Die(min - 1);
            Assert.Equal(1, Ads());
            Assert.True(Gui.GameOverGUI.activeSelf);
            Assert.False(Gui.ReviveGUI.activeSelf);

            Reload();
            Click("Play");
            // With the GUI's network check removed, a score at the threshold still ends in game
            // over.
            Gui.networkCheck = null;
            Die(min);
            Assert.True(Gui.GameOverGUI.activeSelf);

            Reload();
            Click("Play");
            // Third run: one life left, a third interstitial, and revive shows only with a
            // network, game over otherwise.
            Die(min);
            Assert.Equal(1, Game.PlayerLives);
            Assert.Equal(3, Ads());
            Assert.Equal(net, Gui.ReviveGUI.activeSelf);
            Assert.Equal(!net, Gui.GameOverGUI.activeSelf);
            // Second death: no new interstitial, and Game.Player converts to false through Unity's
            // object test.
            Die(min);
            Assert.Equal(3, Ads());
            Assert.False(Game.Player);
            Assert.True(Gui.GameOverGUI.activeSelf);
            Assert.False(Gui.ReviveGUI.activeSelf);
        }

        // A score equal to the saved best neither opens the popup nor replaces the best; beating it does both.
        [Fact]
        public void HighScoreTieKeepsBestAndShowsNoPopupBeatingDoes()
        {
            GameDataManager.Instance.HighScore = Score.HighScore = 10;
            Click("Play");
            PlayerBall ball = Game.Player;
            ColoredPlatform cube = Q.OfType<ColoredPlatform>().First();
            // Set so one matched contact lands exactly on 10: with a cube score of 1, 9 becomes
            // 10.
            Score.Score = 10 - cube.Score;
            ball.Color = cube.CurrentColor;
            cube.OnBallContact(ball);
            Assert.Equal(10, Score.Score);
            Assert.False(Gui.HighScorePopUpGUI.activeSelf);
            Score.UpdateHighScore(true);
            Assert.Equal(10, Score.HighScore);
            // A second contact gives 10 + cube.Score, above the best: the popup opens and is
            // marked viewed, and UpdateHighScore then saves the new best.
            ball.Color = cube.CurrentColor;
            cube.OnBallContact(ball);
            Assert.True(Gui.HighScorePopUpGUI.activeSelf);
            Assert.True(Game.PlayerViewedHighScore);
            Score.UpdateHighScore(true);
            Assert.Equal(10 + cube.Score, GameDataManager.Instance.HighScore);
            // A lower later score, 3, leaves the saved best as it is.
            Score.Score = 3;
            Score.UpdateHighScore(true);
            Assert.Equal(10 + cube.Score, GameDataManager.Instance.HighScore);
        }

        // AchievementManagerLight at match end: thresholds inclusive, each reported once, nothing while signed out, not even an unlock.
        [Fact]
        public void AchievementsReportedOnceAtThresholdsNotWhenSignedOut()
        {
            var social = Injector.Get<SocialService>();
            var end = Injector.Get<MatchEndSignal>();
            var g = GameDataManager.Instance;
            // The trailing space stops an id from matching a longer id that begins with it.
            int N(string id) { return EngineHost.Lines.Count(l => l.Contains("progress ACHIEVEMENT_ID_" + id + " ")); }
            // A score of 25 reaches both 10 and 25 points, thresholds being inclusive; 49 attempts
            // falls short of 50 games.
            g.HighScore = 25;
            g.Attempts = 49;
            g.UnlockedCharactersCounter = 2;
            social.IsAuthenticated = false;
            SignalProvider.OnCharacterUnLocked.Dispatch();
            end.Dispatch();
            Assert.Equal(0, N("10_POINTS") + N("RUNNER"));
            Assert.NotEqual(100, g.Achievement10Points);
            social.IsAuthenticated = true;
            // A second signed-in match end adds nothing: each id is still reported once.
            end.Dispatch();
            end.Dispatch();
            Assert.Equal((1, 1, 0, 0, 1), (N("10_POINTS"), N("25_POINTS"), N("50_POINTS"), N("50_GAMES"), N("RUNNER")));
            // At 49 points and 50 attempts only 50 games is new; 50 points still waits.
            g.HighScore = 49;
            g.Attempts = 50;
            end.Dispatch();
            Assert.Equal((1, 1, 0, 1, 0), (N("10_POINTS"), N("25_POINTS"), N("50_POINTS"), N("50_GAMES"), N("100_GAMES")));
        }

        // The side met picks PowerUps[i] by angle (180 speed-up, 0 slow-down, 90 double gems, 270 protection), undone after PowerUpDuration.
        [Fact]
        public void PowerUpCubeSideMetPicksItsEffectForItsDuration()
        {
            PlayerBall ball = Game.Player;
            float v = ball.Speed;
            // Sets the angle one step short and calls Rotate, which adds RotationStep, then puts
            // the cube on the ball and runs a frame for the contact.
            PowerUpDownPlatform Meet(int angle)
            {
                var cube = Make<PowerUpDownPlatform>(1);
                cube.Initialize(ball.PathPosition, null, Vector3.forward, PlaneType.Y, Vector3.up, ball, false, false);
                cube.Rotation = angle - cube.RotationStep;
                cube.Rotate();
                cube.transform.position = ball.transform.position;
                EngineHost.Frame();
                return cube;
            }
            PowerUpDownPlatform up = Meet(180);
            Assert.Equal((2 * v, 1, false), (ball.Speed, Score.MultiplicationScoreFactor, ball.IsPowerUpProtection));
            // After that meeting Sides[0] has lost its 3D object; Sides[1] keeps its own.
            Assert.False(up.Sides[0].PowerUp3DObject);
            Assert.True(up.Sides[1].PowerUp3DObject);
            // Effects add up: 90 doubles the score factor at speed 2v, then 270 adds protection.
            Meet(90);
            Assert.Equal((2 * v, 2, false), (ball.Speed, Score.MultiplicationScoreFactor, ball.IsPowerUpProtection));
            Meet(270);
            Assert.Equal((2 * v, 2, true), (ball.Speed, Score.MultiplicationScoreFactor, ball.IsPowerUpProtection));
            // Slow-down sets v/2 rather than halving 2v, which would give v back.
            Meet(0);
            Assert.Equal(v / 2, ball.Speed, 4);
            // 4.1 s is taken to exceed PowerUpDuration.
            Wait(4.1f);
            Assert.Equal((v, 1, false), (ball.Speed, Score.MultiplicationScoreFactor, ball.IsPowerUpProtection));
        }

        // A long track laid by the scene's own top-up: blank countdown, special gaps, gems and arrows on eligible platforms, no forbidden plane change.
        [Fact]
        public void TrackLaysBlankCountdownOutfitsEligiblePlatformsAndNoForbiddenTurn()
        {
            Vector3 f = Vector3.forward, b = Vector3.back, u = Vector3.up, d = Vector3.down, r = Vector3.right, l = Vector3.left;
            PlaneType X = PlaneType.X, Y = PlaneType.Y, Z = PlaneType.Z;
            // Read as (old plane, new plane, old direction, new direction) by the turn check
            // below; two entries per ordered pair of planes.
            var forbidden = new[]
            {
                (Y, X, r, u), (Y, X, l, d), (Y, Z, f, d), (Y, Z, b, u), (X, Y, u, r), (X, Y, d, l),
                (X, Z, f, l), (X, Z, b, r), (Z, X, l, f), (Z, X, r, b), (Z, Y, d, f), (Z, Y, u, b),
            };
            SkipTutorials();
            GameManager game = Game;
            game.AmountOfPlatforms = 1000;
            Click("Play");
            // Waits until the ball leaves platform 0, so a contact has topped the queue up.
            Assert.True(RunUntil(() => game.Player.PathPosition > 0, 5));
            List<Platform> all = Q.ToList();
            // Indices 0, 1, 2, … without gaps and at least 1001 of them: 1003 platforms must read
            // 0 to 1002.
            Assert.Equal(Enumerable.Range(0, Math.Max(all.Count, 1001)), all.Select(p => p.PathIdx));
            Assert.All(all.Take(10), p => Assert.True(Blank(p)));
            Assert.False(Blank(all[10]));
            List<int> specials = all.Where(p => !Blank(p)).Select(p => p.PathIdx).ToList();
            // Later index minus earlier minus 1 counts the blanks between neighbouring specials:
            // 10 and 14 leave 3.
            Assert.All(specials.Skip(1).Zip(specials), s => Assert.InRange(s.First - s.Second - 1, game.PlatformMinDistance, game.PlatformMaxDistance + 1));

            // Maps each gem to the platform 0.75 below it along that platform's plane normal,
            // within 0.01; First throws for a gem anywhere else.
            List<int> gems = Object.FindObjectsOfType<ScoreGem>().Select(g => all.First(x => (x.transform.position + GameManager.GetPlaneNormal(x.Plane) * 0.75f - g.transform.position).magnitude < 0.01f).PathIdx).OrderBy(i => i).ToList();
            List<int> arrows = all.Where(p => p.transform.Find("Arrow") is Transform a && a.gameObject.activeSelf).Select(p => p.PathIdx).ToList();
            Assert.True(gems.Count > 20 && arrows.Count > 20);
            Assert.All(gems.Concat(arrows), i => Assert.True(all[i].AvailableForOutfit && !all[i].IsPowerUpCube && !all[i].IsTurnPlatform));
            // Gems at least MinGemDensity apart, arrows at least 5 apart, and no arrow right
            // before a turn platform.
            Assert.All(gems.Skip(1).Zip(gems), s => Assert.True(s.First - s.Second >= game.MinGemDensity));
            Assert.All(arrows.Skip(1).Zip(arrows), s => Assert.True(s.First - s.Second >= 5));
            Assert.All(arrows, i => Assert.False(i + 1 < all.Count && all[i + 1].IsTurnPlatform));

            Vector3 dir = f;
            PlaneType plane = Y;
            int changes = 0;
            // Turn points under TurnPoints in Index order, keeping the last one per PlatformIndex;
            // GroupBy keeps the groups in first-seen order.
            var points = Object.FindObjectsOfType<TurnPoint>().Where(t => t.transform.parent.name == "TurnPoints").OrderBy(t => t.Index);
            foreach (TurnPoint t in points.GroupBy(t => t.PlatformIndex).Select(g => g.Last()))
            {
                if (t.Plane != plane)
                {
                    changes++;
                    Assert.DoesNotContain(forbidden, x => x.Item1 == plane && x.Item2 == t.Plane && x.Item3 == dir && x.Item4 == t.Direction);
                }
                // dir is a unit axis, so the cross product's magnitude below is a platform's
                // distance from the new leg's line.
                dir = t.Direction;
                plane = t.Plane;
                // MakeTurn refuses a new leg that would run into older track.
                Assert.DoesNotContain(all, p => p.PathIdx < t.PlatformIndex - 5 && Vector3.Dot(p.transform.position - t.transform.position, dir) > 0f
                    && Vector3.Cross(p.transform.position - t.transform.position, dir).magnitude < game.IntersectionRadius - 1.5f);
            }
            // Shows the forbidden-turn check ran on many plane changes.
            Assert.True(changes > 10, "plane changes: " + changes);
        }

        // Each contact tops the queue up to AmountOfPlatforms + 1 and releases platforms 5 behind: blanks trashed and destroyed, colour cubes left in place.
        [Fact]
        public void QueueTopsUpAndReleasesBehindTheBallTrashingBlanksKeepingCubes()
        {
            SkipTutorials();
            GameManager game = Game;
            Queue<Platform> q = Q;
            Click("Play");
            List<Platform> prev = q.ToList();
            // last starts at -1 so the count check runs on the first frame.
            int head = 0, last = -1;
            Platform trashed = null, kept = null;
            Vector3 at = default;
            Assert.True(RunUntil(() =>
            {
                // Set every frame: protection spares the ball on any mismatch, so the run lasts
                // until both kinds of release are seen.
                game.Player.IsPowerUpProtection = true;
                game.Player.Color = BaseColor.Blank;
                int pos = game.Player.PathPosition;
                // At position 7 the front is 3, so index 2, five behind, has gone.
                if (pos >= 5) Assert.Equal(pos - 4, q.Peek().PathIdx);
                // Adding back what left the front since the last frame gives the length before
                // release: AmountOfPlatforms + 1 or + 2.
                if (pos != last) Assert.InRange(q.Count + q.Peek().PathIdx - head, game.AmountOfPlatforms + 1, game.AmountOfPlatforms + 2);
                head = q.Peek().PathIdx;
                last = pos;
                foreach (Platform p in prev.Where(x => !q.Contains(x)))
                {
                    if (Blank(p) && trashed == null)
                    {
                        trashed = p;
                        Assert.Equal("PlatformsTrash", p.transform.parent.name);
                    }
                    if (p is ColoredPlatform && kept == null)
                    {
                        kept = p;
                        at = p.transform.position;
                        Assert.Equal("Platforms", p.transform.parent.name);
                    }
                }
                prev = q.ToList();
                return trashed != null && kept != null;
            }, 20));
            // The trashed blank now compares equal to null by Unity's object equality, so it was
            // destroyed; the kept cube stays put.
            Wait(2.1f);
            Assert.True(trashed == null);
            Assert.True(kept != null);
            Assert.Equal(at, kept.transform.position);
        }

        // LevelManager steps speed and special chances at multiples of ScoreIncrementLevel below 50 only.
        [Fact]
        public void TutorialsCloseOnlyOnTheirRules()
        {
            // No SkipTutorials, so the colour-cube tutorial comes up; the ball already matches the
            // first cube.
            TutorialController tc = Gui.TutorialController;
            ColoredPlatform cube = Q.OfType<ColoredPlatform>().First();
            Game.Player.Color = cube.CurrentColor;
            Click("Play");
            Assert.True(RunUntil(() => tc.IsShown, 15));
            Assert.Same(cube, Game.GetNextRotatablePlatform());
            Wait(1.5f);
            Assert.True(Gui.TutorialGUI.activeSelf);
            int r = cube.Rotation, r1 = NGUIMath.WrapAngle360(r + cube.RotationStep);
            // Matching the colour two steps ahead: one tap turns the cube to r1, still a step
            // short, so the tutorial stays.
            Game.Player.Color = cube.DetectColorByRotation(NGUIMath.WrapAngle360(r + 2 * cube.RotationStep));
            Click("Tap");
            Wait(1.5f);
            Assert.Equal(r1, cube.Rotation);
            Assert.True(Gui.TutorialGUI.activeSelf);
            // Now the ball matches the cube as it stands: a tap does not turn it, the tutorial
            // closes and the ball moves again.
            Game.Player.Color = cube.CurrentColor;
            Click("Tap");
            Assert.Equal(r1, cube.Rotation);
            Wait(1.5f);
            Assert.False(Gui.TutorialGUI.activeSelf);
            Assert.True(Game.Player.Speed > 0);

            // Power-up tutorial: three taps 0.6 s apart leave it open, and a fourth closes it.
            Platform power = Q.First(p => p.IsPowerUpCube);
            Assert.True(RunUntil(() => tc.IsShown, 15));
            Assert.Same(power, Game.GetNextRotatablePlatform());
            for (int i = 0; i < 3; i++)
            {
                Click("Tap");
                Wait(0.6f);
            }
            Wait(1.5f);
            Assert.True(Gui.TutorialGUI.activeSelf);
            Click("Tap");
            Wait(2f);
            Assert.False(Gui.TutorialGUI.activeSelf);
        }

        [Fact]
        public void GameDataReadBackByAFreshInstance()
        {
            GameDataManager g = GameDataManager.Instance;
            PropertyInfo[] ints = typeof(GameDataManager).GetProperties().Where(p => p.CanWrite && p.PropertyType == typeof(int)).ToArray();
            // Values 2, 3, … differ from each other and from 0 and 1, so a property lost or
            // swapped on reload fails.
            for (int i = 0; i < ints.Length; i++) ints[i].SetValue(g, i + 2);
            g.SelectedCharacter = "Runner";
            g.IsColorCubeTutorialActivated = true;
            g.IsPowerUpCubeTutorialActivated = false;
            g.IsGameStart = true;
            // Clearing the static instance makes the next Instance build a new object, which can
            // get these values only from the first one's save.
            typeof(GameDataManager).GetField("m_Instance", Any).SetValue(null, null);
            GameDataManager f = GameDataManager.Instance;
            Assert.NotSame(g, f);
            Assert.Equal(Enumerable.Range(2, ints.Length), ints.Select(p => (int)p.GetValue(f)));
            Assert.Equal(("Runner", true, false, true), (f.SelectedCharacter, f.IsColorCubeTutorialActivated, f.IsPowerUpCubeTutorialActivated, f.IsGameStart));
            // Guards that reflection found at least 15 int properties.
            Assert.True(ints.Length >= 15);
        }

        [Fact]
        public void AchievementStateInitializeKeepsLaterValueOfRepeatedKey()
        {
            var a = new AchievementTrackerData { id = "a", progress = 1 };
            var b = new AchievementTrackerData { id = "b" };
            var a2 = new AchievementTrackerData { id = "a", progress = 2 };
            var data = new AchievementStateData { achievementKeys = { "a", "b", "a" }, achievementValues = { a, b, a2 } };
            data.Initialize();
            Assert.Equal(2, data.achievements.Count);
            // The later entry for the repeated key "a" wins.
            Assert.Same(a2, data.achievements["a"]);
            Assert.Same(b, data.achievements["b"]);
            // After dropping "b", Initialize leaves only "a", so it rebuilds the dictionary rather
            // than adding to it.
            data.achievementKeys.RemoveAt(1);
            data.achievementValues.RemoveAt(1);
            data.Initialize();
            Assert.Equal(new[] { "a" }, data.achievements.Keys);
        }

        [Fact]
        public void PlatformSideLookupIsExactLastWinsAndRotationWraps()
        {
            var prefab = Game.SpecialPlatforms[0].Platform.GetComponent<Platform>();
            ((Transform)typeof(Platform).GetField("TargetTransform", Any).GetValue(prefab)).eulerAngles = new Vector3(0, 0, 89.99f);
            // The clone starts from the prefab's 89.99° turn, read as rotation 90, the Green side.
            var cube = Make<Platform>(0);
            Assert.Equal(BaseColor.Green, cube.CurrentColor);
            Assert.Equal(BaseColor.Green, cube.GetSideByRotation(90).Value.Color);
            // Lookup needs the exact angle: 45 finds nothing, 450 is not wrapped, and -90 finds no
            // side and gives Blank.
            Assert.Null(cube.GetSideByRotation(45));
            Assert.Null(cube.GetSideByRotation(450));
            Assert.Equal(BaseColor.Blank, cube.DetectColorByRotation(-90));
            cube.Sides = cube.Sides.Append(new Platform.Side { Color = BaseColor.Blue, Rotation = 0 }).ToArray();
            Assert.Equal(BaseColor.Blue, cube.DetectColorByRotation(0));
            // The Rotation setter wraps into 0 to 359: -90 to 270, 450 to 90, -450 to 270.
            foreach (var (set, get) in new[] { (-90, 270), (450, 90), (360, 0), (-450, 270), (719, 359) })
            {
                cube.Rotation = set;
                Assert.Equal(get, cube.Rotation);
            }
            // Rotate adds RotationStep and wraps: 270 + 90 gives 0, the appended Blue side; 0 - 90
            // gives 270, Yellow.
            cube.Rotation = 270;
            cube.RotationStep = 90;
            cube.Rotate();
            Assert.Equal((0, BaseColor.Blue), (cube.Rotation, cube.CurrentColor));
            cube.RotationStep = -90;
            cube.Rotate();
            Assert.Equal((270, BaseColor.Yellow), (cube.Rotation, cube.CurrentColor));
        }

        [Fact]
        public void RotationStepNegatedOnlyForPlaneXAcrossXAndPlaneZAlongX()
        {
            var cube = Make<Platform>(0);
            foreach (PlaneType plane in Enum.GetValues(typeof(PlaneType)))
            {
                foreach (Vector3 d in new[] { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left })
                {
                    cube.Plane = plane;
                    cube.MoveDirection = d;
                    // Reset before each call so every case starts from +90.
                    cube.RotationStep = 90;
                    cube.SetRotationStep();
                    bool negate = plane == PlaneType.X ? d.x == 0 : plane == PlaneType.Z && d.x != 0;
                    Assert.True((negate ? -90 : 90) == cube.RotationStep, plane + " " + d);
                }
            }
            cube.RotationStep = 90;
            // Initialize applies the same rule: plane X moving forward gives -90.
            cube.Initialize(0, null, Vector3.forward, PlaneType.X, Vector3.right, Game.Player, false, false);
            Assert.Equal(-90, cube.RotationStep);
        }

        // The camera's overlap loop keeps running after a tutorial stopped the ball (speed 0).
        [Fact]
        public void CameraHidesBlockingPlatformAfterATutorialStoppedTheBall()
        {
            Click("Play");
            Assert.True(RunUntil(() => Gui.TutorialGUI.activeSelf, 10));
            Wait(1);
            // Taps up to eight times, 0.6 s apart, until the tutorial closes.
            for (int i = 0; i < 8 && Gui.TutorialGUI.activeSelf; i++)
            {
                Click("Tap");
                Wait(0.6f);
            }
            Assert.True(RunUntil(() => !Gui.TutorialGUI.activeSelf, 3));
            // A blank platform halfway between camera and ball; its Target child must be switched
            // off within 2 s.
            Vector3 between = Vector3.Lerp(Camera.main.transform.position, Game.Player.transform.position, 0.5f);
            GameObject blocker = Object.Instantiate(Game.BlankPlatform, between, Quaternion.identity);
            Assert.True(RunUntil(() => !blocker.transform.Find("Target").gameObject.activeSelf, 2));
        }
    }
}
