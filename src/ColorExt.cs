using System.Globalization;
using UnityEngine;

/// <summary>
/// Colour helpers of the project.
/// </summary>
public static class ColorExt
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#', to a colour (alpha 1 when not
    /// given). Text that is no such hex gives white.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        if (hex == null)
            return Color.white;

        hex = hex.Trim().TrimStart('#');
        if ((hex.Length != 6 && hex.Length != 8)
            || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
        {
            return Color.white;
        }

        if (hex.Length == 6)
            v = (v << 8) | 0xFF;

        return new Color(
            ((v >> 24) & 0xFF) / 255f,
            ((v >> 16) & 0xFF) / 255f,
            ((v >> 8) & 0xFF) / 255f,
            (v & 0xFF) / 255f);
    }
}
