// Stand-in for Steamworks.NET: the Steam client and its servers (leaderboards, stats, achievements,
// friends), kept in memory. Only the types and members src/ uses, plus a host-side class
// (Steamworks.SteamHost) that tests use to seed other users' scores and friends and to read the result.
// Asynchronous results never arrive inside the call that started them: they are queued and delivered by a
// later SteamAPI.RunCallbacks(), which SteamManager.Update calls every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

/// <summary>Brings the Steam client up in Awake and pumps its callbacks every frame.</summary>
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get; internal set; }

    void Awake() { Initialized = true; }
    void Update() { SteamAPI.RunCallbacks(); }
    void OnDestroy() { Initialized = false; }
}

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultInvalidParam = 8 }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodKeepBest = 1 }
    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser, k_ELeaderboardDataRequestFriends
    }

    public record struct CSteamID(ulong m_SteamID);
    public record struct AppId_t(uint m_AppId);
    public record struct CGameID(ulong m_GameID)
    {
        public CGameID(AppId_t app) : this(app.m_AppId) { }
        public static explicit operator ulong(CGameID v) => v.m_GameID;
    }
    public record struct SteamAPICall_t(ulong m_SteamAPICall);
    public record struct SteamLeaderboard_t(ulong m_SteamLeaderboard);
    public record struct SteamLeaderboardEntries_t(ulong m_SteamLeaderboardEntries);

    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    public struct LeaderboardScoreUploaded_t { public SteamLeaderboard_t m_hSteamLeaderboard; public int m_nScore; public byte m_bScoreChanged; }
    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; }
    public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }

    interface ICallResult { void Complete(object payload); }

    /// <summary>Receives the result of the last call Set, on a later pump; a new Set replaces a pending one.</summary>
    public sealed class CallResult<T> : ICallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate m_Func;

        public CallResult(APIDispatchDelegate func = null) { m_Func = func; }

        public void Set(SteamAPICall_t call, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            foreach (ulong old in SteamHost.s_callResults.Where(p => p.Value == this).Select(p => p.Key).ToList()) SteamHost.s_callResults.Remove(old);
            SteamHost.s_callResults[call.m_SteamAPICall] = this;
        }

        void ICallResult.Complete(object payload) => m_Func?.Invoke((T)payload, false);
    }

    /// <summary>Receives every broadcast of type T on later pumps.</summary>
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);
        public static Callback<T> Create(DispatchDelegate func)
        {
            SteamHost.s_callbacks.Add(o => { if (o is T t) func(t); });
            return new Callback<T>();
        }
    }

    public static class SteamAPI
    {
        /// <summary>Delivers what was queued before this call; what the handlers queue waits for the next pump.</summary>
        public static void RunCallbacks()
        {
            var batch = SteamHost.s_queue.ToList();
            SteamHost.s_queue.Clear();
            foreach (var (handle, payload) in batch)
            {
                if (handle == 0)
                    foreach (Action<object> cb in SteamHost.s_callbacks.ToList()) cb(payload);
                else if (SteamHost.s_callResults.Remove(handle, out ICallResult owner)) owner.Complete(payload);
            }
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(SteamHost.AppId);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamHost.s_names[SteamHost.DefaultUserId];
        public static string GetFriendPersonaName(CSteamID id) => SteamHost.s_names.TryGetValue(id.m_SteamID, out var n) ? n : "[unknown]";
    }

    public static class SteamUserStats
    {
        public static SteamAPICall_t FindLeaderboard(string name) =>
            SteamHost.Enqueue(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t(SteamHost.Board(name).Id), m_bLeaderboardFound = 1 });

        /// <summary>Keep best: the stored score changes only when the new one is higher.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var b = SteamHost.s_boards.Values.First(x => x.Id == board.m_SteamLeaderboard);
            bool better = !b.Scores.TryGetValue(SteamHost.DefaultUserId, out var old) || nScore > old.Score;
            if (better) b.Set(SteamHost.DefaultUserId, nScore);
            return SteamHost.Enqueue(new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = board, m_nScore = nScore, m_bScoreChanged = (byte)(better ? 1 : 0) });
        }

        /// <summary>
        /// Global: ranks nRangeStart..nRangeEnd. GlobalAroundUser: the user's rank plus the offsets, shifted to stay
        /// on the board; nothing if the user has no entry. Friends: the user and friends with entries. Ranks are global (1 = highest).
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t board, ELeaderboardDataRequest request, int nRangeStart, int nRangeEnd)
        {
            var ranked = SteamHost.s_boards.Values.First(x => x.Id == board.m_SteamLeaderboard).Ranked();
            int lo = nRangeStart, hi = nRangeEnd;
            if (request == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
            {
                int me = ranked.FindIndex(e => e.User == SteamHost.DefaultUserId) + 1;
                lo = me + nRangeStart; hi = me + nRangeEnd;
                if (lo < 1) { hi += 1 - lo; lo = 1; }
                if (hi > ranked.Count) { lo = Math.Max(1, lo - (hi - ranked.Count)); hi = ranked.Count; }
                if (me == 0) hi = 0;
            }
            var rows = new List<LeaderboardEntry_t>();
            for (int rank = 1; rank <= ranked.Count; rank++)
            {
                var e = ranked[rank - 1];
                bool take = request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends
                    ? e.User == SteamHost.DefaultUserId || SteamHost.s_friends.Contains(e.User)
                    : rank >= lo && rank <= hi;
                if (take) rows.Add(new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.User), m_nGlobalRank = rank, m_nScore = e.Score });
            }
            SteamHost.s_downloads.Add(rows);
            return SteamHost.Enqueue(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = board,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)SteamHost.s_downloads.Count - 1),
                m_cEntryCount = rows.Count,
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = SteamHost.s_downloads[(int)hEntries.m_SteamLeaderboardEntries][index];
            return true;
        }

        public static bool RequestCurrentStats()
        {
            SteamHost.Enqueue(new UserStatsReceived_t { m_nGameID = SteamHost.AppId, m_eResult = EResult.k_EResultOK }, broadcast: true);
            return true;
        }

        public static bool GetStat(string pchName, out int pData) { SteamHost.s_stats.TryGetValue(pchName, out pData); return true; }
        public static bool SetStat(string pchName, int nData) { SteamHost.s_stats[pchName] = nData; return true; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = SteamHost.s_achievements.Contains(pchName); return true; }
        public static bool SetAchievement(string pchName) { SteamHost.s_achievements.Add(pchName); return true; }

        public static bool StoreStats()
        {
            SteamHost.StoreCount++;
            SteamHost.Enqueue(new UserStatsStored_t { m_nGameID = SteamHost.AppId, m_eResult = EResult.k_EResultOK }, broadcast: true);
            return true;
        }
    }

    /// <summary>The host's side of the Steam stand-in: the current user is DefaultUserId ("Player").</summary>
    public static class SteamHost
    {
        public const ulong DefaultUserId = 76561198000000001UL;
        internal const uint AppId = 480;
        /// <summary>StoreStats calls since Reset.</summary>
        public static int StoreCount;

        internal sealed class Entry { public ulong User; public int Score; public long Seq; }
        internal sealed class LeaderBoard
        {
            public ulong Id;
            public readonly Dictionary<ulong, Entry> Scores = new Dictionary<ulong, Entry>();
            public void Set(ulong user, int score) => Scores[user] = new Entry { User = user, Score = score, Seq = ++s_seq };
            // Highest first; ties go to whoever set the score first.
            public List<Entry> Ranked() => Scores.Values.OrderByDescending(e => e.Score).ThenBy(e => e.Seq).ToList();
        }

        internal static readonly List<(ulong, object)> s_queue = new List<(ulong, object)>();
        internal static readonly Dictionary<ulong, ICallResult> s_callResults = new Dictionary<ulong, ICallResult>();
        internal static readonly List<Action<object>> s_callbacks = new List<Action<object>>();
        internal static readonly Dictionary<string, LeaderBoard> s_boards = new Dictionary<string, LeaderBoard>();
        internal static readonly List<List<LeaderboardEntry_t>> s_downloads = new List<List<LeaderboardEntry_t>>();
        internal static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();
        internal static readonly HashSet<string> s_achievements = new HashSet<string>();
        internal static readonly Dictionary<ulong, string> s_names = new Dictionary<ulong, string> { [DefaultUserId] = "Player" };
        internal static readonly HashSet<ulong> s_friends = new HashSet<ulong>();
        static ulong s_nextCall;
        static long s_seq;

        /// <summary>A fresh Steam: no boards, stats, achievements, friends or pending results.</summary>
        public static void Reset()
        {
            s_queue.Clear(); s_callResults.Clear(); s_callbacks.Clear(); s_boards.Clear(); s_downloads.Clear();
            s_stats.Clear(); s_achievements.Clear(); s_friends.Clear(); s_names.Clear();
            s_names[DefaultUserId] = "Player";
            StoreCount = 0;
            SteamManager.Initialized = false;
        }

        public static void AddFriend(ulong id, string personaName) { s_friends.Add(id); s_names[id] = personaName; }

        /// <summary>Sets another user's score on a board, creating the board if needed.</summary>
        public static void SeedScore(string board, ulong userId, string personaName, int score) { Board(board).Set(userId, score); s_names[userId] = personaName; }
        public static int? GetScore(string board, ulong userId) => s_boards.TryGetValue(board, out var b) && b.Scores.TryGetValue(userId, out var e) ? e.Score : (int?)null;
        /// <summary>Rank of a user on a board (1 = highest), 0 if no entry.</summary>
        public static int GetRank(string board, ulong userId) => s_boards[board].Ranked().FindIndex(e => e.User == userId) + 1;
        public static void SeedStat(string name, int value) => s_stats[name] = value;
        public static int GetStat(string name) => s_stats.TryGetValue(name, out var v) ? v : 0;
        public static bool IsAchieved(string name) => s_achievements.Contains(name);
        /// <summary>Results and broadcasts queued for the next SteamAPI.RunCallbacks.</summary>

        internal static LeaderBoard Board(string name)
        {
            if (!s_boards.TryGetValue(name, out var b)) s_boards[name] = b = new LeaderBoard { Id = (ulong)s_boards.Count + 1 };
            return b;
        }

        internal static SteamAPICall_t Enqueue(object payload, bool broadcast = false)
        {
            ulong h = broadcast ? 0 : ++s_nextCall;
            s_queue.Add((h, payload));
            return new SteamAPICall_t(h);
        }
    }
}
