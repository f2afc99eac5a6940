/*
 * Toggles a screen-orientation lock from a button, persisting the choice in PlayerPrefs. Awake
 * reads the stored flag and Start applies it, so the Screen autorotation settings and button label
 * match the saved state on load; each click flips between Lock and UnLock.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Button))]
public class SwitchAutorotaton : MonoBehaviour {

    private bool lockRotation;

    // Texts shown on this button for each state.
    public string lockedButtonTextID;
    public string unlockedButtonTextID;

    public TextMeshProUGUI m_text;

    // The button's reference.
    private Button m_button;

    void Awake()
    {
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnClick);

        // Stored as an int, 0 or 1; a missing key means unlocked.
        lockRotation = System.Convert.ToBoolean(PlayerPrefs.GetInt("lock_autorotation", 0));
    }

    // Use this for initialization
    void Start () {
        if (lockRotation)
            Lock();
        else
            UnLock ();
	}
    // Apply fix to rotation.
    private void Lock()
    {
        PlayerPrefs.SetInt("lock_autorotation", System.Convert.ToInt16(true));
        // Saves the orientation at the moment of locking alongside the flag.
        PlayerPrefs.SetInt("screen_orientaton", (int)Screen.orientation);

        lockRotation = true;
        // The label gets the ID string itself, not a looked-up translation.
        m_text.text = lockedButtonTextID;

        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }

    // Turn off rotation fix.
    private void UnLock()
    {
        PlayerPrefs.SetInt("lock_autorotation", System.Convert.ToInt16(false));

        lockRotation = false;
        m_text.text = unlockedButtonTextID;

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }
 
    void OnClick()
    {
        if (lockRotation)
            UnLock();
        else
            Lock();
    }
}
