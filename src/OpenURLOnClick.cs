/*
 * Opens the configured URL when the attached button is clicked, and does nothing when the URL is
 * null or empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OpenURLOnClick : MonoBehaviour
{
	public string URL;
	Button btn;

	void Awake() {
		btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);
	}

	void OnClick() {
		if (!string.IsNullOrEmpty(URL))
			Application.OpenURL(URL);
	}
}
