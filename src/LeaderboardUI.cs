/*
 * Shows a leaderboard panel once both RequestLeaderboard and OnScoreUploaded have been called, in
 * either order, since each one calls TryShow. LoadScores clears the rows and asks
 * LeaderboardManager for 10 entries, and FillLeaderboard writes the rows and clears _busy. Update
 * lets horizontal input step through six filter views in a ring. _busy blocks new requests until
 * the rows are filled, and _inputLocked makes the stick return to centre between steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LeaderboardUI : MonoBehaviour
{
	/// <summary>
	/// The three row arrays are indexed in parallel by the loop bound of _rankingTexts, so
	/// _scoreTexts and _nameTexts must be at least as long.
	/// </summary>
	[SerializeField] private Text[] _rankingTexts;
	[SerializeField] private Text[] _scoreTexts;
	[SerializeField] private Text[] _nameTexts;
	[SerializeField] private Text _title;
	[SerializeField] private Text _instructions;
	[SerializeField] private GameObject _leaderboardObject;

    public enum LeaderboardState
    {
	    Alltime,
	    Weekly
    }
    
	private LeaderboardManager _leaderboardManager;

	private LeaderboardManager.FilterType _filterType;
	private bool _credits;


	/// <summary>
	/// Set by UploadScore and CycleLeaderboards and cleared only in FillLeaderboard; while it is
	/// set, Update ignores cycling and UploadScore returns early.
	/// </summary>
	private bool _busy = false;
	private bool _inputLocked = false;
	/// <summary>
	/// Until OnScoreUploaded sets this, Update does nothing and TryShow cannot show the panel.
	/// </summary>
	private bool _scoreLoaded = false;
	private bool _leaderboardRequested = false;

	private bool _hundredPercent;
	private bool _full;
	private bool _hard;
	
	public static LeaderboardUI instance;
	private void Awake()
	{
		if(instance == null) instance = this;
		// The first instance is kept, and any later one destroys its own GameObject.
		if(instance != this) Destroy(gameObject);
	}
	// Use this for initialization
	void Start ()
	{
		_leaderboardManager = GetComponent<LeaderboardManager>();
		_inputLocked = true;
		_gameManager = GameManager.instance;
		Init();

		bool xbox = Settings.CurrentControlType == ControlType.XBOX;
		_instructions.text = "Press " + (xbox ? "A" : "SPACE") + " to play again. Press " + (xbox ? "B" : "ESC") + " to go to menu. ";
	}

	private float _fadeStart;
	private bool _fading;
	private bool _active;
	private GameManager _gameManager;
	void Update ()
	{

		if (!_scoreLoaded) return;
		// Unlocks only when both sticks sit within 0.5 of centre, so a single held push moves just
		// one step.
		if (U.GetAxis(AxisType.HORIZONTAL).Abs() < 0.5f && U.GetAxis(AxisType.RHORIZONTAL).Abs() < 0.5f) _inputLocked = false;
		if(_busy || _inputLocked) return;
		// Pushing left passes 1 and pushing right passes -1. For example, from CentredAllTime,
		// left loads TopAllTime and right loads FriendsAllTime.
		if (U.GetAxis(AxisType.HORIZONTAL) < -0.5f || U.GetAxis(AxisType.RHORIZONTAL) < -0.5f)
		{
			CycleLeaderboards(1);
		}
		else if (U.GetAxis(AxisType.HORIZONTAL) > 0.5f || U.GetAxis(AxisType.RHORIZONTAL) > 0.5f) 
		{
			CycleLeaderboards(-1);
		}
		
		// _active is set only by TryShow. Because of the early return above, Back and Select are
		// also ignored while a load is in progress.
		if (_active)
		{
			if (Input.GetButtonDown("Back"))
			{
				_instructions.text = "LOADING";
				SceneManager.LoadScene("EndlessMenu");
			}
			if (Input.GetButtonDown("Select"))
			{
				_instructions.text = "LOADING";
				SceneManager.LoadScene("Marmalade Endless");
			}
		}

	}

	private void Init()
	{
		_title.text = "";
		ResetLeaderboardUI();
	}

	/// <summary>
	/// With 1 the ring runs CentredAllTime, TopAllTime, FriendsWeekly, CentredWeekly, TopWeekly,
	/// FriendsAllTime and back to CentredAllTime; any other value walks it in reverse. It steps
	/// from _filterType, which only FillLeaderboard updates.
	/// </summary>
	private void CycleLeaderboards(int i)
	{
		_inputLocked = true;
		_busy = true;
		switch (_filterType)
		{
			case LeaderboardManager.FilterType.TopAllTime:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.FriendsWeekly : LeaderboardManager.FilterType.CentredAllTime);
				break;
			case LeaderboardManager.FilterType.CentredAllTime:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.TopAllTime : LeaderboardManager.FilterType.FriendsAllTime);
				break;
			case LeaderboardManager.FilterType.FriendsAllTime:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.CentredAllTime : LeaderboardManager.FilterType.TopWeekly);
				break;
			case LeaderboardManager.FilterType.TopWeekly:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.FriendsAllTime : LeaderboardManager.FilterType.CentredWeekly);
				break;
			case LeaderboardManager.FilterType.CentredWeekly:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.TopWeekly : LeaderboardManager.FilterType.FriendsWeekly);
				break;
			case LeaderboardManager.FilterType.FriendsWeekly:
				LoadScores(i == 1 ? LeaderboardManager.FilterType.CentredWeekly : LeaderboardManager.FilterType.TopAllTime);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public void UploadScore(ulong score)
	{
		if (_gameManager.PracticeMode) return;
		if(_busy) return;
		// _busy is set before the Debug check, so it is set whether or not a score is sent.
		_busy = true;
		if (!Settings.instance.Debug)
		{
			int points = LeaderboardManager.ConvertScoreToLeaderboard(score);
			_leaderboardManager.UpdateScore(points);
		}
	}

	public void LoadScores(LeaderboardManager.FilterType filterType)
	{
		ResetLeaderboardUI();
		_title.text = "LOADING";
		_leaderboardManager.GetLeaderBoardData(filterType, 10);
	}

	public void RequestLeaderboard()
	{
		_leaderboardRequested = true;

		TryShow();
	}

	public void TryShow()
	{
		// Whichever of the two flags is set second opens the panel, and each later call while both
		// are true loads CentredAllTime again.
		if (_leaderboardRequested && _scoreLoaded)
		{
			_leaderboardObject.SetActive(true);
			LoadScores(LeaderboardManager.FilterType.CentredAllTime);
			_fading = true;
			_fadeStart = Time.unscaledTime;
			_active = true;
		}
	}

	public void OnScoreUploaded()
	{
		_scoreLoaded = true;
		TryShow();
	}

	public void FillLeaderboard(List<LeaderboardManager.LeaderboardData> dataList, LeaderboardManager.FilterType filterType)
	{
		string title = "";
		bool allTime = false;

		switch (filterType)
		{
			case LeaderboardManager.FilterType.TopAllTime:
				allTime = true;
				title = "TOP";
				break;
			case LeaderboardManager.FilterType.TopWeekly:
				title = "TOP";
				break;
			case LeaderboardManager.FilterType.CentredAllTime:
				allTime = true;
				title = "CENTRED";
				break;
			case LeaderboardManager.FilterType.CentredWeekly:
				title = "CENTRED";
				break;
			case LeaderboardManager.FilterType.FriendsAllTime:
				allTime = true;
				title = "FRIENDS";
				break;
			case LeaderboardManager.FilterType.FriendsWeekly:
				title = "FRIENDS";
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(filterType), filterType, null);
		}

		_filterType = filterType;
		// For example, FriendsWeekly gives "< FRIENDS HIGH SCORES - WEEKLY >".
		_title.text = allTime ? "< " + title + " HIGH SCORES >" : "< " + title + " HIGH SCORES - WEEKLY >";
		
		for (int i = 0; i < dataList.Count; i++)
		{
			// Entries beyond the row count are dropped, and with fewer entries the remaining rows
			// stay blank from the earlier reset.
			if (i >= _rankingTexts.Length) break;
			Text rankingText = _rankingTexts[i];
			rankingText.text = dataList[i].rank + ".";
			
			// The score is converted back to game units and formatted with "n0", which adds group
			// separators for the current culture.
			string scoreString = LeaderboardManager.ConvertScoreFromLeaderboard(dataList[i].score).ToString("n0");
			
			_scoreTexts[i].text = scoreString;
			_nameTexts[i].text = dataList[i].username;
		}
		_busy = false;
	}

	private void ResetLeaderboardUI()
	{
		for (int i = 0; i < _rankingTexts.Length; i++)
		{
			_rankingTexts[i].text = "";
			_scoreTexts[i].text = "";
			_nameTexts[i].text = "";
		}
	}
}
