/*
 * Platform whose contact runs base handling, then re-randomizes the ball color.
 */
namespace ColorTwist
{
    public class RainbowPlatform : Platform
    {

        public override void OnBallContact(PlayerBall ball)
        {
            base.OnBallContact(ball);
            ball.RandomizeColor();
        }
    }
}
