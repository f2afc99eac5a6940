using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Share button of an achieved objective: a click opens the share address with Text through
/// Application.OpenURL (as FacebookShare shares through FB).
/// </summary>
[RequireComponent(typeof(Button))]
public class TwitterShare : MonoBehaviour
{
    private const string c_shareAddress = "https://twitter.com/intent/tweet?text=";

    private Button m_btn;

    /// <summary>
    /// Set by ObjectiveElement to the localized "objective achieved" line.
    /// </summary>
    public string Text { get; set; } = string.Empty;

    private void Awake()
    {
        m_btn = GetComponent<Button>();
        m_btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Application.OpenURL(c_shareAddress + Uri.EscapeDataString(Text ?? string.Empty));
    }
}
