/*
 * Holds one set of interface colors and a background sprite as an asset. ColorSchemeColorPicker
 * reads these fields by their exact names through reflection, so renaming a field makes the
 * pickers that name it return black.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColorScheme", menuName = "Create color scheme", order = 1)]
public class ColorScheme : ScriptableObject
{
    public string Name;
    public Sprite BackgroundSprite;
    public Color DefaultColor = Color.cyan;
    public Color BackgroundColor = Color.white;
    public Color HeadGold = Color.white;
    public Color HeadMoney = Color.white;
    public Color HeadDay = Color.white;
    public Color Header_btn_normal = Color.white;
    public Color Header_btn_highlighted = Color.white;
    public Color Header_btn_pressed = Color.white;
    public Color StatsTextColor = Color.white;
    public Color Line = Color.white;
}
