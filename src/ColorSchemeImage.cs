/*
 * Tints the attached Image with the picked scheme color in Awake and again on each scheme change,
 * and drops its subscription when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorSchemeImage : MonoBehaviour
{

    public ColorSchemeColorPicker Color;

    private void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        SetImageColor(Color.GetColor());
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    private void ColorSchemeChanged(ColorScheme colorScheme)
    {
        SetImageColor(Color.GetColor());
    }

    private void SetImageColor(Color c)
    {
        var image = GetComponent<Image>();
        image.color = c;
    }
}
