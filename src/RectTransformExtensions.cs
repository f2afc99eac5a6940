using UnityEngine;

/// <summary>
/// RectTransform helpers of the project.
/// </summary>
public static class RectTransformExtensions
{
    /// <summary>
    /// The width of the rect, in its own local units.
    /// </summary>
    public static float GetWidth(this RectTransform rt)
    {
        return rt.rect.width;
    }
}
