/*
 * Names the two plugin roles, serializer at value 0 and transport at 1.
 */
namespace PlayFab
{
    public enum PluginContract
    {
        PlayFab_Serializer,
        PlayFab_Transport
    }
}
