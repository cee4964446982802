/*
 * Platform that only forwards ball contact to the base handling, unchanged.
 */
using UnityEngine;

namespace ColorTwist
{
    public class PowerUpDownPlatform : Platform
    {
        public override void OnBallContact(PlayerBall ball)
        {
            base.OnBallContact(ball);                        
        }
    }
}
