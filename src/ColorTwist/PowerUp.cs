/*
 * Base view for power-ups, holding their particle effects, duration and an injected sound manager.
 */
using UnityEngine;
using TabTale;

namespace ColorTwist
{
    public class PowerUp : GameView {

        public ParticleSystem ParticleVisualEffect;
        public ParticleSystem ObjectExplode;
        public float PowerUpDuration = 4f;
        [Inject] public TabTale.SoundManager SoundManager { get; set; }

        public void ActiveParticleEffect(bool active)
        {
            // Only this method guards against a missing ParticleVisualEffect; the emission and
            // color methods expect it to be assigned.
            if (ParticleVisualEffect != null)
            {
                if (active == true)
                    ParticleVisualEffect.Play();
                else
                    ParticleVisualEffect.Stop();
            }
        }
        public void EanbleDisableParticle(bool value)
        {
            ParticleSystem.EmissionModule emissionModule = ParticleVisualEffect.emission; //changing emission of particle on isActive
            emissionModule.enabled = value;
        }
        public void ChangeParticleColorTo(Color color)
        {
            ParticleVisualEffect.startColor = color;
        }

        public void InitParticleExplode()
        {
            ParticleSystem objParticle = Instantiate(ObjectExplode, transform.position, Quaternion.identity);
            // The spawned explosion is destroyed after 2 s, whatever the particle lifetime is.
            Destroy(objParticle.gameObject, 2.0f);
        }
        	
    }
}
