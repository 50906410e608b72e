/*
 * Four web request backends, with UnityWww at zero and therefore the default.
 */
namespace PlayFab
{
    public enum WebRequestType
    {
        UnityWww,
        HttpWebRequest,
        UnityWebRequest,
        CustomHttp
    }
    
}
