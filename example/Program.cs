// The start: one Endless run in the arena ArenaScene builds, about a minute of scripted pad input
// (fly a loop, aim the right stick at the nearest enemy, which fires; dash when the clip is empty;
// after 40 s stand and fight),
// a line a second, and how the run ended.
using System;
using System.Linq;
using Steamworks;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Debug.Quiet = true;
        Arena a = ArenaScene.Build();
        // Other players' scores already on the Steam boards.
        foreach (var (id, name, score) in new[] { (1UL, "Ada", 900), (2UL, "Brutus", 400), (3UL, "Cyd", 120) })
        {
            SteamHost.SeedScore("HighScore", id, name, score);
            SteamHost.SeedScore("HighScoreWeekly", id, name, score);
        }

        Vector2[] route = { Vector2.right, Vector2.up, Vector2.left, Vector2.down, new Vector2(1, 1), new Vector2(-1, -1) };
        const float dt = 1 / 60f;
        int endFrame = 60 * 60, shots = 0;
        for (int f = 0; f < endFrame; f++)
        {
            float t = f * dt;
            bool stand = t >= 40;                                      // the last part: stand and fight
            Vector2 move = stand ? Vector2.zero : route[(int)(t / 2.5f) % route.Length];

            Vector2 aim = new Vector2(Mathf.Cos(t), Mathf.Sin(t));   // sweep when nothing is alive
            EnemyHealth target = UnityEngine.Object.FindObjectsOfType<EnemyHealth>()
                .OrderBy(e => (e.transform.position - a.Player.transform.position).sqrMagnitude).FirstOrDefault();
            if (target != null) aim = ((Vector2)(target.transform.position - a.Player.transform.position)).normalized;
            Input.SetAxis("RHorizontal", aim.x);
            Input.SetAxis("RVerticalFull", aim.y);

            // Dash to reload when the clip is empty: along the flight, or while standing at the nearest enemy (trample).
            if (Input.GetButton("Teleport")) Input.ReleaseButton("Teleport");
            else if (f > 0 && a.Ammo == 0) { Input.PressButton("Teleport"); if (stand) move = aim; }
            Input.SetAxis("Horizontal", move.x);
            Input.SetAxis("Vertical", move.y);

            int before = a.Ammo;
            Host.Step(dt);
            if (a.Ammo < before) shots++;

            if ((f + 1) % 60 == 0)
            {
                Vector3 p = a.Player.transform.position;
                string bleed = a.PlayerHealth.Bleeding ? $"bleeding {a.BleedTimeText.text}s bar {a.DangerBar.fillAmount:0.00}" : "--";
                Console.WriteLine($"t={Time.unscaledTime,5:0.0}s pos=({p.x,6:0.00},{p.y,6:0.00}) ammo={a.Ammo}/{a.SecondaryAmmo} dash={a.TeleCharges} " +
                    $"score={a.ScoreText.text} {a.MultiText.text} timer={a.TimerText.text} bleed={bleed} enemies={a.EnemiesAlive}");
            }
            // After a death: let the slow motion run out and the table open, then stop.
            if (a.PublicVars.PlayerDead && endFrame == 60 * 60) endFrame = Math.Min(f + 6 * 60, endFrame + 6 * 60);
            if (a.LeaderboardObject.activeSelf && a.LeaderboardRanks[0].text != "") break;
        }

        Console.WriteLine($"shots fired: {shots}, score {a.ScoreManager.Score}, kills {a.PublicVars.m_KilledEnemies.Count}");
        if (!a.PublicVars.PlayerDead)
            Console.WriteLine("Run ended: still alive after a minute.");
        else
        {
            Console.WriteLine($"Run ended: player dead (killed by {a.PublicVars.m_KillerEnemySprite?.name ?? "?"}), time scale {Time.timeScale}, " +
                $"score {SteamHost.GetScore("HighScore", SteamHost.DefaultUserId)} on the board at rank {SteamHost.GetRank("HighScore", SteamHost.DefaultUserId)}.");
            Console.WriteLine($"Leaderboard {(a.LeaderboardObject.activeSelf ? "open" : "closed")}: {a.LeaderboardTitle.text}");
            for (int i = 0; i < a.LeaderboardRanks.Length && a.LeaderboardRanks[i].text != ""; i++)
                Console.WriteLine($"  {a.LeaderboardRanks[i].text,-4}{a.LeaderboardNames[i].text,-8}{a.LeaderboardScores[i].text,8}");
        }
    }
}
