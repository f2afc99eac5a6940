/*
 * Invokes OnKeyDown in each frame the configured key, Escape by default, goes down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ActionOnPressButton : MonoBehaviour {
    public KeyCode Key = KeyCode.Escape;
    public UnityEvent OnKeyDown;

    private void Update() {
        if (Input.GetKeyDown(Key) && OnKeyDown != null) {
            OnKeyDown.Invoke();
        }
    }
}
