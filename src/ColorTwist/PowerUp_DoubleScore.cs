using System.Collections;
using UnityEngine;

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
            GameManager.Instance.StartCoroutine(Undo());
        }

        /// <summary>
        /// Runs on GameManager and, as the tutorial's pause of all tweens meant, counts no time while a
        /// tutorial shows.
        /// </summary>
        private IEnumerator Undo()
        {
            for (float time = 0f; time < PowerUpDuration; time += GameManagerGUI.Instance.TutorialController.IsShown ? 0f : Time.deltaTime)
            {
                yield return null;
            }
            ScoreManager.Instance.MultiplicationScoreFactor = 1;
            ActiveParticleEffect(false);
        }
    }
}
