// Stand-in for the MeshExploder asset: an explosion only hides the exploded meshes.
using UnityEngine;

public class MeshExploder : MonoBehaviour
{
    public bool shadersAlreadyHandleTransparency;

    /// <summary>
    /// Hides the renderers of this object and its children.
    /// </summary>
    public void Explode()
    {
        Hide(transform);
    }

    private static void Hide(Transform target)
    {
        foreach (var renderer in target.GetComponents<Renderer>())
        {
            renderer.enabled = false;
        }
        foreach (Transform child in target)
        {
            Hide(child);
        }
    }
}
