/*
 * Hands this object's sprite renderer to the player plane renderer whenever a player-tagged
 * collider enters its trigger.
 */
using UnityEngine;

public class PlayerPlaneCollisionRenderer : MonoBehaviour
{
    public PlayerPlaneRenderer PlayerPlaneRenderer;
    public SpriteRenderer SpriteRenderer;
    private void OnTriggerEnter(Collider other)
    {
        // Colliders with any other tag are ignored.
        if (other.tag == ColorTwist.Settings.PlayerTag)
        {
            PlayerPlaneRenderer.RenderSpriteRenderer(SpriteRenderer);
        }
    }
}
