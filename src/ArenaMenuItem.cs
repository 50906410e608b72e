/*
 * Menu entry that scrolls through a serialized list of arena names and toggles each arena on or
 * off. The flag is stored in PlayerPrefs under the key PrefName builds, and a missing key counts
 * as on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaMenuItem : MenuItem {

	[SerializeField] string[] _arenaNames;

	int _index;

	protected override void Start() {
		base.Start();
		SetName();
	}

	protected override void OnEnable() {
		base.OnEnable();
		SetName();
	}

	protected override void ChangeValue(int i) {
		base.ChangeValue(i);
		// Wraps both ways: with 4 names, index 0 and a step of -1 give (0 - 1 + 4) % 4 = 3.
		_index = (_index + i + _arenaNames.Length) % _arenaNames.Length;
		SetName();
	}

	public override void PerformAction() {
		int currentState = PlayerPrefs.GetInt(PrefName(_arenaNames[_index]), 1);

		// Flips a stored 1 to 0 and a 0 to 1.
		currentState = 1 - currentState;

		PlayerPrefs.SetInt(PrefName(_arenaNames[_index]), currentState);

		SetName();
	}

	void SetName() {
		bool currentState = PlayerPrefs.GetInt(PrefName(_arenaNames[_index]), 1) == 1;

		_text.text = "< " + _arenaNames[_index] + " - " + (currentState ? "On" : "Off") + " >";
	}

	public static string PrefName(string name) {
		return "arena_" + name;
	}

}
