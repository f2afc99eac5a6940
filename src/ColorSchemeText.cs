/*
 * Colors the attached legacy UI Text with the picked scheme color in Awake and on each scheme
 * change, and unsubscribes from the static event when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ColorSchemeText : MonoBehaviour {

    public ColorSchemeColorPicker Color;

    private void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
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
        var text = GetComponent<Text>();
        text.color = c;
    }
}
