/*
 * Keeps the first instance across scene loads; any later copy destroys its own GameObject in
 * Awake.
 */
using UnityEngine;

public class DontDestoryOnLoad : MonoBehaviour
{
    private static DontDestoryOnLoad m_Instance;

    void Awake()
    {
        if (m_Instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            m_Instance = this;
        }
    }
}
