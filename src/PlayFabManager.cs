using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Holds the PlayFab login state, loads the leaderboard panel's lists and unpacks scores stored on PlayFab.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    public static PlayFabManager instance;

    [SerializeField] private Leaderboard m_Leaderboard;

    /// <summary>
    /// Set once a PlayFab login has succeeded.
    /// </summary>
    public bool LoggedIn { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Asks for each board's top ten and the ten around the player; each list goes to the panel as it arrives.
    /// </summary>
    public void LoadLeaderboards()
    {
        LoadBoard("HighScore",
            list => { m_Leaderboard.AllTimeList = list; m_Leaderboard.AllTimeLoaded(); },
            list => { m_Leaderboard.AllTimeCentredList = list; m_Leaderboard.AllTimeCentredLoaded(); });
        LoadBoard("HighScoreWeekly",
            list => { m_Leaderboard.WeeklyList = list; m_Leaderboard.WeeklyLoaded(); },
            list => { m_Leaderboard.WeeklyCentredList = list; m_Leaderboard.WeeklyCentredLoaded(); });
        LoadBoard("HighScoreDaily",
            list => { m_Leaderboard.DailyList = list; m_Leaderboard.DailyLoaded(); },
            list => { m_Leaderboard.DailyCentredList = list; m_Leaderboard.DailyCentredLoaded(); });
    }

    private void LoadBoard(string statistic, Action<List<PlayerLeaderboardEntry>> topLoaded, Action<List<PlayerLeaderboardEntry>> centredLoaded)
    {
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statistic, StartPosition = 0, MaxResultsCount = 10 },
            result => topLoaded(result.Leaderboard), OnLoadFailure);
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statistic, MaxResultsCount = 10 },
            result => centredLoaded(result.Leaderboard), OnLoadFailure);
    }

    private void OnLoadFailure(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// Scores are packed the same way as for the leaderboard, so they unpack the same way.
    /// </summary>
    public static ulong ConvertScoreFromPlayfab(int input)
    {
        return LeaderboardManager.ConvertScoreFromLeaderboard(input);
    }
}
