using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorSchemeImage : MonoBehaviour
{

    public ColorSchemeColorPicker Color;

    private void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        // Colour is applied on Awake and again on each scheme change.
        SetTextColor(Color.GetColor());
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    private void ColorSchemeChanged(ColorScheme colorScheme)
    {
        SetTextColor(Color.GetColor());
    }

    private void SetTextColor(Color c)
    {
        var image = GetComponent<Image>();
        image.color = c;
    }
}
