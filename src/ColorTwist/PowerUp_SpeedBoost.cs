using DG.Tweening;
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

            DOVirtual.DelayedCall(PowerUpDuration, () =>
            {
                player.Speed = gameManager.PowerUpSpeedChange.OriginalSpeed;
                gameManager.PowerUpSpeedChange.isActive = false;
                player.Animator.SetBool(SpeedFactor > 1 ? "IsSpeedRun" : "IsSlowDown", false);
                ActiveParticleEffect(false);
            }, false);
        }
    }
}
