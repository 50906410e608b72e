/*
 * Pickup that switches the player's weapon and destroys itself when its Triggered hook runs or
 * ExtTrigger is called.
 */
using UnityEngine;

public class WeaponPickUp : TriggerWhenPlayerNear {

	[SerializeField] Aim.Weapons weapon;

	protected override void Triggered() {
		base.Triggered();
		PublicVars.instance.PlayerAim.ChangeWeapon(weapon);
		Destroy(gameObject);
	}

	public void ExtTrigger() {
		Triggered();
	}
}
