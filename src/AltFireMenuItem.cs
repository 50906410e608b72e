/*
 * Menu entry that cycles an alt-fire choice among three values stored in PlayerPrefs under
 * "alt_fire". It reloads the value on start and on each enable, and shows its name between arrows.
 */
using UnityEngine;
using UnityEngine.UI;

public class AltFireMenuItem : MenuItem {

	// 0 = scatter
	// 1 = grenade
	// 2 = explosion

	int _index;

	protected override void Start() {
		SetValues();
	}

	protected override void OnEnable() {
		base.OnEnable();
		SetValues();
	}

	void SetValues() {
		_index = PlayerPrefs.GetInt("alt_fire", 0);
		SetName();
	}

	protected override void ChangeValue(int i) {
		base.ChangeValue(i);
		// Adding 3 before the modulo keeps the result non-negative for a step of -1: from 0, (0 -
		// 1 + 3) % 3 = 2, which wraps to the last option.
		_index = (_index + i + 3) % 3;
		PlayerPrefs.SetInt("alt_fire", _index);
		SetName();
	}

	void SetName() {
		string s = NameFromIndex();
		_text.text = "< " + s + " >";
	}

	string NameFromIndex() {
		switch (_index) {
			case 0:
				return "Scatter";
			case 1:
				return "Grenade";
			case 2:
				return "Explosion";
			default:
				// Reached only when the stored pref lies outside 0 to 2.
				return "Scatter Shot";
		}
	}
}
