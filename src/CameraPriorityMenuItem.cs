/*
 * Menu entry that stores a camera priority from 0 to _steps under "camera_priority" and draws it
 * as a bar of slots between "Arena" and "Player".
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraPriorityMenuItem : MenuItem {

	[SerializeField] string _indicator;
	[SerializeField] int _steps;

	int _index;

	protected override void Start() {
		SetValues();
	}

	protected override void OnEnable() {
		base.OnEnable();
		SetValues();
	}

	void SetValues() {
		_index = PlayerPrefs.GetInt("camera_priority", 0);
		SetName();
	}

	protected override void ChangeValue(int i) {
		base.ChangeValue(i);
		// Clamps rather than wraps, so a step past either end leaves the value at that end.
		_index = Mathf.Clamp(_index + i, 0, _steps);
		PlayerPrefs.SetInt("camera_priority", _index);
		SetName();
	}

	void SetName() {
		string s = "Arena";
		// Draws _steps + 1 slots: with _steps 4, index 1 and indicator "O", the text is
		// "Arena-O---Player".
		for (int i = 0; i <= _steps; i++) {
			if (i == _index) {
				s += _indicator;
			}
			else {
				s += "-";
			}
		}
		s += "Player";
		_text.text = s;
	}
}
