/*
 * Sets the attached Image's sprite to the current color scheme's background, once in Awake and
 * again whenever GameController reports a scheme change, and unsubscribes on destroy so the static
 * event keeps no destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorSchemeBackground : MonoBehaviour {

    public void Awake()
    {
        GameController.ColorSchemeChanged += ColorSchemeChanged;
        UpdateBackground();
    }

    private void OnDestroy()
    {
        GameController.ColorSchemeChanged -= ColorSchemeChanged;
    }

    void ColorSchemeChanged(ColorScheme colorScheme)
    {
        UpdateBackground();
    }

    private void UpdateBackground()
    {
        var image = GetComponent<Image>();
        image.sprite = MonoBehaviourSingleton<GameController>.Instance.CurrentColorScheme.BackgroundSprite;
    }
}
