/*
 * Delegate type for handlers that receive a PlayFabError and return nothing.
 */
namespace PlayFab
{
    public delegate void ErrorCallback(PlayFabError error);
}
