// Stand-in for the PlayFab sign-in service and its client SDK: accounts kept in memory, answered at once.
// Only the types src/ uses and does not hold itself (src/PlayFab holds the rest).
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    public class PlayFabRequestCommon { public Dictionary<string, string> CustomTags; }
    public class PlayFabResultCommon { public object CustomData; public object Request; }
}

namespace PlayFab.Internal
{
    public interface IPlayFabHttp { }
}

namespace PlayFab
{
    public interface IPlayFabPlugin { }
    public interface ITransportPlugin { }

    public enum PlayFabErrorCode { Success = 0, AccountNotFound = 1001, InvalidParams = 1000 }

    public class PlayFabError
    {
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public string ApiEndpoint;
        public string GenerateErrorReport() => ApiEndpoint + ": " + ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        static readonly Dictionary<string, string> s_Accounts = new Dictionary<string, string>();
        static int s_NextId = 0x1A2B3C;

        /// <summary>Host: forgets every account (a fresh service).</summary>
        public static void ResetAccounts() { s_Accounts.Clear(); }
        public static int AccountCount => s_Accounts.Count;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (string.IsNullOrEmpty(request?.CustomId))
            {
                errorCallback?.Invoke(new PlayFabError { HttpCode = 400, Error = PlayFabErrorCode.InvalidParams, ErrorMessage = "Invalid input parameters", ApiEndpoint = "/Client/LoginWithCustomID" });
                return;
            }
            bool created = false;
            if (!s_Accounts.TryGetValue(request.CustomId, out string id))
            {
                if (request.CreateAccount != true)
                {
                    errorCallback?.Invoke(new PlayFabError { HttpCode = 400, Error = PlayFabErrorCode.AccountNotFound, ErrorMessage = "User not found", ApiEndpoint = "/Client/LoginWithCustomID" });
                    return;
                }
                id = (s_NextId++).ToString("X8");
                s_Accounts[request.CustomId] = id;
                created = true;
            }
            resultCallback?.Invoke(new LoginResult { PlayFabId = id, NewlyCreated = created, SessionTicket = id + "-" + Guid.NewGuid().ToString("N"), LastLoginTime = DateTime.UtcNow, Request = request, CustomData = customData });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
        public bool? CreateAccount;
        public string TitleId;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public string SessionTicket;
        public DateTime? LastLoginTime;
    }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
    }
}
