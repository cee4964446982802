using DG.Tweening;

namespace ColorTwist
{
    /// <summary>
    /// Doubles the gems collected for PowerUpDuration.
    /// </summary>
    public class PowerUp_DoubleScore : PowerUp
    {
        public void IncreaseGemValue()
        {
            ScoreManager.Instance.MultiplicationScoreFactor = 2;
            ActiveParticleEffect(true);

            DOVirtual.DelayedCall(PowerUpDuration, () =>
            {
                ScoreManager.Instance.MultiplicationScoreFactor = 1;
                ActiveParticleEffect(false);
            }, false);
        }
    }
}
