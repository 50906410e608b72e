/*
 * Loads the menu settings from PlayerPrefs when the menu starts, writing a default for each
 * missing key. It then shows them in the UI texts, sets the character preview sprite and sends the
 * music and SFX volumes to the audio mixer. Settings are stored as strings, except the two
 * volumes, which are integers where 10 means Max and 0 means Off.
 */
using System.Collections.Generic;
using System.Resources;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.UIElements;

public class MenuPlayerPrefs : MonoBehaviour {

	// Start is called before the first frame update
	private void Start() {
		InitValues();
		m_Audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Maps a character name to its index; mCharacterStringDict holds the reverse, and
	/// mCharacterSpriteDict maps each index to a sprite.
	/// </summary>
	Dictionary<string, int> mCharacterIntDict = new Dictionary<string, int>();
	Dictionary<int, string> mCharacterStringDict = new Dictionary<int, string>();
	Dictionary<int, Sprite> mCharacterSpriteDict = new Dictionary<int, Sprite>();

	[SerializeField] Text mShakeIntensityText;
	[SerializeField] SpriteRenderer mCharacterModelSprite;
	/// <summary>
	/// The order must match the indices below: element 0 is shown for Explodo, element 1 for
	/// Manwell, and so on.
	/// </summary>
	[SerializeField] Sprite[] mCharacterSprites;
	[SerializeField] Text mArenaText;
	[SerializeField] AudioMixer m_AudioMixer;
	[SerializeField] float m_MaxMusicVolume;
	[SerializeField] float m_MaxSFXVolume;
	[SerializeField] Text m_MusicText;
	[SerializeField] Text m_SFXText;

	[SerializeField] AnimationCurve mVolumeResponseCurve;

	private AudioSource m_Audio;

	[SerializeField] Text mNeonText;
	[SerializeField] AudioClip m_DownSFX, m_UpSFX, m_CycleSFX;

	private void Update() {

	}

	private void InitValues() {
		//Handle the ShakeIntensity category
		if (!PlayerPrefs.HasKey("ShakeIntensity")) {
			PlayerPrefs.SetString("ShakeIntensity", "Full");
		}
		mShakeIntensityText.text = PlayerPrefs.GetString("ShakeIntensity");

		//Handle the Character category
		for (int i = 0; i < mCharacterSprites.Length; i++) {
			mCharacterSpriteDict.Add(i, mCharacterSprites[i]);
		}
		mCharacterIntDict.Add("Explodo", 0);
		mCharacterIntDict.Add("Manwell", 1);
		mCharacterIntDict.Add("Penny", 2);
		mCharacterIntDict.Add("Brutine", 3);

		foreach (KeyValuePair<string, int> entry in mCharacterIntDict) {
			mCharacterStringDict.Add(entry.Value, entry.Key);
		}

		if (!PlayerPrefs.HasKey("Character")) {
			PlayerPrefs.SetString("Character", "Explodo");
		}
		// Goes from name to index to sprite; a stored name missing from the table, or fewer than
		// four sprites, throws KeyNotFoundException.
		mCharacterModelSprite.sprite = mCharacterSpriteDict[mCharacterIntDict[PlayerPrefs.GetString("Character")]];

		//Handle the Arena category
		if (!PlayerPrefs.HasKey("Arena")) {
			PlayerPrefs.SetString("Arena", "Random");
		}
		mArenaText.text = PlayerPrefs.GetString("Arena");

		//Handle the Music category
		if (!PlayerPrefs.HasKey("MusicVolume")) {
			PlayerPrefs.SetInt("MusicVolume", 10);
		}
		m_MusicText.text = VolumeIntToText(PlayerPrefs.GetInt("MusicVolume"));
		// The level divided by 10 feeds the curve, and the curve's output blends from -80 to the
		// maximum. Example: level 5 gives 0.5; if the curve returns 0.5 and the maximum is 0, the
		// mixer gets -40.
		float volumeModifier = mVolumeResponseCurve.Evaluate(PlayerPrefs.GetInt("MusicVolume") / 10f);
		m_AudioMixer.SetFloat("MusicVolume", Mathf.Lerp(-80f, m_MaxMusicVolume, volumeModifier));

		//Handle the SFX category
		if (!PlayerPrefs.HasKey("SFXVolume")) {
			PlayerPrefs.SetInt("SFXVolume", 10);
		}
		m_SFXText.text = VolumeIntToText(PlayerPrefs.GetInt("SFXVolume"));
		volumeModifier = mVolumeResponseCurve.Evaluate(PlayerPrefs.GetInt("SFXVolume") / 10f);
		m_AudioMixer.SetFloat("SFXVolume", Mathf.Lerp(-80f, m_MaxSFXVolume, volumeModifier));

		//Handle the Neon category
		if (!PlayerPrefs.HasKey("Neon")) {
			PlayerPrefs.SetString("Neon", "Nope");
		}
		mNeonText.text = PlayerPrefs.GetString("Neon");
	}

	/// <summary>
	/// 10 shows "Max", 0 shows "Off", and any other value shows its digits, so 7 gives "7".
	/// </summary>
	public string VolumeIntToText(int vol) {
		if (vol == 10) {
			return "Max";
		}
		if (vol == 0) {
			return "Off";
		}
		return vol.ToString();
	}

	/// <summary>
	/// -1 picks the down clip; any other value, not just 1, picks the up clip.
	/// </summary>
	private void PlayUpDownSFX(int dif) {
		AudioClip ourClip = dif == -1 ? m_DownSFX : m_UpSFX;
		m_Audio.PlayOneShot(ourClip);
	}
}
