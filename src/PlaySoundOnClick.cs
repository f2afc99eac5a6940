/*
 * Plays the configured clip through the required AudioSource on pointer release, if SwitchSound
 * allows sounds and an attached Button or Toggle is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundOnClick : MonoBehaviour, IPointerUpHandler
{
	public AudioClip m_sound;

	private AudioSource m_source;
	private Button m_button;
	private Toggle m_toggle;

	void Awake()
	{
		m_source = GetComponent<AudioSource>();
		m_button = GetComponent<Button>();
		m_toggle = GetComponent<Toggle>();

		m_source.playOnAwake = false;
		m_source.clip = m_sound;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(gameObject.activeSelf && SwitchSound.AllowSounds)
		{
			// Without a Button or Toggle on this object, nothing plays.
			if((m_button != null && m_button.interactable)
				|| (m_toggle != null && m_toggle.interactable))
			{
				m_source.Play();
			}
		}
	}
}
