/*
 * Plays looping music built from fixed-length segments, scheduling one clip per segment on two
 * alternating AudioSources against the DSP clock. Each intensity has its own clip list and restart
 * point. Clips play from index 0 and loop back to the restart point before reaching the last clip;
 * the last clip plays only after EndIntensity, and then the music drops to Idle. Keys 1 to 3
 * switch intensity directly.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManagerSingle : MonoBehaviour {
	public enum MusicIntensities {
		Idle,
		Exciting,
		Intense,
	}
    // this is the BPM of the background track
    [SerializeField]
    float bpm = 140f;

    // number of beats per clip
    public int numBeatsPerSegment = 16;

    public AudioClip[] clips = new AudioClip[2]; // array of clips
    AudioSource[] audioSources = new AudioSource[2]; // array of audio sources

    double nextEventTime; // controls when the next loop is played
    int flip = 0;
    bool running = false;

    public static MusicManagerSingle instance;
    
    private MusicIntensities m_Intensity;
    [SerializeField] private AudioMixerGroup m_Music;
    [SerializeField] private AudioClip[] m_IdleClips;
    [SerializeField] private int m_IdleClipsRestartPoint;
    [SerializeField] private AudioClip[] m_ExcitingClips;
    [SerializeField] private int m_ExcitingClipsRestartPoint;
    [SerializeField] private AudioClip[] m_IntenseClips;
    [SerializeField] private int m_IntenseClipsRestartPoint;
    private int m_Index;

    private void Awake() {
	    if (instance == null) {
		    instance = this;
	    }
	    if (instance != this) {
		    Destroy(this.gameObject);
	    }
    }


    /// <summary>
    /// Creates the two sources as child objects routed to the music mixer group; scheduling begins
    /// only once running is set here.
    /// </summary>
    void Start()
    {
	    for (int i = 0; i < 2; i++) {
		    GameObject go = new GameObject("AudioSource");
		    go.transform.parent = gameObject.transform;
		    audioSources[i] = go.AddComponent<AudioSource>();
		    audioSources[i].outputAudioMixerGroup = m_Music;
		    audioSources[i].volume = 0f;
	    }
	    
	    nextEventTime = AudioSettings.dspTime;
	    running = true;
    }

    void Update()
    {
	    if (Input.GetKeyUp(KeyCode.Alpha1)) {
		    SetNewIntensity(MusicIntensities.Idle);
	    }
	    if (Input.GetKeyUp(KeyCode.Alpha2)) {
		    SetNewIntensity(MusicIntensities.Exciting);
	    }
	    if (Input.GetKeyUp(KeyCode.Alpha3)) {
		    SetNewIntensity(MusicIntensities.Intense);
	    }
	    
	    if (!running) {
			return;
	    }

	    // Schedules the next segment 0.1 s before it is due.
	    if (AudioSettings.dspTime + 0.1f > nextEventTime) {
		    audioSources[flip].clip = GetClipArray(m_Intensity)[m_Index];
            audioSources[flip].PlayScheduled(nextEventTime);
		    
		    // Example, length 5 and restart point 1: the indices play 0, 1, 2, 3, then 1, 2, 3
		    // again, because reaching 4 jumps back. EndIntensity sets 4, and after clip 4 plays,
		    // Idle's index 0 comes next.
		    if (m_Index == GetClipArray(m_Intensity).Length - 1) {
			    // end
			    m_Index = 0;
			    m_Intensity = MusicIntensities.Idle;
		    } else {
			    m_Index += 1;
			    if (m_Index >= GetClipArray(m_Intensity).Length - 1) {
				    m_Index = GetClipArrayRestartPoint(m_Intensity);
			    }
		    }
		    // Segment length in seconds; with the defaults, 60 / 140 * 16 is about 6.86 s.
		    nextEventTime += 60f / bpm * numBeatsPerSegment;
	        flip = 1 - flip;
	    }
    }

    AudioClip[] GetClipArray(MusicIntensities intensity) {
	    switch (intensity) {
		    case MusicIntensities.Idle:
			    return m_IdleClips;
		    case MusicIntensities.Exciting:
			    return m_ExcitingClips;
		    case MusicIntensities.Intense:
			    return m_IntenseClips;
		    default:
			    throw new ArgumentOutOfRangeException(nameof(intensity), intensity, null);
	    }
    }

    int GetClipArrayRestartPoint(MusicIntensities intensity) {
	    switch (intensity) {
		    case MusicIntensities.Idle:
			    return m_IdleClipsRestartPoint;
		    case MusicIntensities.Exciting:
			    return m_ExcitingClipsRestartPoint;
		    case MusicIntensities.Intense:
			    return m_IntenseClipsRestartPoint;
		    default:
			    throw new ArgumentOutOfRangeException(nameof(intensity), intensity, null);
	    }
    }

    /// <summary>
    /// The new list starts from its first clip at the next segment boundary; the segment already
    /// scheduled still plays.
    /// </summary>
    public void SetNewIntensity(MusicIntensities intensity) {
	    m_Intensity = intensity;
	    m_Index = 0;
    }

    /// <summary>
    /// Points at the last clip so it plays at the next boundary, after which Update switches to
    /// Idle.
    /// </summary>
    public void EndIntensity() {
	    m_Index = GetClipArray(m_Intensity).Length - 1;
    }

}
