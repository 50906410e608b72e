/*
 * Shows one of six PlayFab leaderboard lists in ten fixed text rows. A tab index chooses all-time,
 * weekly or daily, and a toggle chooses top scores or scores around the player; DisplayScores
 * reads both to pick the list and the title. The lists are assigned from outside, and each Loaded
 * method redraws only when its list is the one being shown.
 */
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using PlayFab.ClientModels;
using UnityEngine.UI;
using Steamworks;

public class Leaderboard : MonoBehaviour
{
    //Store all the player data here
    public List<PlayerLeaderboardEntry> AllTimeList;
    public List<PlayerLeaderboardEntry> AllTimeCentredList;
    public List<PlayerLeaderboardEntry> WeeklyList;
    public List<PlayerLeaderboardEntry> WeeklyCentredList;
    public List<PlayerLeaderboardEntry> DailyList;
    public List<PlayerLeaderboardEntry> DailyCentredList;
    List<PlayerLeaderboardEntry> m_DisplayList;

    //Text boxes to write the player names and scores to
    [SerializeField] Text[] m_RankingTexts;
    [SerializeField] Text[] m_DisplayNameTexts;
    [SerializeField] Text[] m_ScoreTexts;
    //Text box to show which scores we are displaying
    [SerializeField] Text m_TopToggleText;
    [SerializeField] Text m_LeaderboardTitle;

    //Steam
    public SteamLeaderboard_t s_currentLBAlltime;
    public SteamLeaderboard_t s_currentLBWeekly;
    bool s_initializedAlltime;
    bool s_initializedWeekly;
    const string NAME_ALLTIME = "HighScore";
    const string NAME_WEEKLY = "HighScoreWeekly";

    /// <summary>
    /// 1 selects weekly, 2 selects daily, and any other value selects all-time.
    /// </summary>
    int m_Index;
    /// <summary>
    /// True shows the top list; false shows the list centred on the player.
    /// </summary>
    bool m_Top;

    void Start()
    {
        m_Index = 0;
        m_Top = true;
    }

    //Print the dataset
    public void print(List<PlayerLeaderboardEntry> list)
    {
        // Logs raw stat values, without the conversion that DisplayScores applies.
        foreach (var item in list)
        {
            Debug.Log(item.DisplayName + " has scored " + item.StatValue);
        }
    }

    //Fill the leaderboard with the placements, names, and scores
    public void DisplayScores()
    {
        switch (m_Index)
        {
            case 1:
                m_DisplayList = m_Top ? WeeklyList : WeeklyCentredList;
                m_LeaderboardTitle.text = "Weekly Leaderboard";
                break;
            case 2:
                m_DisplayList = m_Top ? DailyList : DailyCentredList;
                m_LeaderboardTitle.text = "Daily Leaderboard";
                break;
            default:
                m_DisplayList = m_Top ? AllTimeList : AllTimeCentredList;
                m_LeaderboardTitle.text = "All Time Leaderboard";
                break;
        }

        // The chosen list must already be assigned, since its Count is read. Rows past that count
        // are blanked so that entries from a longer list shown earlier do not linger.
        for (int i = 0; i < 10; i++)
        {
            if (i < m_DisplayList.Count)
            {
                // Position is zero-based, so entry 0 shows as rank 1.
                m_RankingTexts[i].text = (m_DisplayList[i].Position + 1).ToString();
                m_DisplayNameTexts[i].text = string.IsNullOrEmpty(m_DisplayList[i].DisplayName) ? "Anonymous" : m_DisplayList[i].DisplayName;
                // Empty names show as Anonymous, and the stored stat value is converted before
                // display.
                m_ScoreTexts[i].text = PlayFabManager.ConvertScoreFromPlayfab(m_DisplayList[i].StatValue).ToString();
            }
            else
            {
                m_RankingTexts[i].text = "";
                m_DisplayNameTexts[i].text = "";
                m_ScoreTexts[i].text = "";
            }
        }
    }

    //Tie these to the top tabs
    public void ChangeList(int index)
    {
        m_Index = index;
        DisplayScores();
    }

    /// <summary>
    /// Does nothing unless PlayFabManager reports a login. The label names the mode that a further
    /// press would switch to.
    /// </summary>
    public void ToggleCentred()
    {
        if (!PlayFabManager.instance.LoggedIn)
        {
            return;
        }

        m_Top = !m_Top;
        DisplayScores();

        m_TopToggleText.text = m_Top ? "My Score" : "Top Scores";
    }

    /// <summary>
    /// Each Loaded method checks both tab and mode; for example, WeeklyCentredLoaded redraws only
    /// when m_Index is 1 and m_Top is false.
    /// </summary>
    public void AllTimeLoaded()
    {
        if (m_Index == 0 && m_Top)
        {
            DisplayScores();
        }
    }

    public void AllTimeCentredLoaded()
    {
        if (m_Index == 0 && !m_Top)
        {
            DisplayScores();
        }
    }

    public void WeeklyLoaded()
    {
        if (m_Index == 1 && m_Top)
        {
            DisplayScores();
        }
    }

    public void WeeklyCentredLoaded()
    {
        if (m_Index == 1 && !m_Top)
        {
            DisplayScores();
        }
    }

    public void DailyLoaded()
    {
        if (m_Index == 2 && m_Top)
        {
            DisplayScores();
        }
    }

    public void DailyCentredLoaded()
    {
        if (m_Index == 2 && !m_Top)
        {
            DisplayScores();
        }
    }

    CallResult<LeaderboardFindResult_t> m_findResultAlltime = new CallResult<LeaderboardFindResult_t>();
    CallResult<LeaderboardFindResult_t> m_findResultWeekly = new CallResult<LeaderboardFindResult_t>();
    CallResult<LeaderboardScoreUploaded_t> m_uploadResultAlltime = new CallResult<LeaderboardScoreUploaded_t>();
    CallResult<LeaderboardScoreUploaded_t> m_uploadResultWeekly = new CallResult<LeaderboardScoreUploaded_t>();
    CallResult<LeaderboardScoresDownloaded_t> m_downloadResultAlltime = new CallResult<LeaderboardScoresDownloaded_t>();
    CallResult<LeaderboardScoresDownloaded_t> m_downloadResultWeekly = new CallResult<LeaderboardScoresDownloaded_t>();
}
