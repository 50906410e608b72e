/*
 * On click, deactivates every object in toTurnOff and then activates every object in toTurnOn, so
 * an object listed in both ends up active.
 */
using UnityEngine;

public class MenuSetOnOff : MonoBehaviour {
    [SerializeField] GameObject[] toTurnOff;
    [SerializeField] GameObject[] toTurnOn;

    public void OnClick() {
        foreach (GameObject element in this.toTurnOff) {
            element.SetActive(false);
        }
        foreach (GameObject element in this.toTurnOn) {
            element.SetActive(true);
        }
    }
}
