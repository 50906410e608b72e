using System.Collections.Generic;
using System.Globalization;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J12 bleed-out, J13 end of run, J14 scoring, on the arena the example builds (ArenaScene).</summary>
public class ScoringTests : SceneTest
{
    static readonly CultureInfo s_Culture = CultureInfo.CurrentCulture;
    Arena a;

    public ScoringTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        a = ArenaScene.Build(waves: false, music: false);
        Host.Run(1.2f);                                             // past the first second, when PlayerHealth's i-frames start at 0
    }

    public override void Dispose() { CultureInfo.CurrentCulture = s_Culture; base.Dispose(); }

    /// <summary>Walkers placed around the player, waited on past the quick-kill half second if asked.</summary>
    EnemyHealth[] Spawn(int n, float wait = 0.6f)
    {
        var e = new EnemyHealth[n];
        for (int i = 0; i < n; i++)
            e[i] = Object.Instantiate(a.EnemyPrefab, new Vector3(i % 2 == 0 ? 10 : -10, i < 2 ? 6 : -6), Quaternion.identity).GetComponent<EnemyHealth>();
        Host.Run(wait);
        return e;
    }

    /// <summary>The shot that kills: what a player Projectile calls.</summary>
    static void Kill(params EnemyHealth[] enemies) { foreach (EnemyHealth e in enemies) e.ChangeHealth(-10, Vector2.right); }

    /// <summary>What an enemy bullet or melee attack calls.</summary>
    void Hit() => a.PlayerHealth.ChangeHealth(-1, Vector2.left, null);

    string Popup(string list, int i) => Host.Get<Text>(Host.Get<List<ScorePopup>>(a.ScoreManager, list)[i], "m_ScoreText").text;
    string Row(int i) => a.LeaderboardRanks[i].text + " " + a.LeaderboardNames[i].text + " " + a.LeaderboardScores[i].text;

    [Fact]
    public void J12_BleedOut()
    {
        Assert.Equal("5", a.BleedTimeText.text);
        Hit();
        Host.Run(2);
        Assert.True(a.PlayerHealth.Bleeding && a.DangerBarBG.activeSelf);
        Assert.Equal("4", a.BleedTimeText.text);                    // the next bleed is a second shorter
        Assert.Equal(0.5f, a.DangerBar.fillAmount, 2);              // 2 s of 5: ratio 0.4, the bar empties by 0.8
        Hit();                                                      // a later hit moves the start back a second
        Host.Step();
        Assert.Equal(0.25f, a.DangerBar.fillAmount, 2);

        Kill(Spawn(1, 1 / 60f));
        Host.Step();
        Assert.False(a.PlayerHealth.Bleeding || a.DangerBarBG.activeSelf);

        Object.Instantiate(a.BloodBagPrefab, a.Player.transform.position, Quaternion.identity);
        Host.Steps(2);
        Assert.Equal("5", a.BleedTimeText.text);

        Host.Run(1.1f);                                             // past the kill's i-frames
        Hit();
        Host.Run(4.9f);
        Assert.False(a.PublicVars.PlayerDead);
        Host.Run(0.2f);
        Assert.True(a.PublicVars.PlayerDead);
    }

    [Fact]
    public void J13_EndOfRun()
    {
        foreach (var (id, name, score) in new[] { (1UL, "Ada", 900), (2UL, "Brutus", 40), (3UL, "Cyd", 5) })
            SteamHost.SeedScore("HighScore", id, name, score);
        Kill(Spawn(2));
        Host.Run(0.6f);
        a.PlayerHealth.Die();
        Host.Run(1);
        Assert.True(a.PublicVars.PlayerDead);
        Assert.Equal(0.5f, Time.timeScale, 1);                      // slowing over two real seconds
        Assert.False(a.EnemiesKilledDisplay.gameObject.activeSelf);
        string timer = a.TimerText.text;

        Host.Run(1.1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(a.MiniHUD.activeSelf);
        Assert.True(a.EnemiesKilledDisplay.gameObject.activeSelf);
        Assert.Equal(2, a.EnemiesKilledDisplay.transform.Find("Icons").childCount);
        Host.Steps(3);
        Assert.Equal(30, SteamHost.GetScore("HighScore", SteamHost.DefaultUserId));
        Assert.True(a.LeaderboardObject.activeSelf);
        Assert.Equal("< CENTRED HIGH SCORES >", a.LeaderboardTitle.text);
        Assert.Equal(new[] { "1. Ada 900", "2. Brutus 40", "3. Player 30", "4. Cyd 5" }, new[] { Row(0), Row(1), Row(2), Row(3) });
        Assert.Equal(timer, a.TimerText.text);                      // the run timer stopped at EndLevel
    }

    [Fact]
    public void J14_Scoring()
    {
        EnemyHealth[] e = Spawn(3);
        Kill(e);
        Assert.Equal(new[] { "x1", "x2", "x3" }, new[] { Popup("m_ScorePopups", 0), Popup("m_ScorePopups", 1), Popup("m_ScorePopups", 2) });
        Host.Run(0.4f);
        Assert.Equal("0", a.ScoreText.text);                        // still inside the multikill period
        Host.Run(0.2f);
        // Each kill of 10 at the multiplier then (1, 2, 3) adds 10 x m; the popup shows the combo 3 x (10 + 20 + 30).
        Assert.Equal("60", a.ScoreText.text);
        Assert.Equal("180", Popup("m_MultikillPopup", 0));
        Assert.Equal("x4", a.MultiText.text);
        Assert.Equal(1f, a.MultiBar.fillAmount, 1);
        Host.Run(2.5f);
        Assert.Equal(0.5f, a.MultiBar.fillAmount, 1);               // drains over the 5 s grace period

        Hit();
        Assert.Equal("x1", a.MultiText.text);
        Assert.Equal("Multiplier Lost", Host.Get<Text>(a.Popup, "m_ScoreText").text);
        Assert.Matches(@"^00:0[34]:\d\d$", a.TimerText.text);
    }

    [Fact]
    public void MultiplierRunsOutOverGracePeriod_CoolOffSlowsTheBar()
    {
        Kill(Spawn(1));
        Host.Run(0.6f);
        Assert.Equal("x2", a.MultiText.text);
        Host.Run(0.9f);
        a.ScoreManager.CoolOffStarted();                            // grace doubled, the bar kept where it was
        Host.Step();
        Assert.Equal(0.8f, a.MultiBar.fillAmount, 1);
        Host.Run(7.5f);                                             // the 5 s grace would have run out 4 s after the cool-off began
        Assert.Equal("x2", a.MultiText.text);
        Host.Run(0.7f);
        Assert.Equal("x1", a.MultiText.text);
        Assert.Equal(0f, a.MultiBar.fillAmount);
        Assert.Equal("Multiplier Lost", Host.Get<Text>(a.Popup, "m_ScoreText").text);
    }

    [Fact]
    public void ScorePastUIntMaxDoesNotWrap_TextPackedAsTheBoard()
    {
        Host.Set(a.ScoreManager, "m_Score", (ulong)uint.MaxValue);
        Kill(Spawn(1));
        Host.Run(0.6f);
        Assert.Equal(4_294_967_305UL, a.ScoreManager.Score);
        Assert.Equal("4,294,967,300", a.ScoreText.text);             // 8 leading digits kept, as LeaderboardManager packs
    }

    [Fact]
    public void KillGivesIFrames_HitsInsideThemAreIgnored()
    {
        Hit();
        Host.Step();
        Kill(Spawn(1, 1 / 60f));
        Host.Run(0.9f);
        Hit();
        Host.Step();
        Assert.False(a.PlayerHealth.Bleeding);
        Host.Run(0.2f);
        Hit();
        Assert.True(a.PlayerHealth.Bleeding);
    }
}
