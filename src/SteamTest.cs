/*
 * Logs the player's Steam persona name once at start, if Steam has initialized.
 */
using UnityEngine;
using Steamworks;

public class SteamTest : MonoBehaviour {

    void Start() {

		if (SteamManager.Initialized) {
			Debug.Log(SteamFriends.GetPersonaName());
		}
    }
}
