/*
 * A collectible gem worth Score diamonds. Initialize places it off its platform along the plane
 * normal, faces it along the platform's move direction, reparents it and tints it with the first
 * ColorScheme whose Score matches. On contact it may spawn particles and a floating number, adds
 * Score times the multiplier as diamonds, and destroys itself.
 */
using System;
using ColorTwist;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using TabTale;

namespace ColorTwist
{
    public class ScoreGem : GemBase
    {
        public int Score;
        
        [Serializable]
        public struct ColorScheme
        {
            public int Score;
            public Color Color;
        }
        
        [SerializeField]
        public ColorScheme[] Colors;

        [SerializeField]
        public ParticleSystem ParticleDestruction;

        [SerializeField]
        protected GameObject FloatingNumber;

        [SerializeField]
        protected float PlatformOffset;

	    [Inject]
	    public TabTale.SoundManager SoundManager { get; set; }

		// i_Parent sets a parent for the bonus.
        public void Initialize(int value, Platform p, Transform i_Parent)
        {
            AlignToPlatform(p);
            // Assigning transform.parent keeps the world position, so the aligned placement holds.
            gameObject.transform.parent = i_Parent;
            Score = value;
            
            foreach (ColorScheme c in Colors)
            {
                if (c.Score == Score)
                {
                    GetComponent<Renderer>().material.color = c.Color;
                    return;
                }
            }
	        // Reached only when no scheme matches; the material keeps its current color.
	        Debug.LogErrorFormat("No color found for ScoreGem. Score {0}", Score);
        }

        private void AlignToPlatform(Platform platform)
        {
            Vector3 position = platform.CachedTransform.position;
            Vector3 planeNormal = GameManager.GetPlaneNormal(platform.Plane);
            Vector3 offset = planeNormal * PlatformOffset;

            gameObject.transform.position = position + offset;
            // Using the plane normal as up keeps the gem's top pointing away from the platform
            // surface.
            gameObject.transform.LookAt(gameObject.transform.position + platform.MoveDirection, planeNormal);
        }

        public override void OnBallContact(PlayerBall ball)
        {
			if ( ParticleDestruction != null) {
				var clone = Instantiate( ParticleDestruction, gameObject.transform.position, Quaternion.identity);
				// The mesh explosion runs only when the particle prefab is set; the particle clone
				// is removed after 2.5 s.
				GetComponent<MeshExploder>().Explode();
				Destroy(clone.gameObject, 2.5f);
			}
            if (FloatingNumber != null)
            {
                FloatingNumber.GetComponent<TextMesh>().text = (Score * ScoreManager.Instance.MultiplicationScoreFactor).ToString(); 
                // Always the first scheme's color, not the one matched in Initialize, so Colors
                // must be non-empty here.
                FloatingNumber.GetComponent<TextMesh>().color = Colors[0].Color;
                Instantiate(FloatingNumber, gameObject.transform.position, Quaternion.identity);

				// Score 5 with multiplier 2 shows 10 and plays the double sound.
				if(ScoreManager.Instance.MultiplicationScoreFactor > 1){
					SoundManager.PlaySound(SoundMappingExtended.Map.GemMoneyDouble, TabTale.SoundLayer.Main);
				}else{
					SoundManager.PlaySound(SoundMappingExtended.Map.GemCollect, TabTale.SoundLayer.Main);
				}				
            }


			ScoreManager.Instance.AddDiamonds((Score * ScoreManager.Instance.MultiplicationScoreFactor));

            Destroy(gameObject);
        }

    }    
}
