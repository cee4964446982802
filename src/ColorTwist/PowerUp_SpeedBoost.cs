using System.Collections;
using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// Multiplies the ball's speed by SpeedFactor for PowerUpDuration: above 1 speeds it up, below 1
    /// slows it down.
    /// </summary>
    public class PowerUp_SpeedBoost : PowerUp
    {
        [SerializeField]
        public float SpeedFactor = 2f;

        /// <summary>
        /// GameManager.PowerUpSpeedChange keeps the speed from before the first active change, so
        /// a second change during it builds on that speed and restores it.
        /// </summary>
        public void SpeedChange()
        {
            GameManager gameManager = GameManager.Instance;
            PlayerBall player = gameManager.Player;

            if (!gameManager.PowerUpSpeedChange.isActive)
            {
                gameManager.PowerUpSpeedChange.OriginalSpeed = player.Speed;
                gameManager.PowerUpSpeedChange.isActive = true;
            }
            player.Speed = gameManager.PowerUpSpeedChange.OriginalSpeed * SpeedFactor;
            ActiveParticleEffect(true);

            gameManager.StartCoroutine(Undo(gameManager, player));
        }

        /// <summary>
        /// Runs on GameManager and, as the tutorial's pause of all tweens meant, counts no time while a
        /// tutorial shows.
        /// </summary>
        private IEnumerator Undo(GameManager i_GameManager, PlayerBall i_Player)
        {
            for (float time = 0f; time < PowerUpDuration; time += GameManagerGUI.Instance.TutorialController.IsShown ? 0f : Time.deltaTime)
            {
                yield return null;
            }
            i_Player.Speed = i_GameManager.PowerUpSpeedChange.OriginalSpeed;
            i_GameManager.PowerUpSpeedChange.isActive = false;
            i_Player.Animator.SetBool(SpeedFactor > 1 ? "IsSpeedRun" : "IsSlowDown", false);
            ActiveParticleEffect(false);
        }
    }
}
