using DG.Tweening;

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

            DOVirtual.DelayedCall(PowerUpDuration, () =>
            {
                player.IsPowerUpProtection = false;
                player.SetPlayerVisualEffect(false);
                ActiveParticleEffect(false);
            }, false);
        }
    }
}
