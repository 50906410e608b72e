/*
 * Story-mode components are tested by building each scene from bare GameObjects, filling their
 * private fields through Host.Set, driving Start and Update with Host.Step, Steps and Run, and
 * then checking spawned clones, text, played or scheduled clips and the active or loaded scene.
 * The static helpers each assemble one kind of scene (level managers, a wave manager, a stat
 * screen, trigger zones, adaptive music, dialogue) and hand back what the tests assert on. Fields
 * must be set before the first step, because the components read them in Start.
 * LevelManager.instance, PublicVars.instance and the scene manager are shared, so one test's stats
 * and loads come from the components it built itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Story mode: J30 scripted waves, J31 cutscenes/stats/triggers/adaptive music, J32 intro dialogue.</summary>
public class StoryTests : SceneTest
{
    /// <summary>
    /// Press and PressKey also step by Dt, so during typing each press moves the text on by exactly
    /// one interval.
    /// </summary>
    const float Dt = 0.125f; // typing tests step by the typing interval (exact in binary)

    /// <summary>
    /// Pairs WaveManager's private prefab fields with prefab names; the wave text refers to enemies
    /// by these names, and Spawned finds their clones as name + "(Clone)".
    /// </summary>
    static readonly (string field, string name)[] s_Enemies =
    {
        ("m_EmptySpawn", "emptySpawn"), ("m_BasicPursue", "basicPursue"), ("m_BasicPursueLong", "basicPursueLong"),
        ("m_BasicRanged", "basicRanged"), ("m_BasicHeatRanged", "basicHeat"), ("m_EyeBomb", "eyeBomb"), ("m_Shield", "shield"),
    };

    static T Add<T>(string name, Vector3 pos = default) where T : Component => Make(name, pos).AddComponent<T>();

    /// <summary>
    /// The button is held for one Dt step and released without another step, so the release is only
    /// seen on the test's next step.
    /// </summary>
    static void Press(string button) { Input.PressButton(button); Host.Step(Dt); Input.ReleaseButton(button); }

    static void PressKey(KeyCode key) { Input.PressKey(key); Host.Step(Dt); Input.ReleaseKey(key); }

    /// <summary>
    /// Two cutscenes, two levels and a stats scene; m_LevelIndex picks the entries, so index 0
    /// plays Level1 and a completed level 0 moves on to Cut2. Host.Set returns the component, which
    /// lets the last call be returned.
    /// </summary>
    static LevelManager Levels()
    {
        var levels = Add<LevelManager>("LevelManager");
        Host.Set(levels, "m_CutsceneNames", new[] { "Cut1", "Cut2" });
        Host.Set(levels, "m_LevelNames", new[] { "Level1", "Level2" });
        return Host.Set(levels, "m_StatSceneName", "Stats");
    }

    /// <summary>
    /// Zero gravity keeps the body where the test puts it, and the box collider lets it overlap
    /// trigger zones when its position is set directly.
    /// </summary>
    static Transform Walker(Vector3 pos)
    {
        GameObject p = Make("Player", pos);
        p.AddComponent<Rigidbody2D>().gravityScale = 0;
        p.AddComponent<BoxCollider2D>();
        return p.transform;
    }

    static T Zone<T>(Vector3 pos) where T : Component
    {
        GameObject z = Make("Zone", pos);
        z.AddComponent<BoxCollider2D>().isTrigger = true;
        return z.AddComponent<T>();
    }

    /// <summary>A story level's managers as ScoreManager.EndLevel and the stats-scene load use them.</summary>
    static ScoreManager Level(out Transform player)
    {
        Levels();
        Add<SteamManager>("Steam");
        Add<PostProcessingRuntime>("PostProcessing");
        GameObject gm = Make("GameManager");
        var game = gm.AddComponent<GameManager>();
        game.AchievementManager = gm.AddComponent<AchievementManager>();
        game.enabled = false;  // its Start sets up an Endless arena; here it only serves the achievements
        Time.timeScale = 1;    // as its Start would, after its Awake paused time
        var music = Host.Set(Add<MusicManager>("Music"), "m_Music", new AudioMixer());
        music.enabled = false; // the Endless songs are not played; the level uses only its mixer filters
        // At x = -20 the player overlaps none of the zones the tests place near the origin until
        // it is moved there.
        player = Walker(new Vector3(-20, 0));
        // Every renderer, particle and UI field of PlayerHealth is given a fresh object, so none
        // is null when Die runs in the death test.
        var health = player.gameObject.AddComponent<PlayerHealth>();
        Host.Set(health, "m_TrailRenderer", player.gameObject.AddComponent<TrailRenderer>());
        Host.Set(health, "m_SpriteRenderer", player.gameObject.AddComponent<SpriteRenderer>());
        Host.Set(health, "m_Anim", player.gameObject.AddComponent<Animator>());
        Host.Set(health, "m_BleedParticles", Make("Bleed", default, player).AddComponent<ParticleSystem>());
        Host.Set(health, "m_BleedTimeText", Add<Text>("BleedTime"));
        Host.Set(health, "m_BleedPopup", Make("BleedPopup"));
        Host.Set(health, "m_DangerBarBG", Make("DangerBar"));
        var score = Host.Set(Add<ScoreManager>("Score"), "m_TimerText", Add<Text>("Timer"));
        Host.Set(score, "m_MultiBar", Add<Image>("MultiBar"));
        var vars = Add<PublicVars>("PublicVars");
        // The tests reach these managers through PublicVars.instance, and StoryLevel marks the
        // level as story mode.
        vars.Player = player; vars.PlayerHealth = health; vars.Score = score; vars.Music = music; vars.StoryLevel = true;
        return score;
    }

    /// <summary>
    /// The AudioSource is where the wave announcements are played, and the tests read them back
    /// from its PlayedOneShots.
    /// </summary>
    static WaveManager Waves(string file, params AudioClip[] announcements)
    {
        GameObject g = Make("WaveManager");
        g.AddComponent<AudioSource>();
        var waves = g.AddComponent<WaveManager>();
        foreach (var (field, name) in s_Enemies) Host.Set(waves, field, Host.NewPrefab(name));
        Host.Set(waves, "m_WaveFile", new TextAsset(file));
        return Host.Set(waves, "m_WaveAnnouncments", announcements);
    }

    /// <summary>
    /// Clone positions come in the order Host.AllObjects lists them, and the assertions compare
    /// them in that order.
    /// </summary>
    static Vector3[] Spawned(string name) => Host.AllObjects.Where(g => g.name == name + "(Clone)").Select(g => g.transform.position).ToArray();

    /// <summary>
    /// Only the count is reported to WaveManager: the clones stay in the scene, so Spawned still
    /// finds them afterwards.
    /// </summary>
    static void Kill(int n) { for (int i = 0; i < n; i++) PublicVars.instance.WaveManager.EnemyDied(); }

    [Fact]
    public void J30_ScriptedWaves()
    {
        ScoreManager score = Level(out _);
        AudioClip one = new AudioClip("Wave1", 1), two = new AudioClip("Wave2", 1);
        var waves = Waves(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Waves", "StoryWaves.txt")), one, two);

        // List 1 wave 1: two basicPursue at (-6, 2) and (6, 2); wave 2 is expected after its 2 s
        // delay.
        Host.Step();        // Start parses the file; list 1, wave 1 spawns
        Assert.Equal(new[] { new Vector3(-6, 2), new Vector3(6, 2) }, Spawned("basicPursue"));
        Host.Run(2.1f);     // its 2 s delay, then wave 2
        Assert.Equal(new[] { new Vector3(0, 6) }, Spawned("basicRanged"));
        Assert.Single(Spawned("emptySpawn"));
        Kill(2);            // 1 left: the list's threshold
        Host.Run(3.1f);     // list 2, wave 1 after wave 2's 3 s delay
        Assert.Equal(new[] { new Vector3(-8, 0), new Vector3(8, 0), new Vector3(0, 5) },
            Spawned("basicPursueLong").Concat(Spawned("basicHeat")).Concat(Spawned("eyeBomb")));
        Host.Run(2.1f);
        Assert.Equal(new[] { new Vector3(0, -5) }, Spawned("shield"));
        // One basicPursue is still counted from list 1, plus list 2's four counted enemies: 1 + 4
        // = 5 deaths.
        Kill(5);            // list 1's last and list 2's four; threshold 0 ends the last list
        Host.Step();

        Assert.Equal(new[] { one, two, one }, waves.GetComponent<AudioSource>().PlayedOneShots);
        Assert.True(score.LevelEnded);
        Assert.True(LevelManager.instance.CurrentLevel.Completed);
        Assert.Equal(score.LevelTime, LevelManager.instance.CurrentLevel.Time);
        // The level lasts at least the 2 s + 3 s + 2 s of wave delays before the last deaths.
        Assert.True(score.LevelTime > 7);
        // After the level ends the stats scene loads after about four seconds: the scene is still
        // Test at 3.9 s and Stats by 4.1 s.
        Host.Run(3.9f);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("Stats", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WaveListWaitsForThreshold_EmptySpawnsNotCounted()
    {
        Add<PublicVars>("PublicVars");
        // Lists are split by '$', waves by '!' with the list's kill threshold last, and a wave's
        // entries (name,x,y) by '|' with its delay last. Here list 1 has basicPursue and
        // emptySpawn, delay 0 and threshold 0, so list 2 waits for the one basicPursue to die.
        Waves("basicPursue,0,0|emptySpawn,1,1|0!0$basicRanged,2,2|0!0", new AudioClip("Go", 1));
        Host.Run(5);
        Assert.Empty(Spawned("basicRanged"));   // one counted enemy still alive, threshold 0
        Kill(1);
        Host.Steps(2);                          // the list ends, then the next list's wave spawns
        Assert.Single(Spawned("basicRanged"));
    }

    [Fact]
    public void J30_WaveFileFractionsReadAlikeInACommaDecimalCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // CurrentCulture is process-wide, so the finally block puts it back for the tests that run
        // after this one.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            Add<PublicVars>("PublicVars");
            // With ',' as the decimal separator in this culture, "1.5", "-2.25" and "0.5" must
            // still read as 1.5, -2.25 and half a second.
            Waves("basicPursue,1.5,-2.25|0.5!basicRanged,0,0|0!0", new AudioClip("Go", 1));
            Host.Step();
            Assert.Equal(new[] { new Vector3(1.5f, -2.25f) }, Spawned("basicPursue"));
            Host.Run(0.625f);   // the first wave's half-second delay
            Assert.Single(Spawned("basicRanged"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void WaveFileEnemyNotInDictionary_Throws()
    {
        Add<PublicVars>("PublicVars");
        Waves("dragon,0,0|0!0", new AudioClip("Go", 1));
        // The unknown name "dragon" makes Start throw during the first step, as the wave file is
        // parsed there.
        Assert.Throws<KeyNotFoundException>(() => Host.Step());
    }

    [Fact]
    public void J31_CutSceneTypesLinesThenLoadsLevel()
    {
        Levels();
        var text = Add<Text>("Text");
        GameObject[] images = { Make("Image1"), Make("Image2") };
        foreach (GameObject i in images) i.SetActive(false);
        AudioClip v1 = new AudioClip("Voice1", 1), v2 = new AudioClip("Voice2", 1);
        GameObject g = Make("CutScene");
        var audio = g.AddComponent<AudioSource>();
        var cut = g.AddComponent<CutScene>();
        Host.Set(cut, "m_DialogueLines", new[] { "Hi there", "Bye" });
        Host.Set(cut, "m_SoundClips", new[] { v1, v2 });
        Host.Set(cut, "m_AccompanyingImages", images);
        Host.Set(cut, "m_TypingInterval", Dt);
        Host.Set(cut, "m_DialogueText", text);

        // Start shows image 1 and plays Voice1; then one letter per Dt gives "H", "Hi", "Hi ".
        Host.Steps(4, Dt);   // Start, then a letter a frame
        Assert.Equal("Hi ", text.text);
        Assert.True(images[0].activeSelf);
        Assert.Equal(new[] { v1, v1 }, audio.PlayedOneShots);   // line start, then the space
        // A press while a line is still typing completes it at once; a press after that goes on to
        // the next line, image and clip.
        Press("Positive");
        Assert.Equal("Hi there", text.text);
        Press("Positive");
        Assert.False(images[0].activeSelf);
        Assert.True(images[1].activeSelf);
        Assert.Equal(v2, audio.PlayedOneShots.Last());
        Host.Steps(3, Dt);
        Assert.Equal("Bye", text.text);
        // After the last line a press, then one more step, loads Level1, the level at m_LevelIndex
        // 0.
        Press("Positive");
        Host.Step(Dt);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    static (StatScene stats, GameObject icon) Stats()
    {
        GameObject icon = Make("Icon");
        var stats = Add<StatScene>("StatScene");
        // Each Text is named after its field, so a failing assertion shows which one it came from.
        foreach (string f in new[] { "m_TitleText", "m_ScoreText", "m_TimeText", "m_SceneNumberText" }) Host.Set(stats, f, Add<Text>(f));
        Host.Set(stats, "m_CompletedIcon", icon);
        Host.Set(stats, "m_CompletedString", "LEVEL COMPLETE");
        Host.Set(stats, "m_FailedString", "LEVEL FAILED");
        return (stats, icon);
    }

    [Fact]
    public void J31_DeathInStoryLevelFailsItAndStatSceneRetries()
    {
        ScoreManager score = Level(out _);
        Host.Run(1);
        PublicVars.instance.PlayerHealth.Die();
        // The slow motion uses two unscaled seconds, and only then are the stats written as not
        // completed.
        Host.Run(2.1f);   // the slow motion, two unscaled seconds
        Assert.False(LevelManager.instance.CurrentLevel.Completed);
        Assert.Equal(score.LevelTime, LevelManager.instance.CurrentLevel.Time);
        Host.Run(4.1f);
        Assert.Equal("Stats", SceneManager.GetActiveScene().name);

        var (stats, icon) = Stats();
        Host.Step();
        Assert.Equal("LEVEL FAILED", Host.Get<Text>(stats, "m_TitleText").text);
        Assert.False(icon.activeSelf);
        // A failed level is retried, so the press reloads Level1 rather than moving to a cutscene.
        Press("Positive");
        Host.Step();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(true, 0, "LEVEL COMPLETE", "Cut2")]
    [InlineData(false, 0, "LEVEL FAILED", "Level1")]          // a failed level is retried
    [InlineData(true, 1, "LEVEL COMPLETE", "TempTitleScreen")] // past the last cutscene: the title screen
    public void J31_StatSceneShowsResultThenMovesOn(bool completed, int level, string title, string next)
    {
        var levels = Levels();
        levels.m_LevelIndex = level;
        levels.SendLevelStats(1234, 75.5f, completed);
        var (stats, icon) = Stats();

        Host.Step();
        // The time 75.5 s is shown as minutes, seconds and hundredths: 1 min, 15 s and 0.5 s,
        // giving "01:15:50". The scene number is the level index plus one.
        Assert.Equal(new[] { title, "1234", "01:15:50", "Demo Level " + (level + 1) },
            new[] { "m_TitleText", "m_ScoreText", "m_TimeText", "m_SceneNumberText" }.Select(f => Host.Get<Text>(stats, f).text));
        Assert.Equal(completed, icon.activeSelf);
        Press("Positive");
        Host.Step();
        // A completed level 0 goes to cutscene index 1 (Cut2); a completed level 1 has no cutscene
        // after it and goes to the title screen.
        Assert.Equal(next, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J31_LevelStatsKeepTheBestRun()
    {
        var levels = Levels();
        levels.SendLevelStats(1000, 90f, true);
        levels.SendLevelStats(400, 30f, false);   // a worse, failed retry
        // The failed retry keeps the earlier score of 1000 and time of 90 s, but Completed now
        // follows the latest run.
        Assert.Equal((1000UL, 90f, false), (levels.CurrentLevel.Score, levels.CurrentLevel.Time, levels.CurrentLevel.Completed));
        // 800 is below the kept 1000, and the kept 90 s is not replaced either, so neither
        // new-record flag is set.
        levels.SendLevelStats(800, 60f, true);    // beats the retry, not the best
        Assert.False(Host.Get<bool>(levels, "m_NewScore"));
        Assert.False(Host.Get<bool>(levels, "m_NewTime"));
    }

    [Fact]
    public void J31_TriggerEndLevelSendsStatsAndLoadsStatScene()
    {
        ScoreManager score = Level(out Transform player);
        Zone<TriggerEndLevel>(new Vector3(5, 0));
        Host.Run(1);
        Assert.False(score.LevelEnded);
        // Placing the player on the zone at (5, 0) is enough: the next step fires TriggerEndLevel.
        player.position = new Vector3(5, 0);
        Host.Step();
        Assert.True(score.LevelEnded);
        Assert.True(LevelManager.instance.CurrentLevel.Completed);
        Host.Run(4.1f);
        Assert.Equal("Stats", SceneManager.GetActiveScene().name);
        // The level end sets the low-cut filter on the music mixer even though MusicManager is
        // disabled.
        Assert.True(Host.Get<AudioMixer>(PublicVars.instance.Music, "m_Music").Floats.ContainsKey("LowCutFreq"));
    }

    /// <summary>
    /// The first step runs the zone's Start with the player outside; then the player is moved in,
    /// and the second step fires the trigger.
    /// </summary>
    static (Transform player, GameObject door) TurnOnScene(bool reTrigger)
    {
        Transform player = Walker(new Vector3(-5, 0));
        GameObject door = Make("Door");
        door.SetActive(false);
        var zone = Zone<TriggerTurnOn>(Vector3.zero);
        Host.Set(zone, "m_ToTurnOn", new[] { door });
        Host.Set(zone, "m_ReTrigger", reTrigger);
        Host.Step();
        player.position = Vector3.zero;
        Host.Step();
        return (player, door);
    }

    [Fact]
    public void J31_TriggerTurnOnAndTriggerAnimationReact()
    {
        var (_, door) = TurnOnScene(false);
        Assert.True(door.activeSelf);

        GameObject g = Make("Gate");
        var anim = g.AddComponent<Animator>();
        var gate = g.AddComponent<TriggerAnimation>();
        Host.Set(gate, "m_TriggerName", "Open");
        Host.Set(gate, "m_UnTriggerName", "Close");
        Host.Step();
        IRemoteTrigger remote = g.GetComponent<IRemoteTrigger>();   // as an enemy's death triggers it
        remote.onRemoteTrigger();
        remote.onRemoteUnTrigger();
        Assert.Equal(new[] { "Open", "Close" }, anim.Triggers);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void TriggeredByPlayer_FiresAgainOnlyWithReTrigger(bool reTrigger)
    {
        var (player, door) = TurnOnScene(reTrigger);
        // The door is switched off again first, so a second firing would show as active.
        door.SetActive(false);
        player.position = new Vector3(-5, 0);
        Host.Step();
        player.position = Vector3.zero;
        Host.Step();
        Assert.Equal(reTrigger, door.activeSelf);
    }

    static (Transform player, MusicManagerSingle music, MusicTrigger trigger) MusicScene()
    {
        var music = Add<MusicManagerSingle>("Music");
        // 3600 beats a minute is 60 beats a second; with one beat per segment, every segment is
        // one beat long.
        Host.Set(music, "bpm", 3600f);      // one one-beat segment a frame
        music.numBeatsPerSegment = 1;
        AudioClip[] Clips(string p, int n) => Enumerable.Range(0, n).Select(i => new AudioClip(p + i, 1)).ToArray();
        Host.Set(music, "m_IdleClips", Clips("I", 3));        // I2 is the ending
        Host.Set(music, "m_ExcitingClips", Clips("E", 4));    // E3 is the ending; loops back to E1
        Host.Set(music, "m_ExcitingClipsRestartPoint", 1);
        Host.Set(music, "m_IntenseClips", Clips("X", 2));
        var vars = Add<PublicVars>("PublicVars");
        vars.Player = Make("Player", new Vector3(-20, 0)).transform;
        GameObject t = Make("MusicTrigger", new Vector3(10, 0));
        Make("Enemy1", default, t.transform);
        Make("Enemy2", default, t.transform);
        var trigger = t.AddComponent<MusicTrigger>();
        // The trigger sits at (10, 0) and fires within 3 units; the player starts at (-20, 0), out
        // of range.
        Host.Set(trigger, "m_TriggerDistance", 3f);
        Host.Set(trigger, "m_Intensity", MusicManagerSingle.MusicIntensities.Exciting);
        // The two child objects stand for the enemies whose deaths, reported through
        // onRemoteTrigger, end the raised intensity.
        Host.Set(trigger, "m_ResetOnDeaths", true);
        return (vars.Player, music, trigger);
    }

    /// <summary>
    /// Clips from every child AudioSource, ordered by scheduled time, give the whole sequence as
    /// one string.
    /// </summary>
    static string Played(MusicManagerSingle music) =>
        string.Join(" ", music.GetComponentsInChildren<AudioSource>().SelectMany(a => a.Scheduled).OrderBy(s => s.at).Select(s => s.clip.name));

    [Fact]
    public void J31_MusicIntensityRaisedNearAndEndedAfterDeaths()
    {
        var (player, music, trigger) = MusicScene();
        Host.Steps(2);
        player.position = new Vector3(9, 0);
        Host.Steps(5);
        trigger.onRemoteTrigger();   // each of its enemies' deaths
        trigger.onRemoteTrigger();
        Host.Steps(2);
        // Idle plays I0 I1 until the player comes near; Exciting then starts at E0 and loops back
        // to E1 from its restart point; after both deaths its ending E3 plays and Idle resumes at
        // I0.
        Assert.Equal("I0 I1 I0 E0 E1 E2 E1 E3 I0", Played(music));
    }

    [Fact]
    public void MusicTrigger_FiresOnceWhileNear()
    {
        var (player, music, trigger) = MusicScene();
        var audio = trigger.gameObject.AddComponent<AudioSource>();
        var anim = trigger.gameObject.AddComponent<Animator>();
        AudioClip sting = new AudioClip("Sting", 1);
        Host.Set(trigger, "m_CollectSFX", sting);
        Host.Set(trigger, "anim", anim);
        player.position = new Vector3(10, 0);
        // The player stays within range for all 30 steps, so a trigger that fired again would
        // replay the sting and the animation.
        Host.Steps(30);
        Assert.Equal(new[] { sting }, audio.PlayedOneShots);
        Assert.Equal(new[] { "Trigger" }, anim.Triggers);
        Assert.EndsWith("E1 E2 E1 E2", Played(music));   // not held at E0 by a trigger every frame
    }

    static (DialogueManager dialogue, Text text, AudioSource audio) DialogueScene(params string[] lines)
    {
        var text = Add<Text>("Text");
        GameObject g = Make("Dialogue");
        var audio = g.AddComponent<AudioSource>();
        var dialogue = g.AddComponent<DialogueManager>();
        dialogue.dialogueText = text;
        Host.Set(dialogue, "m_TypingInterval", Dt);
        Host.Set(dialogue, "_sfx", new AudioClip("Blip", 0.1f));
        Host.Set(dialogue, "_dialogueLines", lines);
        return (dialogue, text, audio);
    }

    [Fact]
    public void J32_IntroDialogue()
    {
        // The stored volume of 8 becomes an AudioSource volume of 0.8, one tenth of the pref.
        PlayerPrefs.SetInt("SFX_volume", 8);
        var (_, text, audio) = DialogueScene("Go on", "Ok");
        Host.Steps(4, Dt);    // Start, then a letter a frame
        Assert.Equal("Go ", text.text);
        Assert.Equal(2, audio.PlayCount);   // letters sound, the space does not
        Assert.Equal(0.8f, audio.volume);
        // The first Z completes the line; the second starts the next line after a newline; a Z
        // after the last line shows -LOADING- and loads EndlessMenu.
        PressKey(KeyCode.Z);
        Assert.Equal("Go on", text.text);
        PressKey(KeyCode.Z);
        Host.Steps(2, Dt);
        Assert.Equal("Go on\nOk", text.text);
        PressKey(KeyCode.Z);
        Assert.Equal("-LOADING-", text.text);
        Assert.Equal("EndlessMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DialoguePause_LoadsMenuMidLine()
    {
        var (_, text, _) = DialogueScene("A long line");
        Host.Steps(3, Dt);
        // Pause works even while a line is typing, and loads the menu at once.
        Press("Pause");
        Assert.Equal("-LOADING-", text.text);
        Assert.Equal(new[] { "EndlessMenu" }, SceneManager.Loaded);
    }
}
