/*
 * Sets the shared music intensity when Triggered runs, or at start if m_TriggerOnSpawn is set.
 * With m_ResetOnDeaths set, it counts one death per child present at start. On the last death it
 * calls EndIntensity once; for example, with 3 children the third death ends it.
 */
using UnityEngine;

public class MusicTrigger : TriggerWhenPlayerNear, IRemoteTrigger {
	[SerializeField] private MusicManagerSingle.MusicIntensities m_Intensity;
	[SerializeField] private bool m_TriggerOnSpawn;
	[SerializeField] private bool m_ResetOnDeaths;
	private int m_DeathsToReset;

	protected override void Start() {
		base.Start();
		if (m_TriggerOnSpawn) {
			MusicManagerSingle.instance.SetNewIntensity(m_Intensity);
		}
		m_DeathsToReset = transform.childCount;
	}

	protected override void Triggered() {
		base.Triggered();
		MusicManagerSingle.instance.SetNewIntensity(m_Intensity);
	}

	public void EnemyDeath() {
		if (m_ResetOnDeaths) {
			m_DeathsToReset -= 1;
			if (m_DeathsToReset <= 0) {
				m_ResetOnDeaths = false;
				MusicManagerSingle.instance.EndIntensity();
			}
		}
	}

	/// <summary>
	/// A remote trigger counts as one enemy death.
	/// </summary>
	public void onRemoteTrigger() {
		EnemyDeath();
	}

	public void onRemoteUnTrigger() {
	}
}
