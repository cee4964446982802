using System.Collections;
using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// A wrong colour cube does not kill the ball for PowerUpDuration.
    /// </summary>
    public class PowerUp_Protection : PowerUp
    {
        public void ActivateProtection()
        {
            PlayerBall player = GameManager.Instance.Player;
            player.IsPowerUpProtection = true;
            player.SetPlayerVisualEffect(true);
            ActiveParticleEffect(true);
            GameManager.Instance.StartCoroutine(Undo(player));
        }

        /// <summary>
        /// Runs on GameManager and, as the tutorial's pause of all tweens meant, counts no time while a
        /// tutorial shows.
        /// </summary>
        private IEnumerator Undo(PlayerBall i_Player)
        {
            for (float time = 0f; time < PowerUpDuration; time += GameManagerGUI.Instance.TutorialController.IsShown ? 0f : Time.deltaTime)
            {
                yield return null;
            }
            i_Player.IsPowerUpProtection = false;
            i_Player.SetPlayerVisualEffect(false);
            ActiveParticleEffect(false);
        }
    }
}
