/*
 * Spawns a copy of a prefab every interval at the A* grid node position found for spawnPos, and
 * parents each copy to this object's parent.
 */
using UnityEngine;

public class SpawnOnNearestNode : MonoBehaviour {

	[SerializeField] GameObject toSpawn;
	[SerializeField] float interval;

	[SerializeField]Transform spawnPos;

	float timer;

    void Start() {
		timer = Time.time;
    }

    void Update() {
		if(Time.time > timer) {
			// Advancing from the scheduled time rather than the current time keeps the spawn rate
			// steady even when frames run late.
			timer += interval;
			Transform t = (Instantiate(toSpawn, AStarGrid.instance.NodeFromWorldPosistion(spawnPos.position).Position, Quaternion.identity)).transform;
			t.parent = transform.parent;
		}
    }
}
