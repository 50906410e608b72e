/*
 * Sets Time.timeScale back to 1 on click, so scaled time and physics run at normal speed again.
 */
using UnityEngine;

public class MenuRestartLevel : MonoBehaviour {

	public void OnClick() {
		Time.timeScale = 1;
	}
}
