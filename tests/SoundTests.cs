using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Arena music, sound effects and pause (J19-J21), on the arena the example builds (ArenaScene).</summary>
public class SoundTests : SceneTest
{
    static AudioSource[] Sources(Arena a) => Host.Get<AudioSource[]>(a.MusicManager, "m_Audios");
    static float Grace(Arena a) => Host.Get<float>(a.ScoreManager, "m_ActualGracePeriod");
    static int Spawners(string name) => Object.FindObjectsOfType<ThingSpawner>().Count(s => s.name == name + "(Clone)");
    static void Press(string button) { Input.PressButton(button); Host.Step(); Input.ReleaseButton(button); Host.Step(); }

    [Fact]
    public void J19_ArenaMusic()
    {
        Arena a = ArenaScene.Build(waves: false);
        Host.Step();   // Start: the intro song, section Intro (PeacefulIntro is on by default); Update schedules it at once
        AudioSource[] src = Sources(a);
        Assert.Equal(MusicManager.MusicSection.Intro, MusicManager.Section);
        Assert.Equal("Intro", src[0].Scheduled.Single().clip.name);
        Assert.Empty(src[1].Scheduled);
        Assert.False(a.EndlessWave.IsInvoking("SpawnBoss"));   // the first pass queues no boss

        Host.Run(15.5f);   // intro cool-off at 15 s; the main song goes on the other source 1 s before the intro ends
        Assert.Equal(MusicManager.MusicSection.CoolOff, MusicManager.Section);
        Assert.Equal(10f, Grace(a));   // ScoreManager's grace period doubled
        Assert.Equal("Main", src[1].Scheduled.Single().clip.name);
        Assert.Equal(16, src[1].Scheduled[0].at - src[0].Scheduled[0].at, 3);
        Assert.True(a.EndlessWave.IsInvoking("SpawnBoss"));

        Host.Run(9);   // the boss comes bossDelay (8 s) after, the Main section 1 s later
        Assert.Equal(1, Spawners("BossSpawner"));
        Assert.Equal(MusicManager.MusicSection.Main, MusicManager.Section);
        Assert.Equal(5f, Grace(a));

        a.MusicManager.SetLowCut(0.5f);
        a.MusicManager.SetHighCut(1);
        a.MusicManager.SetAudioPitch(0.5f);
        Assert.Equal(755f, a.Mixer.Floats["LowCutFreq"]);
        Assert.Equal(800f, a.Mixer.Floats["HighCutFreq"]);
        Assert.All(src, s => Assert.Equal(0.5f, s.pitch));
        a.MusicManager.SetAudioPitch(0);   // pitch 0 also mutes
        Assert.All(src, s => Assert.Equal(0f, s.volume));
        a.MusicManager.SetAudioPitch(1);   // resumed: heard again
        Assert.All(src, s => Assert.Equal(1f, s.volume));
    }

    [Theory]   // the first wave (2 s) buys six one-credit spawners; the section the music set thins them
    [InlineData(true, 14f, MusicManager.MusicSection.Intro, 3)]     // PeacefulIntro: every second spawn dropped
    [InlineData(false, 14f, MusicManager.MusicSection.Main, 6)]     // none dropped
    [InlineData(false, 0f, MusicManager.MusicSection.CoolOff, 4)]   // intro cool-off at 1 s: every third dropped
    public void J19_EndlessWaveThinsSpawnsBySection(bool peaceful, float introCoolOff, MusicManager.MusicSection section, int spawned)
    {
        Arena a = ArenaScene.Build();
        PlayerPrefs.SetInt(PrefMenuItem.PreferenceID(Preference.PeacefulIntro), peaceful ? 1 : 0);
        Host.Get<MusicAsset[]>(a.MusicManager, "m_IntroSongs")[0].coolOffTime = introCoolOff;
        Host.Set(a.EndlessWave, "m_SpawnCredits", 6f);
        Host.Run(2.5f);
        Assert.Equal(section, MusicManager.Section);
        Assert.Equal(spawned, Spawners("EnemySpawner"));
    }

    [Fact]
    public void J20_SoundEffects()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        GameObject blast = Host.NewPrefab("Blast");
        Host.Set(blast.AddComponent<SFXTrigger>(), "m_SFXType", SFX.SFXTypes.Teleport);
        Host.Set(blast.GetComponent<SFXTrigger>(), "m_PlayOnAwake", true);
        Host.Set(blast.GetComponent<SFXTrigger>(), "m_AccompanyingScreenShake", 2f);
        Host.Run(0.5f);

