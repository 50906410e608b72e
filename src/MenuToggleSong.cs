/*
 * Shows one song's on/off state from PlayerPrefs, stored as an int under the song's name where 1
 * means on, with on as the default. ToggleSong flips the state, updates the button text and label
 * colour, and plays an on or off sound.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MenuToggleSong : MonoBehaviour
{
	[SerializeField] MusicDTO m_Song;
	private string m_SongName;

	// Start is called before the first frame update
	void Start()
	{
		m_Audio = GetComponent<AudioSource>();
		m_SongName = m_Song.SongName;
		if (!PlayerPrefs.HasKey(m_SongName)) {
			PlayerPrefs.SetInt(m_SongName, 1);
		}
		m_LabelText.text = m_Song.ArtistName + " - " + m_SongName;
		// Songs that share a name share one key and one state.
		m_ButtonText.text = PlayerPrefs.GetInt(m_SongName) == 1 ? "On" : "Off";
		m_LabelText.color = PlayerPrefs.GetInt(m_SongName) == 1 ? m_OnColor : m_OffColor;
	}

	public void ToggleSong() {
		// Subtracting from 1 swaps 1 and 0.
		var newVal = 1 - PlayerPrefs.GetInt(m_SongName);
		PlayerPrefs.SetInt(m_SongName, newVal);
		m_ButtonText.text = newVal == 1 ? "On" : "Off";
		m_LabelText.color = newVal == 1 ? m_OnColor : m_OffColor;
		AudioClip newClip = newVal == 1 ? m_OnSFX : m_OffSFX;
		m_Audio.PlayOneShot(newClip);
	}

	[SerializeField] UnityEngine.UI.Text m_ButtonText;
	[SerializeField] UnityEngine.UI.Text m_LabelText;

	[SerializeField] Color m_OnColor;
	[SerializeField] Color m_OffColor;

	// SFX
	[SerializeField] AudioClip m_OnSFX, m_OffSFX;
	private AudioSource m_Audio;
}
