using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SwitchSound : MonoBehaviour {

	public TextMeshProUGUI m_text;

    // Our button's cached reference.
    private Button m_button;

    // Hook up the button and set the label according to the stored sound state.
    void Start()
    {
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnClick);

		// Sounds default to on when nothing is stored.
		AllowSounds = System.Convert.ToBoolean(PlayerPrefs.GetInt("sounds", 1));
		m_text.text = AllowSounds ? "SOUNDS ON" : "SOUNDS OFF";
    }

	/// <summary>
	/// Read by PlaySoundOnClick. It stays true until Start loads the saved choice.
	/// </summary>
	public static bool AllowSounds = true;

    // Toggle sounds, store the choice and update the label.
    void OnClick()
    {
		AllowSounds = !AllowSounds;
		PlayerPrefs.SetInt("sounds", System.Convert.ToInt16(AllowSounds));
		m_text.text = AllowSounds ? "SOUNDS ON" : "SOUNDS OFF";
	}
}
