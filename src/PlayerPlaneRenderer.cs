using ColorTwist;
using UnityEngine;

/// <summary>
/// Paints a platform's player plane, and the plane tiles the ball enters, in the ball's colour.
/// The plane stays hidden until the ball touches its platform.
/// </summary>
public class PlayerPlaneRenderer : MonoBehaviour
{
    private PlayerBall m_Player;

    public void Init(Platform i_Platform, PlayerBall i_Player)
    {
        m_Player = i_Player;
        i_Platform.PlayerPlane.enabled = false;
    }

    public void RenderPlane(Platform i_Platform)
    {
        RenderSpriteRenderer(i_Platform.PlayerPlane);
    }

    public void RenderSpriteRenderer(SpriteRenderer i_SpriteRenderer)
    {
        i_SpriteRenderer.color = Utils.ParseColor(m_Player.Color);
        i_SpriteRenderer.enabled = true;
    }
}