        a.SFX.PlayEffect(SFX.SFXTypes.HeavyGun);
        a.SFX.PlayFX(new AudioClip("ping", 0.2f), 0.5f);
        Object.Instantiate(blast);   // plays its type on Awake and shakes the camera
        Assert.Equal(new[] { "HeavyGunClips", "ping", "Teleports" }, a.SFX.GetComponent<AudioSource>().PlayedOneShots.Select(c => c.name));
        Assert.Equal(2f, Host.Get<float>(a.CameraFollow, "shakeScale"));
    }

    [Fact]
    public void J20_PlayOnAwakeTriggerInTheSceneAtLoad()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        GameObject blast = Host.NewPrefab("Blast");
        Host.Set(blast.AddComponent<SFXTrigger>(), "m_PlayOnAwake", true);
        Object.Instantiate(blast);   // its Awake comes before SFX's Start, as at scene load
        Assert.Single(a.SFX.GetComponent<AudioSource>().PlayedOneShots);
    }

    [Theory]
    [InlineData(true, 1f, false, 0f)]      // flagged for story and in a story level: silent, no shake
    [InlineData(false, 0.01f, true, 0f)]   // plays, but a shake of 0.01 or less is none
    public void J20_SFXTriggerStoryMuteAndShakeFloor(bool dontPlayInStory, float shake, bool plays, float shakeScale)
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        a.PublicVars.StoryLevel = true;
        SFXTrigger t = Make("Trigger").AddComponent<SFXTrigger>();
        Host.Set(t, "m_DontPlayInStory", dontPlayInStory);
        Host.Set(t, "m_AccompanyingScreenShake", shake);
        Host.Step();
        t.TriggerSFX();
        Assert.Equal(plays ? 1 : 0, a.SFX.GetComponent<AudioSource>().PlayedOneShots.Count);
        Assert.Equal(shakeScale, Host.Get<float>(a.CameraFollow, "shakeScale"));
    }

    [Fact]
    public void J20_HoverSoundAtMostOncePerInterval()
    {
        GameObject item = Make("MenuItem");
        AudioSource aud = item.AddComponent<AudioSource>();
        MenuHoverSound hover = Host.Set(item.AddComponent<MenuHoverSound>(), "m_HoverSFX", new AudioClip("hover", 0.1f));
        Host.Set(hover, "m_HoverSoundMinimumInterval", 0.2f);
        Host.Step();
        hover.PlayHoverSound();   // within the first interval of the clock: silent
        Assert.Empty(aud.PlayedOneShots);
        Host.Run(0.25f);
        hover.PlayHoverSound();
        hover.PlayHoverSound();
        Host.Run(0.1f);
        hover.PlayHoverSound();
        Assert.Single(aud.PlayedOneShots);
        Host.Run(0.15f);
        hover.PlayHoverSound();
        Assert.Equal(2, aud.PlayedOneShots.Count);
    }

    /// <summary>A Pause with its screen in the arena. GameManager's own escape confirm (J16) also answers the
    /// Pause button (a second press while time is stopped loads EndlessMenu), so it is turned off after its Start.</summary>
    static GameObject AddPause(Arena a)
    {
        GameObject screen = Make("PauseScreen");
        screen.SetActive(false);
        Pause p = Make("Pause").AddComponent<Pause>();
        Host.Set(p, "_pauseScreen", new[] { screen });
        Host.Set(p, "_music", a.MusicManager);
        Host.Step();
        a.GameManager.enabled = false;
        return screen;
    }

    [Fact]
    public void J21_Pause()
    {
        Arena a = ArenaScene.Build(waves: false);
        GameObject screen = AddPause(a);
        AudioSource song = Sources(a)[0];
        Press("Select");   // not paused: nothing
        Press("Pause");
        Assert.True(screen.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(song.IsPaused);
        Assert.False(song.isPlaying);

        Press("Pause");
        Assert.False(screen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(song.isPlaying);
        Assert.Empty(SceneManager.Loaded);

        Press("Pause");
        Press("Select");
        Assert.Equal(new[] { "EndlessMenu" }, SceneManager.Loaded);
        Press("Pause");   // leaving: input ignored
        Assert.True(screen.activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void J21_PauseIgnoredWhileDead()
    {
        Arena a = ArenaScene.Build(waves: false);
        GameObject screen = AddPause(a);
        a.GameManager.SetDead(true);
        Press("Pause");
        Press("Select");
        Assert.False(screen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Sources(a)[0].IsPaused);
        Assert.Empty(SceneManager.Loaded);
    }
}
