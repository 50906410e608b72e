using UnityEngine;

/// <summary>
/// Holds the PlayFab login state and unpacks scores stored on PlayFab.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    public static PlayFabManager instance;

    /// <summary>
    /// Set once a PlayFab login has succeeded.
    /// </summary>
    public bool LoggedIn { get; set; }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Scores are packed the same way as for the leaderboard, so they unpack the same way.
    /// </summary>
    public static ulong ConvertScoreFromPlayfab(int input)
    {
        return LeaderboardManager.ConvertScoreFromLeaderboard(input);
    }
}
