/*
 * Resolves a color by field name from the current ColorScheme using reflection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

[System.Serializable]
public class ColorSchemeColorPicker
{
    public string ColorName;

    public Color GetColor()
    {
        // An empty name falls back to DefaultColor, and a name with no matching public field is
        // logged and gives black.
        FieldInfo info = typeof(ColorScheme).GetField((ColorName != string.Empty) ? ColorName : "DefaultColor");
        if (info == null)
        {
            Debug.Log(ColorName);
            return Color.black;
        }

        // Black is also returned when no GameController or scheme exists yet.
        if (MonoBehaviourSingleton<GameController>.Instance == null || MonoBehaviourSingleton<GameController>.Instance.CurrentColorScheme == null)
        {
            return Color.black;
        }
        return (Color)info.GetValue(MonoBehaviourSingleton<GameController>.Instance.CurrentColorScheme);
    }
}
