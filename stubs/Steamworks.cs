// Stand-in for Steamworks.NET: the Steam client and its servers (leaderboards, stats, achievements,
// friends), as an in-memory stand-in. Only the types and members src/ uses, plus a host-side class
// (Steamworks.SteamHost) that tests use to reset the state, pick the current user, add friends and
// seed other users' scores. Asynchronous results never arrive inside the call that started them:
// they are queued and delivered by a later SteamAPI.RunCallbacks() (which SteamManager.Update calls
// every frame).
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;

/// <summary>Brings the Steam client up in Awake and pumps its callbacks every frame.</summary>
public class SteamManager : UnityEngine.MonoBehaviour
{
    static SteamManager s_instance;

    /// <summary>True once a SteamManager's Awake ran (and the client is available), until it is destroyed or SteamHost.Reset.</summary>
    public static bool Initialized { get; internal set; }

    internal static void ResetStatic() { s_instance = null; Initialized = false; }

    void Awake()
    {
        s_instance = this;
        Initialized = SteamHost.ClientAvailable;
    }

    void Update()
    {
        if ((object)s_instance == this) SteamAPI.RunCallbacks();
    }

    void OnDestroy()
    {
        if ((object)s_instance == this) ResetStatic();
    }
}

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodNone = 0,
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
        k_ELeaderboardDataRequestFriends = 2,
    }

    // ---------- handles and ids ----------

    public record struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator ulong(CSteamID v) => v.m_SteamID;
        public static explicit operator CSteamID(ulong v) => new CSteamID(v);
        public override string ToString() => m_SteamID.ToString();
    }

    public record struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint id) { m_AppId = id; }
        public static explicit operator uint(AppId_t v) => v.m_AppId;
        public static explicit operator AppId_t(uint v) => new AppId_t(v);
        public override string ToString() => m_AppId.ToString();
    }

    /// <summary>Game id; for a plain app it equals the app id.</summary>
    public record struct CGameID
    {
        public ulong m_GameID;
        public CGameID(ulong id) { m_GameID = id; }
        public CGameID(AppId_t app) { m_GameID = app.m_AppId; }
        public static explicit operator ulong(CGameID v) => v.m_GameID;
        public static explicit operator CGameID(ulong v) => new CGameID(v);
        public override string ToString() => m_GameID.ToString();
    }

    public record struct SteamAPICall_t
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong v) { m_SteamAPICall = v; }
        public static explicit operator ulong(SteamAPICall_t v) => v.m_SteamAPICall;
        public override string ToString() => m_SteamAPICall.ToString();
    }

    public record struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
        public SteamLeaderboard_t(ulong v) { m_SteamLeaderboard = v; }
        public static explicit operator ulong(SteamLeaderboard_t v) => v.m_SteamLeaderboard;
        public override string ToString() => m_SteamLeaderboard.ToString();
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;
        public SteamLeaderboardEntries_t(ulong v) { m_SteamLeaderboardEntries = v; }
        public static explicit operator ulong(SteamLeaderboardEntries_t v) => v.m_SteamLeaderboardEntries;
        public override string ToString() => m_SteamLeaderboardEntries.ToString();
    }

    // ---------- results and broadcasts ----------

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;            // 1 = found (or created)
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;                     // 1 = the board exists and the upload was processed
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;                        // the score that was sent
        public byte m_bScoreChanged;                // 1 = the stored score changed
        public int m_nGlobalRankNew;                // rank after the upload (1 = highest)
        public int m_nGlobalRankPrevious;           // rank before the upload (0 = had no entry)
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;                      // always 0: score details are not kept
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    // ---------- dispatch ----------

    interface ICallResultSink { void Complete(ulong handle, object payload, bool ioFailure); }
    interface ICallbackSink { void Deliver(object payload); }

    /// <summary>Receives the result of one asynchronous call (the last handle Set), on a later pump.</summary>
    public sealed class CallResult<T> : ICallResultSink, IDisposable where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate m_Func;
        ulong m_hAPICall;

        public CallResult(APIDispatchDelegate func = null) { m_Func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func = null) => new CallResult<T>(func);

        /// <summary>Waits for the result of hAPICall; replaces any pending call (whose result is then dropped).</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) m_Func = func;
            Cancel();
            if (hAPICall.m_SteamAPICall == 0) return;
            m_hAPICall = hAPICall.m_SteamAPICall;
            SteamHost.s_callResults[m_hAPICall] = this;
        }

        public bool IsActive() => m_hAPICall != 0;

        public void Cancel()
        {
            if (m_hAPICall != 0 && SteamHost.s_callResults.TryGetValue(m_hAPICall, out var s) && s == this)
                SteamHost.s_callResults.Remove(m_hAPICall);
            m_hAPICall = 0;
        }

        public void Dispose() => Cancel();

        void ICallResultSink.Complete(ulong handle, object payload, bool ioFailure)
        {
            if (handle != m_hAPICall) return;
            m_hAPICall = 0;
            bool ok = payload is T;
            m_Func?.Invoke(ok ? (T)payload : default(T), ioFailure || !ok);
        }
    }

    /// <summary>Receives every broadcast of type T (e.g. UserStatsReceived_t) on later pumps.</summary>
    public sealed class Callback<T> : ICallbackSink, IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);

        DispatchDelegate m_Func;

        public Callback(DispatchDelegate func) { m_Func = func; SteamHost.s_callbacks.Add(this); }

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);

        public void Unregister() => SteamHost.s_callbacks.Remove(this);
        public void Dispose() => Unregister();

        void ICallbackSink.Deliver(object payload) { if (payload is T t) m_Func?.Invoke(t); }
    }

    public static class SteamAPI
    {
        /// <summary>Delivers everything queued before this call; anything queued by the handlers waits for the next
        /// pump. If a handler throws, the rest of the batch is still delivered, then the first exception is rethrown.</summary>
        public static void RunCallbacks()
        {
            if (SteamHost.s_queue.Count == 0) return;
            var batch = SteamHost.s_queue.ToList();
            SteamHost.s_queue.Clear();
            Exception first = null;
            void Guard(Action a) { try { a(); } catch (Exception e) { first = first ?? e; } }
            foreach (var item in batch)
            {
                if (item.Handle == 0)
                {
                    foreach (var cb in SteamHost.s_callbacks.ToList())
                        if (SteamHost.s_callbacks.Contains(cb)) Guard(() => cb.Deliver(item.Payload));
                }
                else if (SteamHost.s_callResults.TryGetValue(item.Handle, out var owner))
                {
                    SteamHost.s_callResults.Remove(item.Handle);
                    Guard(() => owner.Complete(item.Handle, item.Payload, item.IoFailure));
                }
            }
            if (first != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
        }
    }

    // ---------- the client API ----------

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t(SteamHost.AppId);
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamHost.s_userName;

        /// <summary>Name of a user Steam knows (current user, friends, seeded users); "[unknown]" otherwise.</summary>
        public static string GetFriendPersonaName(CSteamID id) =>
            SteamHost.s_names.TryGetValue(id.m_SteamID, out var n) ? n : "[unknown]";
    }

    public static class SteamUserStats
    {
        public static SteamAPICall_t FindLeaderboard(string name)
        {
            var b = SteamHost.BoardByName(name, true);
            return SteamHost.Enqueue(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t(b.Id),
                m_bLeaderboardFound = 1,
            });
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method,
            int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            var r = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = board, m_nScore = nScore };
            if (SteamHost.s_boardsById.TryGetValue(board.m_SteamLeaderboard, out var b))
            {
                ulong user = SteamHost.s_userId;
                r.m_bSuccess = 1;
                r.m_nGlobalRankPrevious = b.RankOf(user);
                bool had = b.Scores.TryGetValue(user, out var old);
                bool write = method == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest
                    ? !had || nScore > old.Score
                    : true;
                if (write)
                {
                    r.m_bScoreChanged = (byte)(!had || old.Score != nScore ? 1 : 0);
                    b.Set(user, nScore);
                }
                r.m_nGlobalRankNew = b.RankOf(user);
            }
            return SteamHost.Enqueue(r);
        }

        /// <summary>
        /// Global: ranks nRangeStart..nRangeEnd (1-based, inclusive). GlobalAroundUser: the user's rank plus the
        /// offsets (e.g. -5..5), shifted to stay within the board; nothing if the user has no entry. Friends: the
        /// current user and friends who have entries, by rank (the range is ignored). Ranks are global (1 = highest).
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t board, ELeaderboardDataRequest request,
            int nRangeStart, int nRangeEnd)
        {
            var rows = new List<LeaderboardEntry_t>();
            if (SteamHost.s_boardsById.TryGetValue(board.m_SteamLeaderboard, out var b))
            {
                var ranked = b.Ranked();
                int lo = 1, hi = 0;
                switch (request)
                {
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                        lo = Math.Max(1, nRangeStart); hi = Math.Min(ranked.Count, nRangeEnd);
                        break;
                    case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                        int me = b.RankOf(SteamHost.s_userId);
                        if (me == 0 || nRangeEnd < nRangeStart) break;
                        lo = me + nRangeStart; hi = me + nRangeEnd;
                        if (lo < 1) { hi += 1 - lo; lo = 1; }
                        if (hi > ranked.Count) { lo -= hi - ranked.Count; hi = ranked.Count; }
                        lo = Math.Max(1, lo);
                        break;
                }
                for (int rank = 1; rank <= ranked.Count; rank++)
                {
                    var e = ranked[rank - 1];
                    bool take = request == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends
                        ? e.User == SteamHost.s_userId || SteamHost.s_friends.Contains(e.User)
                        : rank >= lo && rank <= hi;
                    if (!take) continue;
                    rows.Add(new LeaderboardEntry_t
                    {
                        m_steamIDUser = new CSteamID(e.User), m_nGlobalRank = rank, m_nScore = e.Score,
                    });
                }
            }
            ulong entriesId = ++SteamHost.s_nextEntries;
            SteamHost.s_downloads[entriesId] = rows;
            return SteamHost.Enqueue(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = board,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(entriesId),
                m_cEntryCount = rows.Count,
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hEntries, int index,
            out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default(LeaderboardEntry_t);
            if (!SteamHost.s_downloads.TryGetValue(hEntries.m_SteamLeaderboardEntries, out var d)
                || index < 0 || index >= d.Count) return false;
            pLeaderboardEntry = d[index];
            return true;
        }

        /// <summary>Answers with a UserStatsReceived_t broadcast (SteamHost.RequestStatsResult, k_EResultOK by default).</summary>
        public static bool RequestCurrentStats()
        {
            SteamHost.Enqueue(new UserStatsReceived_t
            {
                m_nGameID = SteamHost.AppId, m_eResult = SteamHost.RequestStatsResult,
                m_steamIDUser = new CSteamID(SteamHost.s_userId),
            }, broadcast: true);
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (pchName == null) return false;
            SteamHost.s_stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (pchName == null) return false;
            SteamHost.s_stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (pchName == null) return false;
            SteamHost.s_achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (pchName == null) return false;
            SteamHost.s_achievements[pchName] = true;
            return true;
        }

        /// <summary>Answers with a UserStatsStored_t broadcast (SteamHost.StoreStatsResult, k_EResultOK by default).</summary>
        public static bool StoreStats()
        {
            SteamHost.StoreCount++;
            SteamHost.Enqueue(new UserStatsStored_t { m_nGameID = SteamHost.AppId, m_eResult = SteamHost.StoreStatsResult }, broadcast: true);
            return true;
        }
    }

    // ---------- host side (tests) ----------

    /// <summary>Test-side control of the in-memory Steam client and servers.</summary>
    public static class SteamHost
    {
        public const ulong DefaultUserId = 76561198000000001UL;
        public const string DefaultUserName = "Player";
        public const uint DefaultAppId = 480;

        /// <summary>App id reported by SteamUtils.GetAppID and put in stats results.</summary>
        public static uint AppId = DefaultAppId;
        /// <summary>When false, a SteamManager's Awake leaves Initialized false (Steam not running).</summary>
        public static bool ClientAvailable = true;
        /// <summary>Result put in the UserStatsReceived_t answering RequestCurrentStats.</summary>
        public static EResult RequestStatsResult = EResult.k_EResultOK;
        /// <summary>Result put in the UserStatsStored_t answering StoreStats.</summary>
        public static EResult StoreStatsResult = EResult.k_EResultOK;
        /// <summary>Number of StoreStats calls since Reset.</summary>
        public static int StoreCount;

        internal sealed class Entry { public ulong User; public int Score; public long Seq; }

        internal sealed class Board
        {
            public ulong Id; public string Name;
            public readonly Dictionary<ulong, Entry> Scores = new Dictionary<ulong, Entry>();
            public void Set(ulong user, int score) => Scores[user] = new Entry { User = user, Score = score, Seq = ++s_seq };
            // Highest first; ties go to whoever set the score first.
            public List<Entry> Ranked() => Scores.Values.OrderByDescending(e => e.Score).ThenBy(e => e.Seq).ToList();
            public int RankOf(ulong user) => Ranked().FindIndex(e => e.User == user) + 1;
        }

        internal struct Queued { public ulong Handle; public object Payload; public bool IoFailure; }

        internal static readonly List<Queued> s_queue = new List<Queued>();
        internal static readonly Dictionary<ulong, ICallResultSink> s_callResults = new Dictionary<ulong, ICallResultSink>();
        internal static readonly List<ICallbackSink> s_callbacks = new List<ICallbackSink>();
        internal static readonly Dictionary<string, Board> s_boards = new Dictionary<string, Board>();
        internal static readonly Dictionary<ulong, Board> s_boardsById = new Dictionary<ulong, Board>();
        internal static readonly Dictionary<ulong, List<LeaderboardEntry_t>> s_downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
        internal static readonly Dictionary<string, int> s_stats = new Dictionary<string, int>();
        internal static readonly Dictionary<string, bool> s_achievements = new Dictionary<string, bool>();
        internal static readonly Dictionary<ulong, string> s_names = new Dictionary<ulong, string>();
        internal static readonly HashSet<ulong> s_friends = new HashSet<ulong>();
        internal static ulong s_userId = DefaultUserId;
        internal static string s_userName = DefaultUserName;
        internal static ulong s_nextCall, s_nextBoard, s_nextEntries;
        internal static long s_seq;

        static SteamHost() { Reset(); }

        /// <summary>Clears boards, stats, achievements, friends, queued results, registered CallResults/Callbacks,
        /// SteamManager.Initialized and the knobs; the current user goes back to DefaultUserId / DefaultUserName.</summary>
        public static void Reset()
        {
            s_queue.Clear(); s_callResults.Clear(); s_callbacks.Clear();
            s_boards.Clear(); s_boardsById.Clear(); s_downloads.Clear();
            s_stats.Clear(); s_achievements.Clear(); s_names.Clear(); s_friends.Clear();
            s_nextCall = s_nextBoard = s_nextEntries = 0; s_seq = 0;
            AppId = DefaultAppId; ClientAvailable = true; StoreCount = 0;
            RequestStatsResult = StoreStatsResult = EResult.k_EResultOK;
            SteamManager.ResetStatic();
            SetCurrentUser(DefaultUserId, DefaultUserName);
        }

        public static CSteamID CurrentUser => new CSteamID(s_userId);

        public static void SetCurrentUser(ulong id, string personaName)
        {
            s_userId = id; s_userName = personaName ?? "";
            s_names[id] = s_userName;
        }

        public static void AddFriend(ulong id, string personaName)
        {
            s_friends.Add(id);
            if (personaName != null) s_names[id] = personaName;
        }

        /// <summary>Sets (overwrites) a user's score on a board, creating the board if needed; name may be null to leave it unknown.</summary>
        public static void SeedScore(string board, ulong userId, string personaName, int score)
        {
            BoardByName(board, true).Set(userId, score);
            if (personaName != null) s_names[userId] = personaName;
        }

        /// <summary>The stored score of a user on a board, or null if none.</summary>
        public static int? GetScore(string board, ulong userId) =>
            s_boards.TryGetValue(board, out var b) && b.Scores.TryGetValue(userId, out var e) ? e.Score : (int?)null;

        /// <summary>Rank of a user on a board (1 = highest), 0 if no entry.</summary>
        public static int GetRank(string board, ulong userId) => s_boards.TryGetValue(board, out var b) ? b.RankOf(userId) : 0;

        public static bool HasBoard(string board) => s_boards.ContainsKey(board);

        public static void SeedStat(string name, int value) => s_stats[name] = value;
        public static int GetStat(string name) => s_stats.TryGetValue(name, out var v) ? v : 0;
        public static void SeedAchievement(string name, bool achieved) => s_achievements[name] = achieved;
        public static bool IsAchieved(string name) => s_achievements.TryGetValue(name, out var v) && v;

        /// <summary>Results and broadcasts queued for the next SteamAPI.RunCallbacks.</summary>
        public static int PendingCount => s_queue.Count;

        internal static Board BoardByName(string name, bool create)
        {
            name = name ?? "";
            if (!s_boards.TryGetValue(name, out var b) && create)
            {
                b = new Board { Id = ++s_nextBoard, Name = name };
                s_boards[name] = b; s_boardsById[b.Id] = b;
            }
            return b;
        }

        internal static SteamAPICall_t Enqueue(object payload, bool broadcast = false, bool ioFailure = false)
        {
            ulong h = broadcast ? 0 : ++s_nextCall;
            s_queue.Add(new Queued { Handle = h, Payload = payload, IoFailure = ioFailure });
            return new SteamAPICall_t(h);
        }
    }
}
