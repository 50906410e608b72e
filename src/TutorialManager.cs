/*
 * Shows one-line tutorial prompts on screen and counts each showing in PlayerPrefs. A single
 * instance is kept in a static field. Start reads the tutorials preference and builds each
 * prompt's data, with wording chosen by the current control type. Callers request a prompt through
 * AttemptTutorialPopup, which may refuse while its prerequisite is uncleared or the level is too
 * young. They later dismiss it with ClearTutorialPopup, which also marks the type cleared so that
 * prompts depending on it can appear.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the prompt text, the PlayerPrefs counter key, the minimum seconds since level load, and
/// the type that must be cleared first (None means no requirement).
/// </summary>
public struct TutorialData {
	public TutorialType Type;
	public string Text;
	public string ID;
	public float Delay;
	public TutorialType Prerequisite;

	public TutorialData(TutorialType type, string text, string id, float delay, TutorialType prerequisite) {
		Type = type;
		Text = text;
		ID = id;
		Delay = delay;
		Prerequisite = prerequisite;
	}
}

public class TutorialManager : MonoBehaviour {

	public static TutorialManager instance;

	[SerializeField] Transform _textSpawnPos;
	[SerializeField] GameObject _textPrefab;

	Dictionary<TutorialType, TutorialData> _tutorialDatas = new Dictionary<TutorialType, TutorialData>();
	Dictionary<TutorialType, GameObject> _activeTexts = new Dictionary<TutorialType, GameObject>();
	List<TutorialType> _shownTutorials = new List<TutorialType>();
	List<TutorialType> _clearedTutorials = new List<TutorialType>();

	bool _showTutorials;

	const string MovementId = "Tutorial_Movement";
	const string ShootingId = "Tutorial_Shooting";
	const string BleedingId = "Tutorial_Bleeding";
	const string ReloadId = "Tutorial_Reload";
	const string TrampleId = "Tutorial_Trample";
	const string AltFireId = "Tutorial_AltFire";

	void Awake() {
		// The first instance keeps the static field; any later instance destroys its own game
		// object.
		if (instance == null) {
			instance = this;
		}

		if (instance != this) {
			Destroy(gameObject);
		}
	}

	void Start () {
		_showTutorials = PrefMenuItem.GetPref(Preference.Tutorials);
		PopulateTutorialData();
	}
	
	void Update () {
		
	}

	/// <summary>
	/// Returns true when the caller can stop asking: the prompt was shown now, was already handled,
	/// is disabled, or is retired after many showings. Returns false only when the prerequisite or
	/// the delay is not yet met, so the caller should retry later.
	/// </summary>
	public bool AttemptTutorialPopup(TutorialType type) {
		if (!_showTutorials) { return true; }
		// No double showings please
		if (_shownTutorials.Contains(type)) { return true; }
		if (_clearedTutorials.Contains(type)) { return true; }

		TutorialData data = _tutorialDatas[type];

		int prefCount = PlayerPrefs.GetInt(data.ID, 0);

		// The counter rises on each showing, so a prompt appears at most six times in total
		// (counts 0 to 5) before it is treated as cleared for good.
		if (prefCount > 5) {
			_clearedTutorials.Add(type);
			return true;
		}

		if (data.Prerequisite != TutorialType.None) {
			if (!_clearedTutorials.Contains(data.Prerequisite)) { return false; }
		}

		// Shooting has a delay of 6, so a request 4 seconds after level load returns false, and a
		// later call past 6 seconds can succeed once Movement is cleared.
		if (Time.timeSinceLevelLoad < data.Delay) { return false; }

		_shownTutorials.Add(type);
		GameObject text = Instantiate(_textPrefab, _textSpawnPos.position, Quaternion.identity);
		Text t = text.GetComponentInChildren<Text>();
		t.text = data.Text;
		_activeTexts.Add(type, text);
		PlayerPrefs.SetInt(data.ID, prefCount + 1);

		return true;
	}

	/// <summary>
	/// Marks the type cleared even if it was never shown, which unlocks prompts that name it as
	/// prerequisite. Returns true only when an on-screen text was removed, or when tutorials are
	/// off.
	/// </summary>
	public bool ClearTutorialPopup(TutorialType type) {
		if (!_showTutorials) { return true; }
		if (!_clearedTutorials.Contains(type)) {
			_clearedTutorials.Add(type);
		}

		if (_activeTexts.ContainsKey(type)) {
			Destroy(_activeTexts[type]);
			_activeTexts.Remove(type);
			return true;
		}

		return false;
	}


	/// <summary>
	/// The prerequisites form chains: Movement then Shooting, and Reload then Trample then AltFire.
	/// StopBleeding stands alone.
	/// </summary>
	void PopulateTutorialData() {
		_tutorialDatas.Add(TutorialType.Movement, new TutorialData(
			TutorialType.Movement,
			"USE " + (Xbox() ? "LEFT STICK OR DPAD" : "WASD") + " TO MOVE",
			MovementId,
			3f,
			TutorialType.None
		));

		_tutorialDatas.Add(TutorialType.Shooting, new TutorialData(
			TutorialType.Shooting,
			"USE " + (Xbox() ? "RIGHT STICK OR FACE BUTTONS" : "ARROW KEYS OR PL;\"") + " TO SHOOT",
			ShootingId,
			6f,
			TutorialType.Movement
		));

		_tutorialDatas.Add(TutorialType.StopBleeding, new TutorialData(
			TutorialType.StopBleeding,
			"DESTROY A ROBOT TO STOP BLEEDING",
			BleedingId,
			0f,
			TutorialType.None
		));

		_tutorialDatas.Add(TutorialType.Reload, new TutorialData(
			TutorialType.Reload,
			"USE " + (Xbox() ? "LEFT TRIGGER" : "SPACE") + " TO DASH AND RELOAD",
			ReloadId,
			0f,
			TutorialType.None
		));

		_tutorialDatas.Add(TutorialType.Trample, new TutorialData(
			TutorialType.Trample,
			"DASH THROUGH A ROBOT TO GET SPECIAL AMMO",
			TrampleId,
			30f,
			TutorialType.Reload
		));

		_tutorialDatas.Add(TutorialType.AltFire, new TutorialData(
			TutorialType.AltFire,
			"SHOOT WHILE HOLDING " + (Xbox() ? "RIGHT TRIGGER" : "SHIFT") + " TO USE SPECIAL AMMO",
			AltFireId,
			30f,
			TutorialType.Trample
		));
	}

	bool Xbox() {
		return Settings.CurrentControlType == ControlType.XBOX;
	}

	/// <summary>
	/// Zeroes every stored counter, so each prompt can again appear up to the limit.
	/// </summary>
	public static void ResetTutorialPrefs() {
		PlayerPrefs.SetInt(MovementId, 0);
		PlayerPrefs.SetInt(ShootingId, 0);
		PlayerPrefs.SetInt(BleedingId, 0);
		PlayerPrefs.SetInt(ReloadId, 0);
		PlayerPrefs.SetInt(TrampleId, 0);
		PlayerPrefs.SetInt(AltFireId, 0);
	}
}
