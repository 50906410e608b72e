/*
 * Each test builds the example arena with Calm and, where needed, first sets private fields
 * through Host.Set or PlayerPrefs. It then advances frames with Host.Step or seconds with
 * Host.Run, feeding input through the Input stub. Results are read from scene objects found by
 * type, from private fields through Host.Get, and from records such as SceneManager.Loaded.
 * Preferences and statics like MusicManager.Section and Settings.CurrentControlType must be set
 * before the first Step, because that is when the arena reads them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Endless waves, arena set-up, camera and tutorials (J15 to J18), on the example's arena.</summary>
public class ArenaSetupTests : SceneTest
{
    /// <summary>The arena with harmless enemies (no melee), so long runs keep the player alive; the waves thin nothing (Main section).</summary>
    static Arena Calm(bool waves = false, bool music = false)
    {
        Arena a = ArenaScene.Build(waves, music);
        // The prefabs are changed rather than instances, so every enemy and boss cloned from them
        // later starts with its RadiusAttack disabled.
        a.EnemyPrefab.GetComponent<RadiusAttack>().enabled = false;
        a.BossPrefab.GetComponent<RadiusAttack>().enabled = false;
        MusicManager.Section = MusicManager.MusicSection.Main;
        return a;
    }

    /// <summary>
    /// A ThingSpawner is the marker shown before its thing appears, so counting markers counts the
    /// spawns still pending.
    /// </summary>
    static ThingSpawner[] Markers() => Object.FindObjectsOfType<ThingSpawner>();
    /// <summary>
    /// Enemies are matched by name prefix because clones made by Instantiate carry a "(Clone)"
    /// suffix.
    /// </summary>
    static EnemyHealth[] Enemies(string name) => Object.FindObjectsOfType<EnemyHealth>().Where(e => e.name.StartsWith(name)).ToArray();
    /// <summary>
    /// This reads the private field by name, so renaming m_SpawnCredits breaks every test that uses
    /// it.
    /// </summary>
    static float Credits(Arena a) => Host.Get<float>(a.EndlessWave, "m_SpawnCredits");
    /// <summary>
    /// Only texts under an instantiated TutorialText count, so the escape prompt and stats texts
    /// never appear among the hints.
    /// </summary>
    static string[] Hints() => Object.FindObjectsOfType<Text>().Where(t => t.transform.parent != null && t.transform.parent.name == "TutorialText(Clone)").Select(t => t.text).ToArray();
    /// <summary>
    /// The axis goes back to 0 afterwards, so frames run later see no movement.
    /// </summary>
    static void Hold(string axis, float v, float seconds) { Input.SetAxis(axis, v); Host.Run(seconds); Input.SetAxis(axis, 0); }
    /// <summary>
    /// The button is down for one frame and released in the next, which gives one down edge and one
    /// up edge.
    /// </summary>
    static void Press(string button) { Input.PressButton(button); Host.Step(); Input.ReleaseButton(button); Host.Step(); }
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f) => Assert.True((expected - actual).magnitude <= tolerance, actual + " is not " + expected);
    /// <summary>
    /// The fields alternate name and value: With(c, "a", 1, "b", 2) sets a to 1 and b to 2.
    /// </summary>
    static T With<T>(T c, params object[] fields) where T : Component { for (int i = 0; i < fields.Length; i += 2) Host.Set(c, (string)fields[i], fields[i + 1]); return c; }

    // ---- J15 Endless waves ----

    [Fact]
    public void J15_EndlessWaves()
    {
        Arena a = Calm(waves: true);
        Host.Run(2.2f);   // first wave after m_FirstSpawnDelay 2 s: 3 credits on 1-credit enemy spawners
        ThingSpawner[] wave = Markers();
        Assert.Equal(3, wave.Length);
        Assert.Equal(3, wave.Sum(s => s.SpawnCredits));
        // Each marker lies at least 2 units inside the arena's half extents on both axes.
        Assert.All(wave, s => Assert.True(Mathf.Abs(s.transform.position.x) <= Arena.HalfWidth - 2 && Mathf.Abs(s.transform.position.y) <= Arena.HalfHeight - 2));
        Assert.Equal(0, a.EnemiesAlive);

        // At t = 5.8 s all three markers have spawned their Walker and gone.
        Host.Run(3.6f);   // each marker shows within 2 s, then spawns its Walker after its 1.5 s delay and goes
        Assert.Empty(Markers());
        Assert.Equal(3, Enemies("Walker").Length);

        Host.Run(4.5f);   // t = 10.3: the credits grew by their increase; the nice spawner dropped its marker
        Assert.Equal(4f, Credits(a));
        Assert.Contains(Markers(), s => s.name == "BloodBagSpawner(Clone)");
        // At t = 13.8 s the blood bag marker has spawned its single BloodBag.
        Host.Run(3.5f);
        Assert.Single(Object.FindObjectsOfType<BloodBag>());
    }

    [Fact]
    public void J15_SpawnsOnlyAtFreePoints()
    {
        Calm(waves: true);
        // A block over x in [-14, 8]: only x >= 8.5 is free for a 1x1 spawn box.
        GameObject block = Make("Blocker", new Vector3(-3, 0));
        block.layer = Arena.WallLayer;
        block.AddComponent<BoxCollider2D>().size = new Vector2(22, 20);
        Host.Run(2.2f);
        Assert.Equal(3, Markers().Length);
        // A 1x1 box at every marker overlaps no wall collider.
        Assert.All(Markers(), s => Assert.Null(Physics2D.OverlapBox(s.transform.position, Vector2.one, 0, Arena.Walls)));
        Assert.All(Markers(), s => Assert.True(s.transform.position.x >= 8.5f));
    }

    [Fact]
    public void J15_CreditsGrowWithTimeAndScore()
    {
        // Waves are off here, yet the test expects the credits to keep growing.
        Arena a = Calm();
        Host.Run(10.1f);
        Assert.Equal(4f, Credits(a));   // 3 + the increase 1 after m_SpawnCreditIncreaseInterval; the score threshold 1000 -> 1400
        a.ScoreManager.AddScore(1500, Vector2.zero, 1);
        Host.Run(1);
        // Past the threshold: +1 at once, the increase itself grows by 0.5, the threshold to 1960.
        Assert.Equal(1500UL, a.ScoreManager.Score);
        // 4 + 1 = 5, the one-off credit for crossing the threshold.
        Assert.Equal(5f, Credits(a));
        Assert.Equal(1.5f, Host.Get<float>(a.EndlessWave, "m_SpawnCreditsIncrease"));
        // The expected thresholds match a factor of 1.4 per step: 1000 to 1400, then 1400 to 1960
        // once the score of 1500 passes 1400.
        Assert.Equal(1960UL, Host.Get<ulong>(a.EndlessWave, "m_SpawnCreditScoreThreshold"));
    }

    [Fact]
    public void J15_MusicQueuesBossWithCompanionWave()
    {
        Arena a = Calm(music: true);
        Host.Get<MusicAsset[]>(a.MusicManager, "m_IntroSongs")[0].queueTime = 4;   // the next song is queued at dsp 3
        Host.Get<MusicAsset[]>(a.MusicManager, "m_Songs")[0].bossDelay = 2;        // its boss 2 s later
        Host.Run(4.5f);
        Assert.Empty(Markers());   // no waves of its own (waves: false), and the intro song queues no boss
        // At t = 5.2 s the boss time of dsp 3 + 2 = 5 s has passed, so the boss marker and its
        // companion wave have appeared.
        Host.Run(0.7f);
        Assert.Single(Markers(), s => s.name == "BossSpawner(Clone)");
        Assert.Equal(3, Markers().Count(s => s.name == "EnemySpawner(Clone)"));   // the forced companion wave
        // At t = 7.4 s the markers have spawned one Boss and three Walkers.
        Host.Run(2.2f);
        Assert.Single(Enemies("Boss"));
        Assert.Equal(3, Enemies("Walker").Length);
    }

    [Fact]
    public void J15_FillerEnemyNearPlayerWhenNoneAlive()
    {
        Arena a = Calm(waves: true);
        // One credit and an interval of 1000 s leave exactly one wave holding a single Walker.
        Host.Set(a.EndlessWave, "m_SpawnCredits", 1f);
        Host.Set(a.EndlessWave, "m_SpawnInterval", 1000f);
        Host.Run(6);
        EnemyHealth walker = Assert.Single(Enemies("Walker"));
        walker.ChangeHealth(-100, Vector2.up);
        // One frame after the last enemy dies, the filler marker is already present.
        Host.Step();
        Vector3 spot = Assert.Single(Markers()).transform.position, player = a.Player.transform.position;
        // The filler lies within 5 units of the player on each axis.
        Assert.True(Mathf.Abs(spot.x - player.x) <= 5 && Mathf.Abs(spot.y - player.y) <= 5, "filler at " + spot);
        Host.Run(3.6f);
        Assert.Empty(Markers());
        Assert.Single(Enemies("Walker"));
    }

    [Fact]
    public void J15_MarkerPresentAtLoadWaitsForPlayer()
    {
        Arena a = Calm();
        Object.Instantiate(a.EnemySpawnerPrefab, new Vector3(6, 0), Quaternion.identity);
        Host.Run(4);
        Assert.Equal(0, a.EnemiesAlive);   // out of its 4-unit trigger radius: no delay countdown
        // Moving right for 0.5 s brings the player inside the marker's radius, so the countdown
        // starts.
        Hold("Horizontal", 1, 0.5f);
        Host.Step();
        Assert.Empty(Markers());
        // The 0.5 tolerance allows for the Walker having started to chase the player.
        Near(new Vector3(6, 0), Assert.Single(Enemies("Walker")).transform.position, 0.5f);   // spawned there, then pursuing
    }

    [Fact]
    public void J15_RepeatsAtLoadWaitPostInitInterval()
    {
        Arena a = Calm();
        ThingSpawner s = Object.Instantiate(a.EnemySpawnerPrefab, new Vector3(2, 0), Quaternion.identity);
        // With m_Repeat 2 there are three rounds in total, so the test expects three Walkers.
        Host.Set(s, "m_Repeat", 2);
        s.DoNotRandomise();
        Host.Run(0.5f);   // the player is in its radius: the first round at once
        Assert.Single(Enemies("Walker"));
        Host.Run(1);      // each later round after m_PostInitInterval 1 s
        Assert.Equal(2, Enemies("Walker").Length);
        Host.Run(1);
        Assert.Equal(3, Enemies("Walker").Length);
        Assert.Empty(Markers());
    }

    [Fact]
    public void J15_FillerAfterIntroSkippedARepeatingSpawner()
    {
        Arena a = Calm(waves: true);
        // This is set after Calm, so it overrides the Main section chosen there.
        MusicManager.Section = MusicManager.MusicSection.Intro;
        // Setting this on the prefab makes every spawner cloned from it spawn twice.
        Host.Set(a.EnemySpawnerPrefab, "m_Repeat", 1);
        Host.Set(a.EndlessWave, "m_SpawnCredits", 2f);
        Host.Set(a.EndlessWave, "m_SpawnInterval", 1000f);
        Host.Run(7);   // two spawners drawn, the intro skips the second; the first spawns twice
        EnemyHealth[] walkers = Enemies("Walker");
        Assert.Equal(2, walkers.Length);
        // A health change of -100 kills each Walker.
        foreach (EnemyHealth w in walkers) w.ChangeHealth(-100, Vector2.up);
        Host.Step();
        Assert.Single(Markers());   // none alive: the filler
    }

    // ---- J16 Arena set-up ----

    /// <summary>A second arena, "Tower", off until picked, with one decal and its own start.</summary>
    static GameObject AddTower(Arena a)
    {
        GameObject tower = Make("Arena Tower");
        tower.SetActive(false);
        // The entry is appended to GameManager's private list before the first Step, so the set-up
        // on that Step sees the Tower.
        Host.Get<List<ArenaData>>(a.GameManager, "_arenas").Add(new ArenaData { ArenaObject = tower, ArenaName = "Tower", ArenaIndex = 2,
            DecalObjects = new[] { Make("Decal", new Vector3(2, 2), tower.transform) }, StartingPosition = new Vector3(3, 2) });
        return tower;
    }

    [Fact]
    public void J16_ArenaSetUp()
    {
        Arena a = Calm();
        GameObject tower = AddTower(a);
        // Setting arena_Pit to 0 turns off the first arena, which leaves the Tower as the only one
        // picked.
        PlayerPrefs.SetInt("arena_Pit", 0);
        PlayerPrefs.SetInt("pref_decals", 0);
        PlayerPrefs.SetInt("background", 3);
        PlayerPrefs.SetInt("mini_hud_visuals", 0);
        Host.Step();
        Assert.True(tower.activeSelf);
        Assert.False(a.ArenaObject.activeSelf);
        // The Tower's decal is off because pref_decals is 0.
        Assert.False(tower.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(new Vector3(3, 2), a.Player.transform.position);
        Assert.Equal(2, AchievementManager.ArenaIndex);
        // With background 3, only the fourth of the five grids is on.
        Assert.Equal(new[] { false, false, false, true, false }, a.BackgroundGrids.Select(g => g.activeSelf));
        Assert.False(a.MiniHUD.activeSelf);
        Assert.Equal("PRESS START AGAIN TO RETURN TO MENU", a.EscapeText.text);

        Text stats = Host.Get<Text>(a.GameManager, "_speedrunText");
        Assert.Equal("", stats.text);
        PlayerPrefs.SetInt(GameManager.PREF_STATS_KILLS, 1);
        PlayerPrefs.SetInt(GameManager.PREF_SPEEDRUN_TIMER, 1);
        Host.Step();
        // The stats text updates on the next Step once the kill and timer prefs are set.
        Assert.Equal("Enemies Killed: 0\n0:00:00", stats.text);

        Input.PressKey(KeyCode.KeypadPlus);
        Host.Step();
        // The Screen stub applies the resolution at once, so the new size is readable after one
        // Step.
        Assert.Equal((1440, 960), (Screen.width, Screen.height));
        Assert.Equal(1441, PlayerPrefs.GetInt("res_x"));

        Press("Pause");
        Assert.True(a.EscapeIndicator.activeSelf);
        // The second press comes 1.5 s after the first, still inside the prompt window, so the
        // menu loads.
        Host.Run(1.5f);
        Press("Pause");
        Assert.Equal(new[] { "EndlessMenu" }, SceneManager.Loaded);
    }

    [Fact]
    public void J16_SinglePauseOnlyPrompts()
    {
        Arena a = Calm();
        Host.Step();
        Press("Pause");
        Assert.True(a.EscapeIndicator.activeSelf);
        // A wait of 2.1 s is longer than the prompt lasts.
        Host.Run(2.1f);
        Assert.False(a.EscapeIndicator.activeSelf);   // the prompt lapsed: the next press prompts again
        Press("Pause");
        Assert.True(a.EscapeIndicator.activeSelf);
        Assert.Empty(SceneManager.Loaded);
    }

    [Fact]
    public void J16_EveryArenaOffFallsBackToFirst()
    {
        Arena a = Calm();
        GameObject tower = AddTower(a);
        PlayerPrefs.SetInt("arena_Pit", 0);
        PlayerPrefs.SetInt("arena_Tower", 0);
        Host.Step();
        // With no arena left on, the first arena is used.
        Assert.True(a.ArenaObject.activeSelf);
        Assert.False(tower.activeSelf);
        Assert.All(a.Decals, d => Assert.True(d.activeSelf));   // decals on by default
        Assert.True(a.BackgroundGrids[0].activeSelf && a.MiniHUD.activeSelf);
    }

    // ---- J17 Camera ----

    [Fact]
    public void J17_Camera()
    {
        Arena a = Calm();
        PlayerPrefs.SetInt("camera_priority", 10);   // the camera centres on the player
        // The death floor sits at y = -4, below which the player is counted as falling.
        With(a.Player.AddComponent<DeathCheck>(), "_deathFloor", -4f);
        Transform rig = a.CameraFollow.transform, cam = a.Camera.transform;
        // The parallax layer starts at (1, 1, 5) with scales 4 and 2, and the check below expects
        // start + rig / scale.
        Parallax layer = Make("Layer", new Vector3(1, 1, 5)).AddComponent<Parallax>();
        layer.toTrack = rig.gameObject; layer.movementScaleX = 4; layer.movementScaleY = 2;
        // PixelAlign with m_UseParent is expected to snap to the player's position rounded to
        // 1/16.
        Transform snapped = With(Make("Snapped", default, a.Player.transform).AddComponent<PixelAlign>(), "m_UseParent", true).transform;
        // The chain is Lead inside Container inside Holder, and m_TargetContainer is Lead's
        // parent.
        Transform lead = Make("Lead", default, Make("Container", default, Make("Holder").transform).transform).transform;
        With(Make("Leader").AddComponent<LeadingCameraTarget>(), "m_MoveTime", 2f, "m_Target", lead,
            "m_TargetTarget", Make("Ahead", new Vector3(4, 2)).transform, "m_TargetContainer", lead.parent);

        Host.Step();
        float before = 0, during = 0;
        for (int i = 0; i < 240; i++)
        {
            // Down input is given for the first 60 frames only, then none; the player falls
            // through the floor.
            Input.SetAxis("Vertical", i < 60 ? -1 : 0);
            Host.Step();
            float offset = ((Vector2)(cam.position - rig.position)).magnitude;
            // The largest camera-to-rig offset is tracked separately for frames above and below
            // the floor.
            if (a.Player.transform.position.y > -4) before = Mathf.Max(before, offset); else during = Mathf.Max(during, offset);
        }
        Vector3 p = a.Player.transform.position;
        Assert.True(p.y < -4, "below the death floor: " + p);
        // The 1/32 allowance covers rounding of the camera to the 1/16 grid checked below.
        Assert.True(before <= 1 / 32f + 1e-4f, "no shake above the floor: " + before);
        Assert.True(during > 0.1f, "DeathCheck shakes the camera: " + during);
        Near((Vector2)p, (Vector2)rig.position, 0.05f);
        // The camera's x and y are multiples of 1/16.
        Assert.Equal(Mathf.Round(cam.position.x * 16), cam.position.x * 16);
        Assert.Equal(Mathf.Round(cam.position.y * 16), cam.position.y * 16);
        Near(new Vector3(1 + rig.position.x / 4, 1 + rig.position.y / 2, 5), layer.transform.position);
        Near(new Vector3(Mathf.Round(p.x * 16) / 16, Mathf.Round(p.y * 16) / 16, 0), snapped.position);
        // The lead has reached the Ahead target's position (4, 2) in local space.
        Assert.Equal(new Vector3(4, 2), lead.localPosition);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J17_DeathCheckObstacleOrEnemy(bool enemy)
    {
        Arena a = Calm();
        // Layer 20 acts as an obstacle, and the mask goes into whichever field the case tests.
        int layer = enemy ? Arena.EnemyLayer : 20;
        With(a.Player.AddComponent<DeathCheck>(), "_deathFloor", -100f, "m_Bounds", Vector2.one, enemy ? "_enemies" : "m_Obstacles", Arena.Mask(layer));
        GameObject thing = Make("Thing", new Vector3(3, 0));
        thing.layer = layer;
        // A thin, tall collider at x = 3 stands across the player's path.
        thing.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4);
        Host.Step();
        float most = 0;
        for (int i = 0; i < 60; i++)
        {
            Input.SetAxis("Horizontal", 1);
            Host.Step();
            most = Mathf.Max(most, ((Vector2)(a.Camera.transform.position - a.CameraFollow.transform.position)).magnitude);
        }
        Assert.True(a.Player.transform.position.x > 3.5f, "flown through: " + a.Player.transform.position);
        Assert.True(most > 0.1f, "DeathCheck shakes the camera: " + most);
    }

    [Theory]
    [InlineData(-1, 1f)]   // no pref: ShakeMenuItem's default 2, "Full"
    [InlineData(4, 0f)]    // "None"
    public void J17_ShakeScaledByPref(int pref, float scale)
    {
        Arena a = Calm();
        // A value of -1 leaves the key unset, so the default applies.
        if (pref >= 0) PlayerPrefs.SetInt("shake_amount", pref);
        Host.Step();
        a.CameraFollow.Shake(1, 1);
        float most = 0;
        for (int i = 0; i < 30; i++) { Host.Step(); most = Mathf.Max(most, ((Vector2)(a.Camera.transform.position - a.CameraFollow.transform.position)).magnitude); }
        Assert.Equal(scale, a.CameraFollow.PreferenceScale);
        // With a scale of 0, the offset stays within pixel rounding.
        Assert.True(scale > 0 ? most > 0.1f : most <= 1 / 32f + 1e-4f, "shake offset " + most);
    }

    // ---- J18 Tutorials ----

    [Fact]
    public void J18_Tutorials()
    {
        Arena a = Calm();
        // By t = 3.1 s the movement hint is showing and its shown count has gone to 1.
        Host.Run(3.1f);
        Assert.Equal(new[] { "USE LEFT STICK OR DPAD TO MOVE" }, Hints());
        Assert.Equal(new Vector3(0, 6), Host.AllObjects.Single(o => o.name == "TutorialText(Clone)").transform.position);   // at the HUD anchor
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_Movement"));
        Host.Run(4);
        Assert.Single(Hints());   // shooting waits for movement to be cleared

        // Moving up for 0.2 s clears movement, and the shooting hint replaces it.
        Hold("Vertical", 1, 0.2f);
        Host.Step();
        Assert.Equal(new[] { "USE RIGHT STICK OR FACE BUTTONS TO SHOOT" }, Hints());
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_Shooting"));
        // Right-stick input clears shooting, which leaves no hints.
        Hold("RHorizontal", 1, 0.2f);
        Host.Step();
        Assert.Empty(Hints());

        // The Tutorials option in the menu: flipping it resets every count.
        MenuManager menu = Make("Menu").AddComponent<MenuManager>();
        menu.gameObject.SetActive(false);
        GameObject g = Make("Tutorials");
        // Components added to an inactive object get no Awake until it is activated, so
        // PrefMenuItem starts only after With has set its fields.
        g.SetActive(false);
        PrefMenuItem item = With(g.AddComponent<PrefMenuItem>(), "_preference", Preference.Tutorials, "_text", g.AddComponent<Text>(), "_menuManager", menu);
        g.SetActive(true);
        Host.Step();
        item.Activate();
        // Activate followed by right-stick input flips the option.
        Hold("RHorizontal", 1, 0.1f);
        Assert.False(PrefMenuItem.GetPref(Preference.Tutorials));
        // The counts are reset to 0, not deleted, since the -1 default is not returned.
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial_Movement", -1));
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial_Shooting", -1));
    }

    [Fact]
    public void J18_ShownSixTimesIsAutoCleared()
    {
        Calm();
        PlayerPrefs.SetInt("Tutorial_Movement", 6);
        // At 6.1 s the movement hint would normally have shown and been followed.
        Host.Run(6.1f);
        // Never shown again, and it counts as cleared: the shooting hint follows without any movement.
        Assert.Equal(new[] { "USE RIGHT STICK OR FACE BUTTONS TO SHOOT" }, Hints());
        // An auto-cleared hint's count is not incremented any further.
        Assert.Equal(6, PlayerPrefs.GetInt("Tutorial_Movement"));
    }

    [Fact]
    public void J18_KeyboardWording_NothingWhenOff()
    {
        Calm();
        // The control type is static and must be set before the first Step.
        Settings.CurrentControlType = ControlType.KEYBOARD;
        Host.Run(3.1f);
        Assert.Equal(new[] { "USE WASD TO MOVE" }, Hints());

        // A second arena is built within the same test for the tutorials-off case.
        Calm();
        PlayerPrefs.SetInt("pref_tutorials", 0);
        Host.Run(7);
        Assert.Empty(Hints());
        // With tutorials off, the movement count is never written.
        Assert.Equal(-1, PlayerPrefs.GetInt("Tutorial_Movement", -1));
    }
}
