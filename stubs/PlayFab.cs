// Stand-in for the PlayFab sign-in service and its client SDK: anonymous custom-ID accounts and leaderboard
// statistics kept in memory, answered at the end of the frame of the call (as the SDK answers a later frame).
// Only the types src/ uses and does not hold itself (src/PlayFab holds the rest).
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { }
    public class PlayFabResultCommon { }
}

namespace PlayFab.Internal
{
    internal interface IPlayFabHttp { }
}

namespace PlayFab
{
    public interface IPlayFabPlugin { }
    public interface ITransportPlugin { }

    public class PlayFabError
    {
        public string ErrorMessage;
        public string GenerateErrorReport() => "/Client/LoginWithCustomID: " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        static readonly Dictionary<string, string> s_Accounts = new Dictionary<string, string>();
        static readonly Dictionary<string, Dictionary<string, (string name, int value)>> s_Statistics = new Dictionary<string, Dictionary<string, (string, int)>>();
        static readonly List<Action> s_Answers = new List<Action>();
        static string s_PlayFabId;

        /// <summary>Host: forgets every account, value and unanswered call (a fresh service).</summary>
        public static void ResetAccounts() { s_Accounts.Clear(); s_Statistics.Clear(); s_Answers.Clear(); s_PlayFabId = null; }

        /// <summary>Host: a player's value on a statistic, as other players' runs would have left it.</summary>
        public static void SeedValue(string statistic, string playFabId, string displayName, int value)
        {
            if (!s_Statistics.ContainsKey(statistic)) s_Statistics[statistic] = new Dictionary<string, (string, int)>();
            s_Statistics[statistic][playFabId] = (displayName, value);
        }

        /// <summary>Host, at the end of each frame: answers the calls made before it.</summary>
        internal static void Answer() { foreach (Action answer in s_Answers.ToList()) { s_Answers.Remove(answer); answer(); } }

        /// <summary>A known id logs in; an unknown one is created with CreateAccount, else the error callback answers.</summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool created = false;
            if (!s_Accounts.TryGetValue(request.CustomId, out string id))
            {
                if (!request.CreateAccount)
                {
                    s_Answers.Add(() => errorCallback(new PlayFabError { ErrorMessage = "User not found" }));
                    return;
                }
                id = (0x1A2B3C + s_Accounts.Count).ToString("X8");
                s_Accounts[request.CustomId] = id;
                created = true;
            }
            s_Answers.Add(() => { s_PlayFabId = id; resultCallback(new LoginResult { PlayFabId = id, NewlyCreated = created }); });
        }

        /// <summary>The statistic's entries, highest value first, with zero-based positions; mine is the logged-in player's index or -1.</summary>
        static List<PlayerLeaderboardEntry> Ranked(string statistic, out int mine)
        {
            var values = s_Statistics.TryGetValue(statistic, out var found) ? found.OrderByDescending(v => v.Value.value).ToList() : new List<KeyValuePair<string, (string name, int value)>>();
            mine = values.FindIndex(v => v.Key == s_PlayFabId);
            return values.Select((v, i) => new PlayerLeaderboardEntry { DisplayName = v.Value.name, Position = i, StatValue = v.Value.value }).ToList();
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            s_Answers.Add(() => resultCallback(new GetLeaderboardResult
                { Leaderboard = Ranked(request.StatisticName, out _).Skip(request.StartPosition).Take(request.MaxResultsCount).ToList() }));
        }

        /// <summary>MaxResultsCount entries with the logged-in player's in the middle, as near as the ends allow; the top when the player has none.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            s_Answers.Add(() =>
            {
                List<PlayerLeaderboardEntry> ranked = Ranked(request.StatisticName, out int mine);
                int start = Math.Max(0, Math.Min(mine - request.MaxResultsCount / 2, ranked.Count - request.MaxResultsCount));
                resultCallback(new GetLeaderboardAroundPlayerResult { Leaderboard = ranked.Skip(start).Take(request.MaxResultsCount).ToList() });
            });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string CustomId;
        public bool CreateAccount;
    }

    public class LoginResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
    }

    public class GetLeaderboardRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int MaxResultsCount;
    }

    public class GetLeaderboardResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFab.SharedModels.PlayFabRequestCommon
    {
        public string StatisticName;
        public int MaxResultsCount;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFab.SharedModels.PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public int Position;
        public int StatValue;
    }
}
