/*
 * Maps the game's achievement and stat enums to Steam API names, then polls in Update until
 * SteamManager reports ready and runs Init once to register the Steam callbacks and request
 * current stats. The received callback fills statValues from Steam for every mapped stat. SetStat
 * and UnlockAchievement branch on Settings.BuildChannel: Direct does nothing, Steam writes through
 * SteamUserStats and stores, and any other value throws. Static helpers turn arena and
 * alternate-fire indices into three-letter codes and pack both into one integer.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    private Dictionary<Achievement, string> _achievementNames = new Dictionary<Achievement, string>();
    /// <summary>
    /// Only UnlockSteamAchievement adds to this list, so under the Direct channel Unlocked returns
    /// false for everything.
    /// </summary>
    private List<Achievement> _unlockedAchievements = new List<Achievement>();

	/// <summary>
	/// Kept as fields so the callbacks registered in Init stay referenced after it returns.
	/// </summary>
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	private bool m_bRequestedStats;
	private bool m_bStatsValid;
	
	private bool m_bStoreStats;

	private bool _initialised;

    private Dictionary<Stat, string> _statNames = new Dictionary<Stat, string>();
    /// <summary>
    /// Refreshed only in OnUserStatsReceived; SetSteamStat reads and writes Steam directly and
    /// leaves this cache as it was.
    /// </summary>
    private Dictionary<Stat, int> statValues = new Dictionary<Stat, int>();  

    public const string AllTimeId = "AllTimeStats";
    public const string WeeklyId = "WeeklyStats";

    /// <summary>
    /// The name maps are filled here, before Init can run from a later Update, so every lookup sees
    /// a full dictionary.
    /// </summary>
    private void Start()
    {
        PopulateAchievements();
        PopulateStats();
	    _gameManager = GameManager.instance;
    }

    private void Init()
    {
        // Set first so that Update calls Init only once, even before Steam answers the stats
        // request.
        _initialised = true;

        // Each callback handler compares its game id against this value and ignores callbacks that
        // do not match.
        m_GameID = new CGameID(SteamUtils.GetAppID());    

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        
        SteamUserStats.RequestCurrentStats();
    }


    private void Update()
    {
	    if (!_initialised && SteamManager.Initialized) Init();
    }

    /// <summary>
    /// GetFormattedStats packs these as decimal digits: the arena in the ones place (ArenaPlace 1)
    /// and the alternate fire in the tens place (AltFirePlace 10).
    /// </summary>
    public static int ArenaIndex;
	public const int ArenaPlace = 1;
	public static int AltFireIndex;
    public const int AltFirePlace = 10;

    private GameManager _gameManager;

    /// <summary>
    /// The counter only grows, so every call from the tenth on requests the unlock; in the Steam
    /// path, repeats stop at the _unlockedAchievements check.
    /// </summary>
    public void IncrementQuickKills()
    {
	    _quickKills++;
	    if (_quickKills >= 10) UnlockAchievement(Achievement.QuickKill10);
    }
    void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		if (!SteamManager.Initialized)
			return;

		// Make sure it's for us
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// Only a successful result marks the stats valid and refreshes the cache; any other
			// result is only logged.
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");
				m_bStatsValid = true;

                var value = 0;

                foreach (Stat stat in _statNames.Keys)
                {
                    // Caches the server values as this callback reads them.
                    SteamUserStats.GetStat(_statNames[stat], out value);
                    statValues[stat] = value;
                }
			}
			else
			{
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

    void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // On a partial validation failure, a synthetic OK callback carrying this game's id
                // is passed to OnUserStatsReceived so that statValues is read again from Steam.
                Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    public void SetStat(Stat  type, int amount)
    {
	    // The Direct channel silently ignores stat changes.
	    switch (Settings.BuildChannel)
	    {
			case Settings.DistributionChannel.Direct:
				break;
			case Settings.DistributionChannel.Steam:
				SetSteamStat(type, amount);
				break;
		    default:
			    throw new System.ArgumentOutOfRangeException();
	    }
	} 

	private void SetSteamStat(Stat type, int amount)
	{
		// Adds to the client's current value, which SetStat keeps, so calls before a reload add up.
		SteamUserStats.GetStat(_statNames[type], out int current);
		// Worked example: a current value of 40 with an amount of 5 writes 45. StoreStats then
		// reports back through OnUserStatsStored.
		SteamUserStats.SetStat(_statNames[type], current + amount);
		SteamUserStats.StoreStats();
	}
	
    /// <summary>
    /// Reports this session's list only, not the achievement state held by Steam.
    /// </summary>
    public bool Unlocked(Achievement type)
    {
	    return _unlockedAchievements.Contains(type);
    }
    public void UnlockAchievement(Achievement  type)
    {
	    switch (Settings.BuildChannel)
	    {
		    case Settings.DistributionChannel.Direct:
			    break;
		    case Settings.DistributionChannel.Steam:
			    UnlockSteamAchievement(type);
			    break;
		    default:
			    throw new System.ArgumentOutOfRangeException();
	    }
    }

    private void UnlockSteamAchievement(Achievement type)
    {
	    // Stops repeat calls from querying Steam again.
	    if (_unlockedAchievements.Contains(type)) return;
	    
	    print("Unlocking Achievement: " + _achievementNames[type]);
	    bool achieved;
	    SteamUserStats.GetAchievement(_achievementNames[type], out achieved);
	    // Steam is written and stored only when it does not already show the achievement; the type
	    // is recorded either way.
	    if (achieved == false)
	    {
            SteamUserStats.SetAchievement(_achievementNames[type]);
            SteamUserStats.StoreStats();
        }
	    _unlockedAchievements.Add(type);
    }


    #region ACHIEVEMENT/STAT NAME MAPPING

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this must run only once; Start calls it once.
    /// </summary>
    private void PopulateAchievements()
    {
        _achievementNames.Add(Achievement.Kills100, "100_Kills");
        _achievementNames.Add(Achievement.Kills1000, "1000_Kills");
        _achievementNames.Add(Achievement.Kills10000, "10000_Kills");

        _achievementNames.Add(Achievement.KillRound50, "50_Kill_Round");
        _achievementNames.Add(Achievement.KillRound500, "500_Kill_Round");
        
        _achievementNames.Add(Achievement.RegainMultiplier, "Regain_Multiplier");

        _achievementNames.Add(Achievement.NoTramplex100, "No_Trample_x100");
        _achievementNames.Add(Achievement.NoFirex100, "No_Fire_x100");

        _achievementNames.Add(Achievement.MultiTrample10, "Multi_Trample_10");
        _achievementNames.Add(Achievement.SequentialTrample10, "Sequential_Trample_10");

        _achievementNames.Add(Achievement.QuickKill10, "Quick_Kill_10");
        _achievementNames.Add(Achievement.LongRangeQuickKill, "Long_Range_Quick_Kill");

        _achievementNames.Add(Achievement.BossFirst, "Boss_First");
        _achievementNames.Add(Achievement.LongLifeBoss, "Long_Life_Boss");

        _achievementNames.Add(Achievement.Penetrator, "Penetrator");

        _achievementNames.Add(Achievement.MaxChain, "Max_Chain");

        _achievementNames.Add(Achievement.MultiRadius, "Multi_Radius");

        _achievementNames.Add(Achievement.SpeedRun, "Speed_Run");

    }

    private void PopulateStats()
    {
        // Stat.Kills is the only stat mapped here, so SetSteamStat throws KeyNotFoundException for
        // any other Stat, and OnUserStatsReceived reads just this one.
        _statNames.Add(Stat.Kills, "NumKills");
    }

    #endregion

    #region RANKING HELPER FUNCTIONS

    public static string GetArenaName(int index)
    {
        switch (index)
        {
            case 1: return "PIT";
            case 2: return "PLR";
            case 3: return "LAK";
            case 4: return "ISL";
            // Any index outside 1 to 4, including 0, gives "UNK".
            default: return "UNK";
        }
    }

    public static string GetAltFireName(int index)
    {
        switch (index)
        {
            case 1: return "SCT";
            case 2: return "GRN";
            case 3: return "EXP";
            // Any index outside 1 to 3 gives "UNK".
            default: return "UNK";
        }
    }

    public static int GetFormattedStats()
    {
        // Worked example: ArenaIndex 3 and AltFireIndex 2 give 3 + 2 * 10 = 23.
        return ArenaIndex + (AltFireIndex * AltFirePlace);
    }

    #endregion
    
	CGameID m_GameID;
	private int _quickKills;
}
