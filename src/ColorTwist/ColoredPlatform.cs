/*
 * Handles the ball touching a colored platform. On a color match, god mode or invincibility, the
 * platform counts as passed: score is added, the high-score popup may open, the ball gets its next
 * color, and the platform explodes and is destroyed. Otherwise the ball is killed, unless power-up
 * protection is on or the ball is inactive.
 */
using System;
using UnityEngine;

namespace ColorTwist {
    public class ColoredPlatform : Platform {

        public override void OnBallContact(PlayerBall i_Player) {
            base.OnBallContact(i_Player);

	        if(i_Player.Color == CurrentColor || ColorTwist.GameManager.Instance.IsGodMode || i_Player.IsInvincible){

		        GameManager.Instance.ColorCubePassed++;
				SoundManager.PlaySound(SoundMappingExtended.Map.SoundEffectColorChange, TabTale.SoundLayer.Main);

                // The floating number shows only when its prefab is set.
                if (FloatingNumber != null)
                {
                    FloatingNumber.GetComponent<TextMesh>().text = Score.ToString();
                    FloatingNumber.GetComponent<TextMesh>().color = Utils.ParseColor(GameManager.Instance.Player.Color);
                    Instantiate(FloatingNumber, i_Player.transform.position, Quaternion.identity);
                }

                ScoreManager.Instance.AddScore(Score);

				// The HighScore > 0 test keeps the popup from opening when the stored high score
				// is still 0, and PlayerViewedHighScore stops it from opening twice.
				if(ScoreManager.Instance.Score > GameDataManager.Instance.HighScore &&
                    GameDataManager.Instance.HighScore > 0 &&
                    !GameManager.Instance.PlayerViewedHighScore){
                    
					SoundManager.PlaySound(SoundMappingExtended.Map.HighScoreBoom, TabTale.SoundLayer.Main);

                    GameManager.Instance.PlayerViewedHighScore = true;
                    GameManagerGUI.Instance.OpenHighScore();
                }

		        // With TotalFirstOneRotationColorCube 5 and TotalSecondOneOrTwoRotationColorCube
		        // 10, passed cubes 1 to 5 take the next cube's OneTwistColor. Cubes 6 to 15 take
		        // an even random pick between OneTwistColor and TwoTwistColor, and later cubes a
		        // random color.
		        if(GameManager.Instance.ColorCubePassed <= ColorTwist.GameManager.Instance.TotalSecondOneOrTwoRotationColorCube + GameManager.Instance.TotalFirstOneRotationColorCube){

		            ColoredPlatform next = GetNextColoredPlatform();

		            if(next == null){
		                Debug.LogError("ERROR in GetNextColoredPlatform: Didn't find next color cube !, Current: "+this.name);
		                i_Player.RandomizeColor(BaseColor.Blank);
		            }else if(GameManager.Instance.ColorCubePassed <= GameManager.Instance.TotalFirstOneRotationColorCube){
		                i_Player.Color = next.OneTwistColor;
		            }else{
		                i_Player.Color = UnityEngine.Random.Range(0, 2) == 1 ? next.OneTwistColor : next.TwoTwistColor;
		            }
		        }else{
			        i_Player.RandomizeColor(BaseColor.Blank);
		        }

		        // props to tweening extensions!
		        DG.Tweening.DOVirtual.DelayedCall(0.05f, () =>
		        {
					PlatformRenderer.GetComponent<MeshExploder>().Explode();
				});
		        // The 0.15 s delay outlasts the 0.05 s explode call, so the explosion starts
		        // before the object is removed.
		        Destroy(gameObject, 0.15f);

            }else{
                
                if (!Player.IsPowerUpProtection && i_Player.isActiveAndEnabled){

                    // The counter grows for each death before any cube is passed and resets to 0
                    // on a death after at least one pass.
                    if(GameManager.Instance.ColorCubePassed == 0)
                        GameManager.s_FirstAttemptFailedCounter ++;
                    else
                        GameManager.s_FirstAttemptFailedCounter = 0;

                    i_Player.Kill();
                }
            }




        }
    }
}
