/*
 * Fires bullet patterns in timed segments. At start it picks one of the serialized sequence keys
 * at random and gets that sequence's list of segments from the shared preloader. Each time the
 * previous segment's delay has passed, Update fires every bullet of the current segment from the
 * firing origin at that bullet's angle, plays a random firing sound and moves on to the next
 * segment. Untriggered firers cycle through the list forever; triggered ones start inactive, run
 * the list once per TriggerFire call and then stop.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequencedBulletFirer : MonoBehaviour {

	[SerializeField] BulletSeqPreloader.BulletSeqs[] m_BulletSequences;
	BulletSeqPreloader.BulletSeqs m_ChosenBulletSequence;


	[SerializeField] Transform m_FiringOrigin;
	[SerializeField] bool m_TriggeredBullets;


	private Dictionary<string, Projectile.ProjTypes> projDict = new Dictionary<string, Projectile.ProjTypes>();
	[SerializeField] List<BulletSeqPreloader.Segment> m_Segments = new List<BulletSeqPreloader.Segment>();

	bool m_Active;

	Vector3 m_FirePos;
	float m_Delay, m_Timer;
	int m_SegIndex;
	int m_BulletIndex;

	string m_SeqFileString;
	string[] m_SeqListString;
	string[] m_SeqString;
	string[] m_BulletAndAngleString;

	[SerializeField] AudioClip[] m_FiringSounds;
	[SerializeField] Sprite m_FirerSprite;
	AudioSource m_Audio;

	void Start() {
		m_Timer = Time.time;
		// Triggered firers wait for TriggerFire; the others start firing right away.
		m_Active = !m_TriggeredBullets;
		m_Audio = GetComponent<AudioSource>();

		if (m_FirerSprite == null) {
			m_FirerSprite = GetComponentInChildren<SpriteRenderer>().sprite;
		}

		projDict.Add("Reg", Projectile.ProjTypes.selfPropReg);
		projDict.Add("RegA", Projectile.ProjTypes.selfAimReg);
		projDict.Add("Heat", Projectile.ProjTypes.selfPropHeat);
		projDict.Add("HeatA", Projectile.ProjTypes.selfAimHeat);

		m_ChosenBulletSequence = m_BulletSequences[Random.Range(0, m_BulletSequences.Length)];
		m_Segments = PublicVars.instance.BulletSeqPreloader.getBulletSequence(m_ChosenBulletSequence);
	}

	void Update() {
		if (!m_Active) { return; }

		// m_Delay holds the delay of the segment fired last, so each segment's delay is the wait
		// before the next segment. It is 0 until the first segment has fired.
		if (Time.time > m_Timer + m_Delay) {
			m_Timer = Time.time;

			if (m_FiringOrigin) {
				m_FirePos = m_FiringOrigin.position;
			}
			else {
				m_FirePos = transform.position;
			}

			// A segment with no bullets fires nothing and plays no sound, but its delay still
			// applies, so it acts as a pause.
			if (m_Segments[m_SegIndex].bullets.Count > 0) {
				for (int i = 0; i < m_Segments[m_SegIndex].bullets.Count; i++) {
					Projectile proj = PublicVars.instance.ProjPool.GetProj(m_Segments[m_SegIndex].bullets[i].bullet);

					proj.SetSourceObject(gameObject);
					
					proj.transform.position = m_FirePos;

					proj.transform.rotation = Quaternion.Euler(0f, 0f, m_Segments[m_SegIndex].bullets[i].angle);

					proj.Fire(m_FirerSprite);
				}

				m_Audio.PlayOneShot(m_FiringSounds[Random.Range(0, m_FiringSounds.Length)]);
			}

			m_Delay = m_Segments[m_SegIndex].delay;

			IncrementIndexes();
		}
	}

	void IncrementIndexes() {
		m_SegIndex++;
		// At the end of the list the sequence restarts from segment 0, and a triggered firer also
		// goes inactive here.
		if (m_SegIndex >= m_Segments.Count) {
			m_SegIndex = 0;
			if (m_TriggeredBullets) {
				m_Active = false;
			}
		}
	}

	public void TriggerFire() {
		m_BulletIndex = 0;
		m_SegIndex = 0;
		// Backdating the timer by the current delay makes the first segment fire on the next frame
		// whose time is later than now.
		m_Timer = Time.time - m_Delay;

		m_Active = true;
	}
}
