/*
 * Applies four scheme colors to the normal, highlighted, pressed and disabled states of the
 * attached Selectable, in Awake and on every scheme change, each chosen by name through a
 * ColorSchemeColorPicker.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class ColorSchemeButton : MonoBehaviour
{
    public ColorSchemeColorPicker Normal;
    public ColorSchemeColorPicker Highlighted;
    public ColorSchemeColorPicker Pressed;
    public ColorSchemeColorPicker Disabled;

    private void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        UpdateColors();
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    private void ColorSchemeChanged(ColorScheme colorScheme)
    {
        UpdateColors();
    }

    void UpdateColors()
    {
        var button = GetComponent<Selectable>();
        // The color block is a struct copy, so it must be assigned back for the changes to take
        // effect.
        var colors = button.colors;
        colors.normalColor = Normal.GetColor();
        colors.disabledColor = Disabled.GetColor();
        colors.highlightedColor = Highlighted.GetColor();
        colors.pressedColor = Pressed.GetColor();

        button.colors = colors;
    }
}
