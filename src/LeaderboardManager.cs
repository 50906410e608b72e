/*
 * Talks to Steam leaderboards through asynchronous calls whose results arrive in callbacks. Start
 * looks up an all-time board and a weekly board; their callbacks store the handles and mark each
 * board ready, and UpdateScore uploads only to ready boards, keeping the best score. Upload
 * callbacks are counted so that LeaderboardUI.OnScoreUploaded fires once both boards have
 * reported. GetLeaderBoardData requests entries for a filter, and the download callback turns them
 * into LeaderboardData and passes them with that filter to LeaderboardUI.FillLeaderboard. Two
 * static helpers pack a ulong score into an int and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using UnityEngine.UI;

public class LeaderboardManager : MonoBehaviour
{
    public SteamLeaderboard_t s_currentLBAlltime;
    public SteamLeaderboard_t s_currentLBWeekly;
    /// <summary>
    /// Set true when the find callback runs, whatever its failure and found values.
    /// </summary>
    bool s_initializedAlltime;
    bool s_initializedWeekly;
    const string NAME_ALLTIME = "HighScore";
    const string NAME_WEEKLY = "HighScoreWeekly";

    /// <summary>
    /// Each flag is set by its upload callback; both are reset together once both are set.
    /// </summary>
    bool _alltimeUploaded;
    bool _weeklyUploaded;

    LeaderboardUI _leaderboardUi;

    /// <summary>
    /// Only the latest request's filter is kept, and it is handed to the UI when a download
    /// completes.
    /// </summary>
    FilterType _recentlyRequestedFilter;

    CallResult<LeaderboardFindResult_t> m_findResultAlltime = new CallResult<LeaderboardFindResult_t>();
    CallResult<LeaderboardFindResult_t> m_findResultWeekly = new CallResult<LeaderboardFindResult_t>();
    CallResult<LeaderboardScoreUploaded_t> m_uploadResultAlltime = new CallResult<LeaderboardScoreUploaded_t>();
    CallResult<LeaderboardScoreUploaded_t> m_uploadResultWeekly = new CallResult<LeaderboardScoreUploaded_t>();
    CallResult<LeaderboardScoresDownloaded_t> m_downloadResultAlltime = new CallResult<LeaderboardScoresDownloaded_t>();
    CallResult<LeaderboardScoresDownloaded_t> m_downloadResultWeekly = new CallResult<LeaderboardScoresDownloaded_t>();

    List<LeaderboardData> LeaderboardDataset;
    public struct LeaderboardData
    {
        public string username;
        public CSteamID id;
        public int rank;
        public int score;
    }


    public enum FilterType
    {
        TopAllTime,
        TopWeekly,
        CentredAllTime,
        CentredWeekly,
        FriendsAllTime,
        FriendsWeekly,
    }

    public void UpdateScore(int score)
    {
        // A board whose lookup has not finished is skipped. Its upload flag then never sets, so
        // OnScoreUploaded waits until a later upload in which both boards report.
        if (s_initializedAlltime)
        {
            SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(s_currentLBAlltime, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
            m_uploadResultAlltime.Set(handle, OnLeaderboardUploadResultAlltime);
        }

        if (s_initializedWeekly)
        {
            SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(s_currentLBWeekly, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
            m_uploadResultWeekly.Set(handle, OnLeaderboardUploadResultWeekly);
        }
    }

    void Start()
    {
        _leaderboardUi = GetComponent<LeaderboardUI>();

        SteamAPICall_t handle = SteamUserStats.FindLeaderboard(NAME_ALLTIME);
        m_findResultAlltime.Set(handle, OnLeaderboardFindResultAlltime);

        handle = SteamUserStats.FindLeaderboard(NAME_WEEKLY);
        m_findResultWeekly.Set(handle, OnLeaderboardFindResultWeekly);
    }

    void Update()
    {
    }

    void OnLeaderboardFindResultAlltime(LeaderboardFindResult_t pCallback, bool failure)
    {
        Debug.Log(string.Format("Steam Leaderboard Find: Did it fail? {0}, Found: {1}, leaderboardID: {2}", failure, pCallback.m_bLeaderboardFound, pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));
        s_currentLBAlltime = pCallback.m_hSteamLeaderboard;
        s_initializedAlltime = true;
    }

    void OnLeaderboardFindResultWeekly(LeaderboardFindResult_t pCallback, bool failure)
    {
        Debug.Log(string.Format("Steam Leaderboard Find: Did it fail? {0}, Found: {1}, leaderboardID: {2}", failure, pCallback.m_bLeaderboardFound, pCallback.m_hSteamLeaderboard.m_SteamLeaderboard));
        s_currentLBWeekly = pCallback.m_hSteamLeaderboard;
        s_initializedWeekly = true;
    }

    void OnLeaderboardUploadResultAlltime(LeaderboardScoreUploaded_t pCallback, bool failure)
    {
        Debug.Log(string.Format("Steam Leaderboard Upload: Did it fail? {0}, Score: {1}, HasChanged: {2}", failure, pCallback.m_nScore, pCallback.m_bScoreChanged));
        // The upload is reported as done even when failure is true.
        OnUploadSuccess(FilterType.CentredAllTime);
    }

    void OnLeaderboardUploadResultWeekly(LeaderboardScoreUploaded_t pCallback, bool failure)
    {
        Debug.Log(string.Format("Steam Leaderboard Upload: Did it fail? {0}, Score: {1}, HasChanged: {2}", failure, pCallback.m_nScore, pCallback.m_bScoreChanged));
        OnUploadSuccess(FilterType.CentredWeekly);
    }

    void OnUploadSuccess(FilterType type)
    {
        switch (type)
        {
            case FilterType.CentredAllTime:
                _alltimeUploaded = true;
                break;
            case FilterType.CentredWeekly:
                _weeklyUploaded = true;
                break;
            default:
                // Only the two centred types are passed in this class; any other type throws.
                throw new ArgumentOutOfRangeException("type", type, null);
        }

        if (_alltimeUploaded && _weeklyUploaded)
        {
            _alltimeUploaded = false;
            _weeklyUploaded = false;
            
            _leaderboardUi.OnScoreUploaded();
        }
    }

    public void GetLeaderBoardData(FilterType filter, int entries = 10)
    {
        SteamLeaderboard_t leaderboard = s_currentLBAlltime;

        // Weekly filters use the weekly board; all others use the all-time board.
        if (filter == FilterType.CentredWeekly || filter == FilterType.TopWeekly || filter == FilterType.FriendsWeekly)
        {
            leaderboard = s_currentLBWeekly;
        }

        // Global ranks 1 to entries serve the Top filters; the switch below replaces the handle
        // for centred and friends requests.
        SteamAPICall_t handle = SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, entries);

        switch (filter)
        {
            case FilterType.CentredWeekly:
                // The around-user range uses integer halves: entries 10 asks for -5 to 5, and
                // entries 7 for -3 to 3.
                handle = SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -entries / 2, entries / 2);
                break;
            case FilterType.CentredAllTime:
                handle = SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -entries / 2, entries / 2);
                break;
            case FilterType.FriendsWeekly:
                handle = SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, entries);
                break;
            case FilterType.FriendsAllTime:
                handle = SteamUserStats.DownloadLeaderboardEntries(leaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, entries);
                break;
        }

        _recentlyRequestedFilter = filter;
        // Every download, weekly or not, is tracked by this one CallResult.
        m_downloadResultWeekly.Set(handle, OnLeaderboardDownloadResult);
    }

    void OnLeaderboardDownloadResult(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        Debug.Log(string.Format("Steam Leaderboard Download: Did it fail? {0}, Result - {1}", failure, pCallback.m_hSteamLeaderboardEntries));

        // A new list replaces the previous dataset on each download.
        LeaderboardDataset = new List<LeaderboardData>();

        for (int index = 0; index < pCallback.m_cEntryCount; ++index)
        {
            LeaderboardEntry_t lbEntry;
            // Reads each downloaded entry by index, with no extra details requested.
            SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, index, out lbEntry, null, 0);

            LeaderboardData data = new LeaderboardData();

            //Get the player name and steamid for display
            data.username = SteamFriends.GetFriendPersonaName(lbEntry.m_steamIDUser);
            data.id = lbEntry.m_steamIDUser;
            data.rank = lbEntry.m_nGlobalRank;
            data.score = lbEntry.m_nScore;
            LeaderboardDataset.Add(data);

            Debug.Log(String.Format("User: {0} - Score: {1} - Rank: {2}", data.username, data.score, data.rank));
        }

        _leaderboardUi.FillLeaderboard(LeaderboardDataset, _recentlyRequestedFilter);
    }

    /// <summary>
    /// Keeps the first eight digits and stores the number of dropped digits in the hundred-millions
    /// place. For example, 1234567890 has ten digits, is divided by 100 to give 12345678, and
    /// adding 200000000 gives 212345678. Inputs of eight digits or fewer pass through unchanged,
    /// and even a twenty-digit ulong packs to at most 1299999999, which fits in an int.
    /// </summary>
    public static int ConvertScoreToLeaderboard(ulong input)
    {
        int output;
        int digitCount = input.ToString().Length;

        if (digitCount > 8)
        {
            // Builds 10 to the power of the dropped-digit count from a string of zeros.
            ulong base10 = Convert.ToUInt64("1" + new string('0', digitCount - 8));
            output = (int)(input / base10);
            output += 100000000 * (digitCount - 8);
        }
        else
        {
            output = (int)input;
        }

        return output;
    }

    /// <summary>
    /// Reverses the packing: 212345678 gives digit 2, strips 200000000, and multiplies 12345678 by
    /// 100 to get 1234567800, so the dropped digits come back as zeros.
    /// </summary>
    public static ulong ConvertScoreFromLeaderboard(int input)
    {
        ulong output;
        ulong unsignedInput = (ulong)input;
        int digit = input / 100000000;
        output = (unsignedInput - (ulong)(digit * 100000000)) * Convert.ToUInt64("1" + new string('0', digit));

        return output;
    }
}
