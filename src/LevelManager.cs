/*
 * Persistent singleton that schedules scene loads. LoadCutscene, LoadLevel and LoadStatScene
 * record an unscaled start time and a delay and raise a flag, and Update loads the scene once that
 * delay has passed. m_LevelIndex selects both the cutscene and the level name, and SendLevelStats
 * keeps each level's best stats under that index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour 
{

	public static LevelManager instance;

	[SerializeField] private string[] m_CutsceneNames;
	[SerializeField] private string[] m_LevelNames;
	[SerializeField] private string m_StatSceneName;

	/// <summary>
	/// This index picks from both m_CutsceneNames and m_LevelNames, so it must be in range for
	/// m_LevelNames when LoadLevel fires.
	/// </summary>
	public int m_LevelIndex;
	private float m_Timer;
	private float m_Delay;

	/// <summary>
	/// More than one flag can be pending, and they share m_Timer and m_Delay, so any later schedule
	/// call restarts the wait for all of them.
	/// </summary>
	private bool m_WaitingToLoadCutscene;
	private bool m_WaitingToLoadLevel;
	private bool m_WaitingToLoadStatScene;

	private bool m_NewScore;
	private bool m_NewTime;
	private bool m_NewCompleted;

	private Dictionary<int, LevelStats> m_StatsDict = new Dictionary<int, LevelStats>();

public struct LevelStats
{
	public ulong Score;
	public float Time;
	public bool Completed;

	public LevelStats(ulong score, float time, bool completed)
	{
		Score = score;
		Time = time;
		Completed = completed;
	}
}

	public LevelStats CurrentLevel
	{
		// Throws KeyNotFoundException until SendLevelStats has stored an entry for the current
		// index.
		get { return m_StatsDict[m_LevelIndex]; }
	}

	private void Awake()
	{
		if(instance == null) instance = this;
		if(instance != this) Destroy(gameObject);
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_WaitingToLoadCutscene)
		{
			// Unscaled time keeps the wait running even when Time.timeScale is 0.
			if (Time.unscaledTime > m_Timer + m_Delay)
			{
				m_WaitingToLoadCutscene = false;
				// Past the last cutscene, play returns to the title. For example, with 3
				// cutscenes, index 3 resets to 0 and loads "TempTitleScreen".
				if (m_LevelIndex < m_CutsceneNames.Length)
				{
					SceneManager.LoadScene(m_CutsceneNames[m_LevelIndex]);
				}
				else
				{
					m_LevelIndex = 0;
					SceneManager.LoadScene("TempTitleScreen");
				}
			}
		}

		if (m_WaitingToLoadLevel)
		{
			if (Time.unscaledTime > m_Timer + m_Delay)
			{
				m_WaitingToLoadLevel = false;
				SceneManager.LoadScene(m_LevelNames[m_LevelIndex]);
			}
		}

		if (m_WaitingToLoadStatScene)
		{
			if (Time.unscaledTime > m_Timer + m_Delay)
			{
				m_WaitingToLoadStatScene = false;
				PublicVars.instance.Music.SetLowCut(0);
				PublicVars.instance.Music.SetHighCut(0);
				SceneManager.LoadScene(m_StatSceneName);
			}
		}

		// Holding L with 8, 9 or 0 restarts from the first cutscene.
		if (Input.GetKey(KeyCode.L))
		{
			if (Input.GetKeyDown(KeyCode.Alpha8))
			{
				m_LevelIndex = 0;
				LoadCutscene(0, 0);
			}
			if (Input.GetKeyDown(KeyCode.Alpha9))
			{
				m_LevelIndex = 0;
				LoadCutscene(0, 0);
			}
			if (Input.GetKeyDown(KeyCode.Alpha0))
			{
				m_LevelIndex = 0;
				LoadCutscene(0, 0);
			}
		}
	}

	public void LoadCutscene(float delay, int index)
	{
		m_Timer = Time.unscaledTime;
		m_Delay = delay;
		m_LevelIndex = index;
		m_WaitingToLoadCutscene = true;
	}

	public void LoadCutscene(float delay = 0)
	{
		// For example, index 1 becomes 2, and m_CutsceneNames[2] loads after the delay.
		m_Timer = Time.unscaledTime;
		m_Delay = delay;
		m_LevelIndex++;
		m_WaitingToLoadCutscene = true;
	}

	public void LoadLevel(float delay = 0)
	{
		m_Timer = Time.unscaledTime;
		m_Delay = delay;
		m_WaitingToLoadLevel = true;

		// Clears the new-record flags ahead of the coming run.
		m_NewScore = false;
		m_NewTime = false;
		m_NewCompleted = false;
	}

	public void LoadStatScene(float delay, bool completed)
	{
		// Restores normal time before the delayed stat scene loads.
		Time.timeScale = 1;
		m_Timer = Time.unscaledTime;
		m_Delay = delay;
		m_WaitingToLoadStatScene = true;
	}

	/// <summary>
	/// Sets the new-record flags against the previous entry, then stores the best score and time
	/// with this run's result.
	/// </summary>
	public void SendLevelStats(ulong score, float time, bool completed)
	{
		if (m_StatsDict.ContainsKey(m_LevelIndex))
		{
			var prevScore = m_StatsDict[m_LevelIndex].Score;
			var prevTime = m_StatsDict[m_LevelIndex].Time;
			var prevCompleted = m_StatsDict[m_LevelIndex].Completed;

			if (score > prevScore)
			{
				prevScore = score;
				m_NewScore = true;
			}
			// A completed run counts as a new time record when its time is larger. For example, 35
			// after 30 stores 35.
			if (completed && time > prevTime)
			{
				prevTime = time;
				m_NewTime = true;
			}
			if (!prevCompleted && completed)
			{
				m_NewCompleted = true;
			}

			// Score and time keep the best values, but Completed takes this run's value.
			m_StatsDict[m_LevelIndex] = new LevelStats(prevScore, prevTime, completed);
		}
		else
		{
			// The first entry for a level is stored as given and sets no new-record flags.
			m_StatsDict.Add(m_LevelIndex, new LevelStats(score, time, completed));
		}
	}
}
