/*
 * Destroys its object at wake unless running in the editor or in a Windows debug build.
 */
using UnityEngine;

public class HideIfNotEditor : MonoBehaviour
{
    private void Awake()
    {
        if (!Application.isEditor)
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer || !Debug.isDebugBuild)
            {
                DestroyImmediate(gameObject);
            }
        }
    }
}
