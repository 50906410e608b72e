/*
 * Hidden spawn marker that shows its sprite after a short random wait and, once triggered, spawns
 * one random prefab from one list and every prefab from another at its position. Markers that
 * start within the first half second of the level trigger when the player comes within a radius.
 * Markers created later trigger after a delay, and an optional airdrop sprite slides down to the
 * marker while they wait. After each spawn the marker either destroys itself or, while repeats
 * remain, rearms on a delay timer set to the post-init interval.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThingSpawner : MonoBehaviour {

	enum SpawnTypes {
		delay = 0,
		proximity = 1
	}

	[SerializeField] SpawnTypes m_SpawnType;

	[SerializeField] GameObject[] m_SpawnOneOf;
	[SerializeField] GameObject[] m_SpawnAllOf;

	[SerializeField] Sprite _airdropSprite;
	GameObject _airdropObject;
	[SerializeField] float _airdropSpeed;

	[SerializeField] int m_Repeat;

	[SerializeField] float m_PostInitInterval;

	[SerializeField] float m_TriggerRadius;
	float m_TriggerRadiusSqr;
	[SerializeField] Transform m_Target;

	Transform m_Transform;

	[SerializeField] float m_Delay;
	[SerializeField] bool _exactTimeSpawn;
	float m_StartTime;

	[SerializeField] int m_SpawnCredits;

	MusicTrigger m_MusicTrigger;
	bool m_HasMusicTrigger;

	public int Repeat {
		get { return m_Repeat; }
	}

	public int SpawnCredits {
		get { return m_SpawnCredits; }
	}

	bool m_Triggered;
	float m_SpawnTimeRandomizer;

	/// <summary>
	/// Zeroes the random wait, so the sprite appears as soon as time passes the start time.
	/// </summary>
	public void DoNotRandomise() {
		_exactTimeSpawn = true;
		m_SpawnTimeRandomizer = 0f;
	}

	SpriteRenderer sr;

	void Start () {
		// Overrides the serialized spawn type: anything present at level load waits for proximity,
		// and anything created later uses the delay.
		if (Time.timeSinceLevelLoad < 0.5f) {
			m_SpawnType = SpawnTypes.proximity;
		}
		else {
			m_SpawnType = SpawnTypes.delay;
		}
		m_StartTime = Time.time;
		// Random wait of 0 to 2 seconds before the marker appears, unless exact timing is set.
		m_SpawnTimeRandomizer = _exactTimeSpawn ? 0 : Random.value * 2f;

		sr = GetComponent<SpriteRenderer>();
		sr.enabled = false;

		m_Target = PublicVars.instance.Player;

		m_Transform = transform;
		// Squared once here, so the per-frame check can compare against sqrMagnitude without a
		// square root.
		m_TriggerRadiusSqr = m_TriggerRadius*m_TriggerRadius;

		m_MusicTrigger = GetComponentInParent<MusicTrigger>();
		m_HasMusicTrigger = !(m_MusicTrigger == null);

		if (_airdropSprite) {
			_airdropObject = new GameObject("AirDropSprite");
			_airdropObject.transform.parent = transform;
			// The airdrop sprite starts _airdropSpeed units above the marker.
			_airdropObject.transform.localPosition = Vector3.up * _airdropSpeed;
			SpriteRenderer sr = _airdropObject.AddComponent<SpriteRenderer>();
			sr.sprite = _airdropSprite;
			sr.sortingOrder = 100;
		}
	}

	void Update () {
		CheckTriggered();
		if (!sr.enabled) {
			if (Time.time > m_StartTime + m_SpawnTimeRandomizer) {
                sr.enabled = true;
				// Moving the start time to the moment the sprite appeared makes the delay count
				// from then. The return skips spawning for this frame.
				m_StartTime += m_SpawnTimeRandomizer;
                return;
            }
		}
		else {
			if (m_Triggered) {
				Instantiate(m_SpawnOneOf[Random.Range(0, m_SpawnOneOf.Length)], transform.position, Quaternion.identity);
				if (m_HasMusicTrigger) {
					m_MusicTrigger.onRemoteTrigger();
				}
				foreach (GameObject g in m_SpawnAllOf) {
					Instantiate(g, transform.position, Quaternion.identity);
				}

				// With m_Repeat 2 the marker spawns three times: once at the start, then twice
				// more after m_PostInitInterval each, before it is destroyed.
				if (m_Repeat <= 0) {
					Destroy(gameObject);
				}
				else {
					m_SpawnType = SpawnTypes.delay;
					m_Delay = m_PostInitInterval;
					m_Repeat--;
					m_StartTime = Time.time;
					m_Triggered = false;
				}
			}
		}
	}

	void CheckTriggered() {
		if (!m_Triggered && sr.enabled) {
			switch (m_SpawnType) {
				case SpawnTypes.delay:
					if (_airdropObject) {
						// InverseLerp runs from 0 at the start time to 1 after m_Delay, so the
						// sprite descends linearly and reaches the marker when the spawn triggers.
						// With a 1.5 s delay, at 0.75 s it sits halfway up.
						float lerp = Mathf.InverseLerp(m_StartTime, m_StartTime + m_Delay, Time.time);
						_airdropObject.transform.localPosition = Vector3.up * _airdropSpeed * (1f - lerp);
					}
					if (Time.time > m_StartTime + m_Delay) {
						SFX.instance.PlayEffect(SFX.SFXTypes.SmallEnemyDeath);
						m_Triggered = true;
					}
					break;
				case SpawnTypes.proximity:
					if ((m_Transform.position - m_Target.position).sqrMagnitude < m_TriggerRadiusSqr) {
						m_Triggered = true;
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
