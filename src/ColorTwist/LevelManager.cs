/*
 * Raises difficulty as the score climbs. Each time the score lands on a multiple of
 * ScoreIncrementLevel below 50 while the player is alive and moving, AutomaticLevelIncrement
 * speeds up the ball, shrinks platform distances and the intersection radius, and adds to
 * special-platform chances. The factors are percents, applied through ReturnPercatnage.
 */
using UnityEngine;
using ColorTwist;

namespace ColorTwist
{
    public class LevelManager : TabTale.GameView
    {
        [SerializeField]
        public GameManager GameManager;

        [Header("Speed Reduce percent")]
        public float PlayerBallSpeed_factor = 0.4f;

        [Header("Min and Max distance for rotatable cube (reduce)")]
        [SerializeField]
        public float PlatformMinDistance_factor = 0.5f;
        [SerializeField]
        public float PlatformMaxDistance_factor = 0.4f;

        [Header("Special platforms apperance chance (adds)")]
        [SerializeField]
        public float RotatableCube_factor = 0.4f;
        [SerializeField]
        public float RainbowCube_factor = 0.5f;
        [SerializeField]
        public float AbilityCube_factor = 0.5f;

        [Header("Level complexity (reduce) precent")]
        [SerializeField]
        public float intersectionRadius_factor = 0.4f;

        public int ScoreIncrementLevel = 4;

        /// <summary>
        /// Float copies of GameManager's platform distances, reduced a little each step so the
        /// integer distances can drop by one once enough fraction has built up.
        /// </summary>
        private float _PlatformMinDistanceTemp;
        private float _PlatformMaxDistanceTemp;
        
        protected override void OnRegister()
        {
            SignalProvider.OnScoreUpdate.AddListener(OnScoreUpdate);
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
            SignalProvider.OnScoreUpdate.RemoveListener(OnScoreUpdate);
        }

        protected override void Start()
        {
            base.Start();

            // Sets level 1 and seeds the float copies before any score update arrives.
            ScoreManager.Instance.SetLevel(1);

            _PlatformMinDistanceTemp = GameManager.PlatformMinDistance;
            _PlatformMaxDistanceTemp = GameManager.PlatformMaxDistance;
        }

        private void OnScoreUpdate(int i_Score)
        {
            if (GameManager.PlayerIsAlive && GameManager.Player.Speed > 0 && ScoreManager.Instance.Score < 50)
            {
                // ScoreIncrementLevel must be nonzero. Only the new total is checked, so with the
                // default 4 a jump from 3 to 5 skips a step.
                if ((ScoreManager.Instance.Score % ScoreIncrementLevel) == 0)
                {
                    AutomaticLevelIncrement();
                }
            }
        }

        private void AutomaticLevelIncrement()
        {
            _PlatformMinDistanceTemp = _PlatformMinDistanceTemp - ReturnPercatnage(PlatformMinDistance_factor, _PlatformMinDistanceTemp);
            // GameManager's distance changes only when the rounded copy reaches one below it.
            // Example: distance 10 with factor 0.5 gives copies of 10, then 9.95, and so on, and
            // the distance becomes 9 once the copy falls below 9.5, since Convert.ToInt32 rounds
            // to nearest with ties to even.
            if (GameManager.PlatformMinDistance - 1 == System.Convert.ToInt32(_PlatformMinDistanceTemp))
            {
                GameManager.PlatformMinDistance = System.Convert.ToInt32(_PlatformMinDistanceTemp);
            }

            _PlatformMaxDistanceTemp = _PlatformMaxDistanceTemp - ReturnPercatnage(PlatformMaxDistance_factor, _PlatformMaxDistanceTemp);
            if (GameManager.PlatformMaxDistance - 1 == System.Convert.ToInt32(_PlatformMaxDistanceTemp))
            {
                GameManager.PlatformMaxDistance = System.Convert.ToInt32(_PlatformMaxDistanceTemp);
            }

            // Index 0 gets the rotatable-cube factor and index 1 the ability-cube factor, added as
            // plain amounts rather than percents.
            GameManager.SpecialPlatforms[0].Chance = (GameManager.SpecialPlatforms[0].Chance + RotatableCube_factor);
            GameManager.SpecialPlatforms[1].Chance = (GameManager.SpecialPlatforms[1].Chance + AbilityCube_factor);

            GameManager.Player.Speed = (GameManager.Player.Speed + ReturnPercatnage(PlayerBallSpeed_factor, GameManager.Player.Speed));
            GameManager.IntersectionRadius = (GameManager.IntersectionRadius - ReturnPercatnage(intersectionRadius_factor, GameManager.IntersectionRadius));
        }


        /// <summary>
        /// Returns percent of fromNumber, so a factor of 0.4 means 0.4%; a speed of 10 gains 0.04.
        /// </summary>
        private float ReturnPercatnage(float percent, float fromNumber)
        {
            return (fromNumber * percent / 100);
        }
    }
}
