/*
 * Plays a continuous run of randomly chosen songs, scheduling each one on one of two AudioSources
 * in turn against the audio DSP clock. It moves the shared static Section between Intro, Main and
 * CoolOff on timers taken from each song, and tells the ScoreManager when cool-off starts and
 * ends. Picking a song can queue a mid-song boss on the EndlessWave. It also exposes mixer filter
 * and pitch controls.
 */
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class MusicManager : MonoBehaviour {
	public enum MusicSection {
		Intro,
		Main,
		CoolOff,
	}

	public static MusicSection Section;
	[SerializeField] MusicSection _musicSection;

	void Start() {
		_scoreManager = PublicVars.instance.Score;
		m_MusicPlayers = new AudioSource[2];
		m_MusicPlayers[0] = GetComponent<AudioSource>();
		m_MusicPlayers[1] = m_SecondaryAudioSource.GetComponent<AudioSource>();
		// The first song comes from the intro list, and ChooseSong may already queue its mid-song
		// boss here.
		m_ChosenSong = ChooseSong(m_IntroSongs);
		m_LoopLength = m_ChosenSong.music.length;
		nextEventTime = AudioSettings.dspTime;
		
		Section = PrefMenuItem.GetPref(Preference.PeacefulIntro) ? MusicSection.Intro : MusicSection.Main;
	}
	
	[SerializeField]
	private AudioMixer m_Music;
	[SerializeField] private Vector2 m_LowCutValues, m_HighCutValues;
	[SerializeField] private MusicAsset m_SongOverride;
	[SerializeField] private MusicAsset[] m_IntroSongs, m_Songs;
	private MusicAsset m_ChosenSong;
	private double m_LoopLength;
	private bool m_MainLoop;
	[SerializeField] private AudioSource[] m_Audios;
    [SerializeField] private AudioSource[] m_MusicPlayers;
	[SerializeField] private GameObject m_SecondaryAudioSource;

	[SerializeField] private EndlessWave _endlessWave;
	[SerializeField] private ScoreManager _scoreManager;
	
	private bool _firstBossPrevented = false;
	private double nextEventTime;
	private int flip;
	
	void Update() {
		_musicSection = Section;
		// Schedules the next song once it is less than a second away. nextEventTime advances by
		// queueTime, not by clip length, so the alternating source lets the next song start while
		// the previous one is still playing.
		if (AudioSettings.dspTime + 1 > nextEventTime) {
			m_MusicPlayers[flip].clip = m_ChosenSong.music;
			m_MusicPlayers[flip].PlayScheduled(nextEventTime);
			nextEventTime += m_ChosenSong.queueTime;

			// Skipped only on the first scheduling, so the first song queues no end boss.
			if (_firstBossPrevented) {
				_endlessWave.QueueBoss(m_ChosenSong.bossDelay);
				// Invoke delays count from now, while the scheduled song starts up to a second
				// later.
				Invoke("SetMain", m_ChosenSong.bossDelay + 1f);
			}
			Invoke("SetCoolOff", m_ChosenSong.coolOffTime + 1f);
			_firstBossPrevented = true;

			m_ChosenSong = ChooseSong(m_Songs);
			flip = 1 - flip;
		}
	}

	public void Pause() {
		// flip was toggled after the last scheduling, so 1 - flip is the source that got the most
		// recent song.
		m_MusicPlayers[1 - flip].Pause();
	}

	public void Play() {
		m_MusicPlayers[1 - flip].Play();
	}

	/// <summary>
	/// Picks at random until the choice differs from the current song, giving up after 100 retries
	/// so a one-song list still returns. Only a choice that differs queues its mid-song boss, at
	/// midBossTime - 1 seconds, with Main restored 2 s after that.
	/// </summary>
	MusicAsset ChooseSong(MusicAsset[] chooseFrom, int loops = 0) {
		MusicAsset newSong = chooseFrom[Random.Range(0, chooseFrom.Length)];
		if (newSong != m_ChosenSong) {
			if (newSong.midBossTime > 1) {
				_endlessWave.QueueBoss(newSong.midBossTime - 1);
				Invoke("SetMain", newSong.midBossTime + 1f);
			}
			return newSong;
		}
		if (loops == 100) {
			return newSong;
		}
		return ChooseSong(chooseFrom, loops + 1);
	}

	void SetMain() {
		Section = MusicSection.Main;
		_scoreManager.CoolOffEnded();
	}

	void SetCoolOff() {
		Section = MusicSection.CoolOff;
		_scoreManager.CoolOffStarted();
	}

	public void SetLowCut(float amount) {
		m_Music.SetFloat("LowCutFreq", Mathf.Lerp(m_LowCutValues.x, m_LowCutValues.y, amount));
	}

	public void SetHighCut(float amount) {
		m_Music.SetFloat("HighCutFreq", Mathf.Lerp(m_HighCutValues.x, m_HighCutValues.y, amount));
	}

	public void SetAudioPitch(float pitch) {
		foreach (var audioSource in m_Audios) {
			audioSource.pitch = pitch;

			// jank but stops clicks when we pause
			if (pitch == 0) {
				audioSource.volume = 0;
			} else {
				// Any nonzero pitch resets the volume to full.
				audioSource.volume = 1;
			}
		}
	}

}
