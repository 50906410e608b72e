/*
 * Pickup collected when the player comes near. It spawns its drops, removes the other upgrades
 * registered with it together with their drops, and reports its type to the game manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class Upgrade : MonoBehaviour {

	[SerializeField] UpgradeType _type;

	[SerializeField] GameObject[] _drops;

	[SerializeField] Transform _player;

	List<Upgrade> otherUpgrades = new List<Upgrade>();

	void Start () {
		_player = PublicVars.instance.Player.transform;
	}
	
	void Update () {
		// A squared distance under 2 means the player is within about 1.41 units.
		if ((_player.position - transform.position).sqrMagnitude < 2f) {
			OnCollect();
		}
	}

	public void OnCollect() {
		// drop drops
		DropDrops();

		// The list may include this upgrade itself, which is skipped here and handled below.
		foreach (Upgrade u in otherUpgrades) {
			if (u != this) {
				u.DropDrops();
				u.gameObject.SetActive(false);
				Destroy(u.gameObject);
			}
		}

		GameManager.instance.UpgradeCollected(_type);
		SFX.instance.PlayEffect(SFX.SFXTypes.SmallEnemyDeath);
		// Switched off at once, so that neither it nor a sibling is collected again before the end of the frame.
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	public void DropDrops() {
		foreach (var d in _drops) {
			Transform t = (Instantiate(d, transform.position + (Vector3) Vector2.down * 0.25f, Quaternion.identity)).transform;
			t.parent = transform.parent;
		}
	}

	/// <summary>
	/// Replaces the sibling list rather than adding to it.
	/// </summary>
	public void RegisterUpgrades(List<Upgrade> upgrades) {
		otherUpgrades.Clear();
		otherUpgrades.AddRange(upgrades);
	}
}
