using UnityEngine;

/// <summary>
/// Base of the behaviours the scene holds once. Instance is the scene's T, looked up on first use
/// and kept; it is null while the scene has none, and looked up again once the kept one has been
/// destroyed.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            // The engine's null test is also true for a destroyed object.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
            }
            return m_instance;
        }
    }
}
