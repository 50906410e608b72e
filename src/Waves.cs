/*
 * Serializable data holders for parsed waves. A list holds groups and an enemy threshold, and a
 * group holds its delay and its enemy name and position pairs. The outer component declares
 * nothing but these nested classes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Waves : MonoBehaviour {

	[Serializable]
	public class EnemyandPos {
		[SerializeField] public string Enemy;
		[SerializeField] public Vector3 Position;
	}

	[Serializable]
	public class Wave {
		[SerializeField] public float Delay;
		[SerializeField] public List<EnemyandPos> Enemies = new List<EnemyandPos>();
	}

	[Serializable]
	public class WaveList {
		[SerializeField] public int EnemyThreshold;
		[SerializeField] public List<Wave> Waves = new List<Wave>();
	}
}
