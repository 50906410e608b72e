/*
 * Runs a level's enemy waves from a text asset. Start maps enemy names to serialized prefabs,
 * strips spaces and line breaks from the file, and parses it into wave lists, each a series of
 * timed spawn groups plus an enemy threshold. Update spawns the groups of the current list one
 * after another and counts live enemies. It moves to the next list once every group is out and the
 * live count has fallen to the threshold, so EnemyDied must be called on each death. After the
 * last list it completes the level.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class WaveManager : MonoBehaviour, IWaveManager {

	public enum EnemyTypes {
		emptySpawn,
		basicPursue,
		basicPursueLong,
		basicRanged,
		basicRangedLong,
		basicHeatRanged,
		basicHeatRangedLong,
		eyeBomb,
		shield
	}

	/// <summary>
	/// Keys are the names used in the wave file; "basicHeat" and "basicHeatLong" map to the
	/// heat-ranged prefabs.
	/// </summary>
	Dictionary<string, GameObject> EnemyDictionary = new Dictionary<string, GameObject>();

	[SerializeField] GameObject m_EmptySpawn;

	[SerializeField] GameObject m_BasicPursue;
	[SerializeField] GameObject m_BasicPursueLong;

	[SerializeField] GameObject m_BasicRanged;
	[SerializeField] GameObject m_BasicRangedLong;

	[SerializeField] GameObject m_BasicHeatRanged;
	[SerializeField] GameObject m_BasicHeatRangedLong;

	[SerializeField] GameObject m_EyeBomb;
	[SerializeField] GameObject m_Shield;

	[SerializeField] GameObject m_MechHorseA;

	[SerializeField] GameObject m_TurretA;

	[SerializeField] GameObject m_DemonHeadA;
	[SerializeField] GameObject m_DemonHeadB;
	[SerializeField] GameObject m_DemonHeadC;
	[SerializeField] GameObject m_DemonHeadD;
	[SerializeField] GameObject m_DemonHeadE;

	[SerializeField] AudioClip[] m_WaveAnnouncments;

	AudioSource m_Audio;

	[SerializeField] TextAsset m_WaveFile;
	string m_WaveFileString;
	string[] m_WavesListString;
	string[] m_WaveString;
	string[] m_EnemyAndPosString;
	string[] m_EnemyAndPosElementsString;

	[SerializeField] List<Waves.WaveList> m_WaveLists = new List<Waves.WaveList>();

	float m_Delay;
	float m_LastWave;
	int m_Index;
	[SerializeField] int m_CurrentWave;
	[SerializeField] int m_CurrentAliveEnemies;

	void Start () {
		m_Audio = GetComponent<AudioSource>();

		EnemyDictionary.Add("emptySpawn", m_EmptySpawn);

		EnemyDictionary.Add("basicPursue", m_BasicPursue);
		EnemyDictionary.Add("basicPursueLong", m_BasicPursueLong);

		EnemyDictionary.Add("basicRanged", m_BasicRanged);
		EnemyDictionary.Add("basicRangedLong", m_BasicRangedLong);

		EnemyDictionary.Add("basicHeat", m_BasicHeatRanged);
		EnemyDictionary.Add("basicHeatLong", m_BasicHeatRangedLong);

		EnemyDictionary.Add("eyeBomb", m_EyeBomb);

		EnemyDictionary.Add("shield", m_Shield);

		EnemyDictionary.Add("mechHorseA", m_MechHorseA);

		EnemyDictionary.Add("turretA", m_TurretA);

		EnemyDictionary.Add("demonHeadA", m_DemonHeadA);
		EnemyDictionary.Add("demonHeadB", m_DemonHeadB);
		EnemyDictionary.Add("demonHeadC", m_DemonHeadC);
		EnemyDictionary.Add("demonHeadD", m_DemonHeadD);
		EnemyDictionary.Add("demonHeadE", m_DemonHeadE);

		m_WaveFileString = m_WaveFile.text;
		m_WaveFileString = m_WaveFileString.Replace(" ", string.Empty);
		m_WaveFileString = m_WaveFileString.Replace("\n", string.Empty);
		m_WaveFileString = m_WaveFileString.Replace("\r", string.Empty);

		// Wave lists are separated by '$'. Within a list, groups are separated by '!' with the
		// threshold last; within a group, enemies are separated by '|' with the delay last; each
		// enemy is name,x,y. For example, "basicPursue,1,2|basicRanged,-3,0|2.5!4" gives one list
		// holding one group of two enemies, with delay 2.5 and threshold 4.
		m_WavesListString = m_WaveFileString.Split('$');

		for (int i = 0; i < m_WavesListString.Length; i++) { // Waves
			Waves.WaveList l = new Waves.WaveList();

			m_WaveString = m_WavesListString[i].Split('!');

			// The last '!' field is the threshold, so a list with n groups has n + 1 fields; a
			// value that is not an integer makes int.Parse throw.
			l.EnemyThreshold = int.Parse(m_WaveString[m_WaveString.Length - 1]);

			for (int j = 0; j < m_WaveString.Length - 1; j++) { // Individual Wave (End is enemytthreshold)
				Waves.Wave w = new Waves.Wave();

				m_EnemyAndPosString = m_WaveString[j].Split('|');

				// The file's decimal separator is always '.', whatever the machine's culture.
				w.Delay = float.Parse(m_EnemyAndPosString[m_EnemyAndPosString.Length-1], CultureInfo.InvariantCulture);

				for (int k = 0; k < m_EnemyAndPosString.Length-1; k++) { // Enemy and pos
					Waves.EnemyandPos ep = new Waves.EnemyandPos();

					m_EnemyAndPosElementsString = m_EnemyAndPosString[k].Split(',');

					ep.Enemy = m_EnemyAndPosElementsString[0];
					// Only x and y are read, so z is 0.
					ep.Position = new Vector3(
						float.Parse(m_EnemyAndPosElementsString[1], CultureInfo.InvariantCulture),
						float.Parse(m_EnemyAndPosElementsString[2], CultureInfo.InvariantCulture)
					);

					w.Enemies.Add(ep);
				}

				l.Waves.Add(w);
			}

			m_WaveLists.Add(l);
		}

		// Announces the first list at start.
		m_Audio.PlayOneShot(m_WaveAnnouncments[0]);
	}

	void Update() {

		if (m_CurrentWave < m_WaveLists.Count) {

			if (m_Index < m_WaveLists[m_CurrentWave].Waves.Count) {
				// m_Delay is the delay of the group spawned last, so a group's delay is the wait
				// before the next group. The first group spawns almost at once because m_Delay
				// starts at 0.
				if (Time.time > m_LastWave + m_Delay) {
					foreach (Waves.EnemyandPos ep in m_WaveLists[m_CurrentWave].Waves[m_Index].Enemies) {
						Instantiate(EnemyDictionary[ep.Enemy], ep.Position, Quaternion.identity);
						// Empty spawn markers are created but not counted, so they never hold a
						// list back.
						if (ep.Enemy != "emptySpawn") {
							m_CurrentAliveEnemies++;
						}
					}
					m_Delay = m_WaveLists[m_CurrentWave].Waves[m_Index].Delay;
					m_LastWave = Time.time;
					m_Index++;
				}
			}

			// With threshold 2 and 5 enemies spawned, the next list starts after three EnemyDied
			// calls. The delay of the final group is not waited for.
			if ( m_Index >= m_WaveLists[m_CurrentWave].Waves.Count  && m_CurrentAliveEnemies <= m_WaveLists[m_CurrentWave].EnemyThreshold) {
				m_Index = 0;
				m_CurrentWave++;

				// The clip index wraps modulo the clip count: with 3 clips, list index 3 plays
				// clip 0 again.
				m_Audio.PlayOneShot(m_WaveAnnouncments[m_CurrentWave % m_WaveAnnouncments.Length]);

				// Once m_CurrentWave reaches the list count, the outer check stops all further
				// work, so the level is completed only once here.
				if (m_CurrentWave >= m_WaveLists.Count) {
					// Do Win Stuff
					CompleteLevel();
				}
			}
		}
	}

	public void EnemyDied() {
		m_CurrentAliveEnemies--;
	}

	/// <summary>
	/// Ends the score's level, sends the score and level time to LevelManager, then asks it to load
	/// the stats scene with argument 4.
	/// </summary>
	public void CompleteLevel() {
		PublicVars.instance.Score.EndLevel();
		LevelManager.instance.SendLevelStats(PublicVars.instance.Score.Score, PublicVars.instance.Score.LevelTime, true);
		LevelManager.instance.LoadStatScene(4f, true);
	}
}
