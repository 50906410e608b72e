// Stand-in for the PlayFab sign-in service and its client SDK: anonymous custom-ID accounts kept in memory,
// answered at once. Only the types src/ uses and does not hold itself (src/PlayFab holds the rest).
using System;
using System.Collections.Generic;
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

        /// <summary>Host: forgets every account (a fresh service).</summary>
        public static void ResetAccounts() { s_Accounts.Clear(); }
        public static int AccountCount => s_Accounts.Count;

        /// <summary>A known id logs in; an unknown one is created with CreateAccount, else the error callback answers.</summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool created = false;
            if (!s_Accounts.TryGetValue(request.CustomId, out string id))
            {
                if (!request.CreateAccount)
                {
                    errorCallback(new PlayFabError { ErrorMessage = "User not found" });
                    return;
                }
                id = (0x1A2B3C + s_Accounts.Count).ToString("X8");
                s_Accounts[request.CustomId] = id;
                created = true;
            }
            resultCallback(new LoginResult { PlayFabId = id, NewlyCreated = created });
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

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public int Position;
        public int StatValue;
    }
}
