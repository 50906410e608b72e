/*
 * Four exception codes with explicit values 0 to 3, covering missing setup and login.
 */
namespace PlayFab
{
    public enum PlayFabExceptionCode
    {
        DeveloperKeyNotSet = 0,
        EntityTokenNotSet = 1,
        NotLoggedIn = 2,
        TitleNotSet = 3
    }
}
