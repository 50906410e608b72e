/*
 * Tests Steam leaderboards, Steam achievements with the NumKills stat, and PlayFab login with its
 * leaderboard panel, all against fake SteamHost and PlayFabClientAPI backends seeded per test. The
 * constructor fixes the Steam build channel, Xbox prompts and the invariant culture, so that
 * button text and grouped numbers such as "11,000" are predictable; Dispose restores the channel
 * and culture. BuildGame underlies both BuildTable and BuildRun. Service replies arrive on later
 * host steps, so tests step between a request and their asserts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J22 Steam leaderboard, J23 Steam achievements and the NumKills stat, J24 PlayFab login and panel.</summary>
public class OnlineTests : SceneTest
{
    /// <summary>
    /// The fake Steam user id for the local player; uploaded scores are read back under it.
    /// </summary>
    const ulong Me = SteamHost.DefaultUserId;
    /// <summary>
    /// Set by BuildTable or BuildPanel, and read by Row and PanelRow.
    /// </summary>
    Text[] _ranks, _scores, _names;
    Text _title, _instructions, _toggle;
    GameObject _table;
    /// <summary>
    /// Captured once when the class is first used, before any constructor switches the culture, so
    /// Dispose can restore it.
    /// </summary>
    static readonly CultureInfo s_Culture = CultureInfo.CurrentCulture;

    public OnlineTests()
    {
        Settings.BuildChannel = Settings.DistributionChannel.Steam;
        Settings.CurrentControlType = ControlType.XBOX;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Debug.Logs.Clear();
    }

    public override void Dispose()
    {
        Settings.BuildChannel = Settings.DistributionChannel.Steam;
        CultureInfo.CurrentCulture = s_Culture;
        base.Dispose();
    }

    static Text[] Texts(string name, int n, Transform parent) =>
        Enumerable.Range(0, n).Select(i => Make(name + i, default, parent).AddComponent<Text>()).ToArray();

    /// <summary>The run scene's parts the online scripts use: Steam, Settings, and a GameManager (inactive: only its
    /// singleton and its AchievementManager are read here).</summary>
    static GameManager BuildGame(bool steam = true)
    {
        // Leaving out SteamManager lets J23_StatsAreReadOnlyOnceSteamIsUp add it later.
        if (steam) Make("Steam").AddComponent<SteamManager>();
        Make("Settings").AddComponent<Settings>();
        GameObject gm = Make("GameManager");
        gm.SetActive(false);
        // The GameManager object is inactive, so the singleton is assigned here by hand.
        GameManager.instance = gm.AddComponent<GameManager>();
        GameManager.instance.AchievementManager = Make("Achievements").AddComponent<AchievementManager>();
        return GameManager.instance;
    }

    /// <summary>The end-of-run table (LeaderboardUI + LeaderboardManager, 10 rows), started, with both boards found.</summary>
    LeaderboardUI BuildTable()
    {
        BuildGame();
        GameObject go = Make("Leaderboard");
        go.AddComponent<LeaderboardManager>();
        LeaderboardUI ui = go.AddComponent<LeaderboardUI>();
        _table = Make("Table", default, go.transform);
        _table.SetActive(false);
        Host.Set(ui, "_rankingTexts", _ranks = Texts("Rank", 10, _table.transform));
        Host.Set(ui, "_scoreTexts", _scores = Texts("Score", 10, _table.transform));
        Host.Set(ui, "_nameTexts", _names = Texts("Name", 10, _table.transform));
        Host.Set(ui, "_title", _title = Make("Title", default, _table.transform).AddComponent<Text>());
        Host.Set(ui, "_instructions", _instructions = Make("Instructions", default, go.transform).AddComponent<Text>());
        Host.Set(ui, "_leaderboardObject", _table);
        // Two steps start both components and let both boards be found.
        Host.Steps(2);
        return ui;
    }

    /// <summary>Pushes the stick one way, lets it go, and waits for the new page.</summary>
    string Push(float x)
    {
        // One step with the stick pushed, then a release and two steps to redraw the page.
        Input.SetAxis("Horizontal", x);
        Host.Step();
        Input.SetAxis("Horizontal", 0);
        Host.Steps(2);
        return _title.text;
    }

    /// <summary>
    /// Rank, score and name joined with spaces; an empty row reads as two spaces.
    /// </summary>
    string Row(int i) => _ranks[i].text + " " + _scores[i].text + " " + _names[i].text;

    [Fact]
    public void J22_SteamLeaderboard()
    {
        // Twelve all-time scores from 1,000 to 12,000 for users 101 to 112, plus one weekly score
        // of 900 for U1.
        for (int k = 1; k <= 12; k++) SteamHost.SeedScore("HighScore", 100UL + (ulong)k, "U" + k, k * 1000);
        SteamHost.SeedScore("HighScoreWeekly", 101, "U1", 900);
        SteamHost.AddFriend(103, "U3");
        LeaderboardUI ui = BuildTable();
        // The prompt names A and B because the constructor selects Xbox controls.
        Assert.Equal("Press A to play again. Press B to go to menu. ", _instructions.text);

        // The upload reaches both boards, but the table stays hidden until it is requested.
        ui.UploadScore(6500);
        Host.Steps(2);
        Assert.Equal(6500, SteamHost.GetScore("HighScore", Me));
        Assert.Equal(6500, SteamHost.GetScore("HighScoreWeekly", Me));
        Assert.False(_table.activeSelf);

        ui.RequestLeaderboard();
        Assert.True(_table.activeSelf);
        Host.Steps(2);
        Assert.Equal("< CENTRED HIGH SCORES >", _title.text);
        // Six scores from 7,000 to 12,000 sit above 6,500, so the player ranks 7th. The centred
        // window runs from rank 2 to 11 with the player on row index 5.
        Assert.Equal("2. 11,000 U11", Row(0));
        Assert.Equal("7. 6,500 Player", Row(5));
        Assert.Equal("11. 3,000 U3", Row(9));

        // Six pushes to the left pass through all six views and return to centred all-time.
        string[] left = Enumerable.Range(0, 6).Select(_ => Push(-1)).ToArray();
        Assert.Equal(new[] { "< TOP HIGH SCORES >", "< FRIENDS HIGH SCORES - WEEKLY >", "< CENTRED HIGH SCORES - WEEKLY >",
            "< TOP HIGH SCORES - WEEKLY >", "< FRIENDS HIGH SCORES >", "< CENTRED HIGH SCORES >" }, left);
        Assert.Equal("< FRIENDS HIGH SCORES >", Push(1));
        // Friends view: only the player and friend U3 (id 103), with the third row blank.
        Assert.Equal(new[] { "7. 6,500 Player", "11. 3,000 U3", "  " }, new[] { Row(0), Row(1), Row(2) });
        Assert.Equal("< TOP HIGH SCORES - WEEKLY >", Push(1));
        Assert.Equal(new[] { "1. 6,500 Player", "2. 900 U1" }, new[] { Row(0), Row(1) });

        Input.PressButton("Back");
        Host.Step();
        Input.ReleaseButton("Back");
        Input.PressButton("Select");
        Host.Step();
        // Back and then Select loads these two scenes and shows "LOADING".
        Assert.Equal(new[] { "EndlessMenu", "Marmalade Endless" }, SceneManager.Loaded);
        Assert.Equal("LOADING", _instructions.text);
    }

    [Fact]
    public void J22_TableOpensOnlyOnceBothBoardsAnswered_InputIgnoredBefore()
    {
        LeaderboardUI ui = BuildTable();
        // Requested before any upload, the boards have not both answered, so the table stays
        // closed and Back is ignored.
        ui.RequestLeaderboard();
        Input.PressButton("Back");
        Host.Step();
        Assert.False(_table.activeSelf);
        Assert.Empty(SceneManager.Loaded);

        Input.ReleaseButton("Back");
        // After the upload one step opens the table, and the next fills it.
        ui.UploadScore(4000);
        Host.Step();
        Assert.True(_table.activeSelf);
        Host.Step();
        Assert.Equal("< CENTRED HIGH SCORES >", _title.text);
        Assert.Equal("1. 4,000 Player", Row(0));
    }

    [Fact]
    public void J22_ScoreAboveEightDigitsIsPackedAndShownUnpacked()
    {
        LeaderboardUI ui = BuildTable();
        ui.UploadScore(1234567890UL);
        Host.Steps(2);
        // An uploaded 1,234,567,890 is stored as 212,345,678 and shown again as 1,234,567,800,
        // with the last two digits zero.
        Assert.Equal(212345678, SteamHost.GetScore("HighScore", Me));
        ui.RequestLeaderboard();
        Host.Steps(2);
        Assert.Equal("1. 1,234,567,800 Player", Row(0));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J22_PracticeAndDebugRunsNeverReachTheBoards(bool practice)
    {
        LeaderboardUI ui = BuildTable();
        // Either practice mode on the GameManager or the Settings debug flag must block both the
        // upload and the table.
        if (practice) Host.Set(GameManager.instance, "_practiceMode", true);
        else Settings.instance.Debug = true;
        ui.UploadScore(5000);
        ui.RequestLeaderboard();
        Host.Steps(3);
        // No score stored for the player and a table that never opens.
        Assert.Null(SteamHost.GetScore("HighScore", Me));
        Assert.False(_table.activeSelf);
    }

    /// <summary>Score keeping of a run (ScoreManager, its PublicVars and a dead player) over BuildGame.</summary>
    static ScoreManager BuildRun(out AchievementManager achievements, bool steam = true)
    {
        // Adds PublicVars with an inactive player and a ScoreManager holding its timer and
        // multiplier UI.
        achievements = BuildGame(steam).AchievementManager;
        PublicVars vars = Make("PublicVars").AddComponent<PublicVars>();
        GameObject player = Make("Player");
        player.SetActive(false);
        vars.PlayerHealth = player.AddComponent<PlayerHealth>();
        vars.Score = Make("Score").AddComponent<ScoreManager>();
        Host.Set(vars.Score, "m_TimerText", Make("Timer").AddComponent<Text>());
        Host.Set(vars.Score, "m_MultiBar", Make("MultiBar").AddComponent<Image>());
        return vars.Score;
    }

    [Fact]
    public void J23_SteamAchievementsAndKillStat()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        SteamHost.SeedStat("NumKills", 40);
        Host.Steps(3);
        ScoreManager score = a.ScoreManager;
        AchievementManager achievements = a.GameManager.AchievementManager;

        // Fifty kills unlock the 50-kill round achievement both locally and on Steam.
        for (int i = 0; i < 50; i++) score.EnemyDied();
        Assert.True(SteamHost.IsAchieved("50_Kill_Round"));
        Assert.True(achievements.Unlocked(Achievement.KillRound50));

        PublicVars.instance.PlayerDead = true;
        score.EndLevel();
        // The seeded 40 plus 50 kills gives 90 once the level ends.
        Assert.Equal(90, SteamHost.GetStat("NumKills"));
        Assert.True(achievements.Unlocked(Achievement.SpeedRun));
        Assert.True(SteamHost.IsAchieved("Speed_Run"));
    }

    [Fact]
    public void J23_StatsAreReadOnlyOnceSteamIsUp()
    {
        SteamHost.SeedStat("NumKills", 7);
        ScoreManager score = BuildRun(out _, steam: false);
        Host.Steps(3);

        // Steam comes up only now; the stat of 7 is read then, so one kill ends at 8.
        Make("Steam").AddComponent<SteamManager>();
        Host.Steps(3);
        score.EnemyDied();
        PublicVars.instance.PlayerDead = true;
        score.EndLevel();
        Assert.Equal(8, SteamHost.GetStat("NumKills"));
    }

    [Fact]
    public void J23_KillStatIncrementsAddUp_AlsoBeforeTheStatsArrive()
    {
        SteamHost.SeedStat("NumKills", 40);
        AchievementManager achievements = BuildGame().AchievementManager;
        Host.Step();   // started; the stats callback has not come yet
        achievements.SetStat(Stat.Kills, 5);
        Host.Steps(2);
        achievements.SetStat(Stat.Kills, 3);
        achievements.SetStat(Stat.Kills, 2);   // no reload between the two
        // 40 + 5 + 3 + 2 = 50: no increment is lost, including the one made before the stats
        // arrived.
        Assert.Equal(50, SteamHost.GetStat("NumKills"));
    }

    [Fact]
    public void J23_AchievementIsUnlockedAndStoredOnlyOnce()
    {
        AchievementManager achievements = BuildGame().AchievementManager;
        Host.Steps(3);
        // Nine quick kills do not unlock it; twelve in all do, and StoreCount shows it was stored
        // only once.
        for (int i = 0; i < 9; i++) achievements.IncrementQuickKills();
        Assert.False(achievements.Unlocked(Achievement.QuickKill10));
        for (int i = 0; i < 3; i++) achievements.IncrementQuickKills();
        Assert.True(achievements.Unlocked(Achievement.QuickKill10));
        Assert.True(SteamHost.IsAchieved("Quick_Kill_10"));
        Assert.Equal(1, SteamHost.StoreCount);
    }

    [Fact]
    public void J23_DirectBuildSendsNothingToSteam()
    {
        // On the Direct channel, unlocks and stat changes must not reach Steam at all.
        Settings.BuildChannel = Settings.DistributionChannel.Direct;
        AchievementManager achievements = BuildGame().AchievementManager;
        Host.Steps(3);
        achievements.UnlockAchievement(Achievement.BossFirst);
        achievements.SetStat(Stat.Kills, 5);
        Assert.False(SteamHost.IsAchieved("Boss_First"));
        Assert.Equal(0, SteamHost.GetStat("NumKills"));
        Assert.Equal(0, SteamHost.StoreCount);
    }

    /// <summary>One launch of the game: a PlayFabManager (handing the lists to the panel) and a PlayFabLogin, started.</summary>
    static PlayFabManager Launch(Leaderboard panel = null)
    {
        GameObject go = Make("PlayFab");
        PlayFabManager manager = go.AddComponent<PlayFabManager>();
        Host.Set(manager, "m_Leaderboard", panel);
        go.AddComponent<PlayFabLogin>();
        // One step lets the login run.
        Host.Step();
        return manager;
    }

    /// <summary>
    /// Builds PlayFab entries from name, zero-based position and value.
    /// </summary>
    static List<PlayerLeaderboardEntry> List(params (string name, int pos, int value)[] rows) =>
        rows.Select(r => new PlayerLeaderboardEntry { DisplayName = r.name, Position = r.pos, StatValue = r.value }).ToList();

    /// <summary>The PlayFab leaderboard panel (10 rows); its lists filled as the loader would when fill is set.</summary>
    Leaderboard BuildPanel(bool fill = true)
    {
        GameObject go = Make("Panel");
        Leaderboard panel = go.AddComponent<Leaderboard>();
        Host.Set(panel, "m_RankingTexts", _ranks = Texts("Rank", 10, go.transform));
        Host.Set(panel, "m_DisplayNameTexts", _names = Texts("Name", 10, go.transform));
        Host.Set(panel, "m_ScoreTexts", _scores = Texts("Score", 10, go.transform));
        Host.Set(panel, "m_TopToggleText", _toggle = Make("Toggle", default, go.transform).AddComponent<Text>());
        Host.Set(panel, "m_LeaderboardTitle", _title = Make("Title", default, go.transform).AddComponent<Text>());
        if (!fill) return panel;
        // Filled as the loader would, so panel tests need no login.
        panel.AllTimeList = List(("Ann", 0, 212345678), ("", 1, 5000));
        panel.AllTimeCentredList = List(("Bob", 40, 700));
        panel.WeeklyList = List(("Cat", 0, 8000));
        panel.WeeklyCentredList = List(("Dan", 3, 100));
        panel.DailyList = List(("Eve", 0, 60));
        panel.DailyCentredList = List();
        Host.Step();
        return panel;
    }

    string PanelRow(int i) => _ranks[i].text + " " + _names[i].text + " " + _scores[i].text;

    [Fact]
    public void J24_PlayFab()
    {
        // A stored preference that must survive the login untouched.
        PlayerPrefs.SetInt("alt_fire", 2);
        PlayFabClientAPI.SeedValue("HighScore", "A", "Ann", 212345678);   // packed: 1,234,567,800
        PlayFabClientAPI.SeedValue("HighScore", "B", "", 5000);
        for (int i = 1; i <= 10; i++) PlayFabClientAPI.SeedValue("HighScore", "P" + i, "P" + i, 100 * i);
        PlayFabClientAPI.SeedValue("HighScoreWeekly", "C", "Cat", 8000);
        PlayFabClientAPI.SeedValue("HighScoreDaily", "E", "Eve", 60);
        Leaderboard panel = BuildPanel(fill: false);

        PlayFabManager first = Launch(panel);   // a new account
        string customId = PlayerPrefs.GetString("CustomID"), playFabId = PlayerPrefs.GetString("PlayFabID");
        // A new account gets a 16-digit custom ID with no leading zero, and a PlayFab ID.
        Assert.Matches("^[1-9][0-9]{15}$", customId);
        Assert.NotEqual("", playFabId);
        Assert.True(first.LoggedIn);
        Assert.Equal(2, PlayerPrefs.GetInt("alt_fire"));
        Host.Step();   // the boards arrive
        Assert.Equal("All Time Leaderboard", _title.text);
        // An empty display name is shown as "Anonymous", and the stored 212,345,678 is shown
        // unpacked as 1234567800.
        Assert.Equal(new[] { "1 Ann 1234567800", "2 Anonymous 5000", "3 P10 1000" }, Enumerable.Range(0, 3).Select(PanelRow));
        Assert.Equal("10 P3 300", PanelRow(9));

        // The player's own score of 450 is seeded so it appears on the next launch.
        PlayFabClientAPI.SeedValue("HighScore", playFabId, "Me", 450);
        Object.Destroy(first.gameObject);
        Host.Step();
        PlayFabManager second = Launch(panel);   // the stored ID logs back in
        Host.Step();
        Assert.True(second.LoggedIn);
        Assert.Equal(playFabId, PlayerPrefs.GetString("PlayFabID"));
        Assert.Contains("Logged into existing account with ID: " + playFabId, Debug.Logs);
        // Index 1 is weekly, 2 is daily and 0 is all-time.
        panel.ChangeList(1);
        Assert.Equal(new[] { "Weekly Leaderboard", "1 Cat 8000", "  " }, new[] { _title.text, PanelRow(0), PanelRow(1) });
        panel.ChangeList(2);
        Assert.Equal(new[] { "Daily Leaderboard", "1 Eve 60" }, new[] { _title.text, PanelRow(0) });
        panel.ChangeList(0);
        panel.ToggleCentred();   // 13 entries, the player's ninth: the window of ten starts at the fourth
        Assert.Equal(new[] { "4 P9 900", "9 Me 450", "13 P1 100" }, new[] { PanelRow(0), PanelRow(5), PanelRow(9) });
        // After switching to the centred list, the toggle offers a way back to top scores.
        Assert.Equal("Top Scores", _toggle.text);
    }

    [Fact]
    public void J24_LoginWithAStoredIdTheServiceDoesNotKnowFails_PanelStaysOnTop()
    {
        // A stored custom ID and PlayFab ID that the fake service does not know.
        PlayerPrefs.SetString("CustomID", "1234123412341234");
        PlayerPrefs.SetString("PlayFabID", "OLD");
        PlayFabManager manager = Launch();
        Assert.False(manager.LoggedIn);
        Assert.Equal("OLD", PlayerPrefs.GetString("PlayFabID"));

        Leaderboard panel = BuildPanel();
        // In this state the toggle leaves the panel on the top all-time list and its text empty.
        panel.AllTimeLoaded();
        panel.ToggleCentred();
        Assert.Equal("All Time Leaderboard", _title.text);
        Assert.Equal("Ann", _names[0].text);
        Assert.Equal("", _toggle.text);
    }

    [Fact]
    public void J24_ALoadedListRefreshesOnlyTheViewOnScreen()
    {
        Leaderboard panel = BuildPanel();
        // With the weekly view on screen, loads of other lists leave the rows as they were; only
        // WeeklyLoaded redraws, using the new list.
        panel.ChangeList(1);
        panel.WeeklyList = List(("Fay", 0, 9000));
        panel.AllTimeLoaded();
        panel.DailyLoaded();
        panel.WeeklyCentredLoaded();
        Assert.Equal("Cat", _names[0].text);
        panel.WeeklyLoaded();
        Assert.Equal("Weekly Leaderboard", _title.text);
        Assert.Equal("Fay", _names[0].text);
    }
}
