/*
 * Draws a smoothed frame time and frame rate in the top-left corner using immediate-mode GUI.
 */
using UnityEngine;

/// <summary>
/// FPS counter.
/// </summary>
public class FPSCounter : MonoBehaviour
{
    private float deltaTime = 0.0f;
    private void Update()
    {
        // This is an exponential moving average: each frame closes 10% of the gap, so a steady 20
        // ms frame pulls the value toward 20 ms and 50 fps.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }
    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle style = new GUIStyle();
        Rect rect = new Rect(5, 5, w, h * 2 / 200);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 200;
        style.normal.textColor = new Color(0.0f, 1.0f, 0.5f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
