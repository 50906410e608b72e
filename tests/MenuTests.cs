/*
 * Drives the menu and settings scripts through simulated input. Each test builds a MenuManager and
 * its entries on inactive objects and fills their private fields through Host.Set. Open then plays
 * out a scene load: every entry is switched on for one frame so it starts, hidden again, and the
 * menu is switched on with its top-level list. Push, Press and Key hold an axis, button or keys
 * for some frames, then release them with one more frame, so the next input counts as new.
 * Highlighting is read from text colour, saved values from PlayerPrefs and levels from the mixer,
 * and the static Settings fields are reset before and after each test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Menus and settings: jobs J25 to J29.</summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Two distinct colours let IsLit tell the highlighted entry from the others by text colour
    /// alone.
    /// </summary>
    static readonly Color Lit = Color.red, Idle = Color.white;
    readonly List<MenuItem> _items = new List<MenuItem>();
    readonly AudioMixer _mixer = new AudioMixer();
    /// <summary>
    /// Its object stays inactive until Open, so it starts only after its colours, title and
    /// top-level list are set.
    /// </summary>
    readonly MenuManager _menu;

    public MenuTests()
    {
        ResetGlobals();
        var g = Make("Menu");
        g.SetActive(false);
        _menu = g.AddComponent<MenuManager>();
        Host.Set(_menu, "_activeColor", Lit);
        Host.Set(_menu, "_idleColor", Idle);
        Host.Set(_menu, "_title", Make("Title").AddComponent<Text>());
    }

    public override void Dispose() { ResetGlobals(); base.Dispose(); }

    /// <summary>The globals these tests touch outlive a scene: start and leave them as a fresh run has them.</summary>
    static void ResetGlobals()
    {
        // Control type and game mode are static and outlive a scene. Without this reset, a test
        // that picks the keyboard or a mode would change how the next test starts.
        Settings.CurrentControlType = ControlType.XBOX; Settings.Mode = default;
    }

    /// <summary>A menu entry as the scene holds it: text, name and manager wired, plus field/value pairs.</summary>
    T Item<T>(string name, params object[] fields) where T : MenuItem
    {
        var g = Make(name);
        // The object is inactive so the entry does not start until Open switches it on, after all
        // its fields are in place.
        g.SetActive(false);
        var item = g.AddComponent<T>();
        Host.Set(item, "_text", g.AddComponent<Text>());
        Host.Set(item, "_name", name);
        Host.Set(item, "_menuManager", _menu);
        // Extra arguments come as name and value pairs, so the list needs an even length; for
        // example, ("_steps", 4) sets _steps to 4.
        for (int i = 0; i < fields.Length; i += 2) Host.Set(item, (string)fields[i], fields[i + 1]);
        // Recorded so that Open can start every entry, whether it sits at the top level or in a
        // submenu.
        _items.Add(item);
        return item;
    }

    /// <summary>
    /// Builds one entry of each settings kind with the fields that kind reads. Any kind not listed
    /// becomes a website entry.
    /// </summary>
    MenuItem Option(string kind) => kind switch
    {
        "AltFire" => Item<AltFireMenuItem>(kind),
        "Camera" => Item<CameraPriorityMenuItem>(kind, "_indicator", "O", "_steps", 4),
        "Corpse" => Item<CorpseMenuItem>(kind),
        "Grid" => Item<GridMenuItem>(kind),
        "Shake" => Item<ShakeMenuItem>(kind),
        "Decals" => Item<PrefMenuItem>(kind, "_preference", Preference.Decals),
        "Tutorials" => Item<PrefMenuItem>(kind, "_preference", Preference.Tutorials),
        "Volume" => Item<SoundVolumeMenuItem>("SFX", "_steps", 10, "_maxVolume", -5f, "m_AudioMixer", _mixer,
            "_channelName", "SFXVolume", "_volumeRamp", AnimationCurve.Linear(0, 0, 1, 1)),
        "Arena" => Item<ArenaMenuItem>(kind, "_arenaNames", new[] { "Pit", "Tower" }),
        "Resolution" => Item<ResolutionMenuItem>(kind),
        "Load" => Item<LoadSceneMenuItem>(kind, "_sceneName", "Marmalade Endless"),
        "Exit" => Item<ExitMenuItem>(kind),
        _ => Item<OpenWebsiteMenuItem>(kind, "_siteName", "https://example.org"),
    };

    /// <summary>Scene load: every entry starts once and is hidden, then the menu opens on its top level.</summary>
    void Open(params MenuItem[] top)
    {
        foreach (var i in _items) i.gameObject.SetActive(true);
        // One frame with all entries active runs their start-up, which is where they read and show
        // saved values.
        Host.Step();
        // Entries are hidden again so that only the top level, shown by the menu itself, is
        // visible when it opens.
        foreach (var i in _items) i.gameObject.SetActive(false);
        Host.Set(_menu, "_topLevelMainMenuItems", top);
        _menu.gameObject.SetActive(true);
        Host.Step();
    }

    static string Label(Component c) => c.GetComponent<Text>().text;
    static bool IsLit(MenuItem i) => i.GetComponent<Text>().color == Lit;
    /// <summary>
    /// The trailing frame at zero lets the menu see the stick return to rest, so a following push
    /// counts as a new move.
    /// </summary>
    static void Push(string axis, float v, int frames = 1) { Input.SetAxis(axis, v); Host.Steps(frames); Input.SetAxis(axis, 0); Host.Step(); }
    static void Press(string button) { Input.PressButton(button); Host.Step(); Input.ReleaseButton(button); Host.Step(); }
    static void Key(params KeyCode[] keys) { foreach (var k in keys) Input.PressKey(k); Host.Step(); foreach (var k in keys) Input.ReleaseKey(k); Host.Step(); }

    [Fact]
    public void J25_MenuNavigation()
    {
        var sub = Item<MenuItem>("Sub");
        var back = Item<MenuItem>("Back", "_backButton", true);
        var play = Item<MenuItem>("Play");
        var options = Item<MenuItem>("Options", "_subMenuItems", new MenuItem[] { sub, back });
        var quit = Item<MenuItem>("Quit");
        Open(play, options, quit);
        // Opening the menu lights the first entry and stops game time.
        Assert.True(IsLit(play) && !IsLit(options) && _menu.Active && Time.timeScale == 0);

        // A value of -1 on the vertical axis moves down the list.
        Push("Vertical", -1);
        Assert.True(IsLit(options) && !IsLit(play));
        Press("Select");
        // Select on an entry with a submenu hides the top level, shows the submenu's entries and
        // lights the first one.
        Assert.True(sub.gameObject.activeSelf && IsLit(sub) && !play.gameObject.activeSelf);
        Push("Vertical", -1);
        // Moves down to Back, then Return chooses it, returning to the parent list with Options
        // still lit.
        Key(KeyCode.Return);
        Assert.True(options.gameObject.activeSelf && IsLit(options) && !sub.gameObject.activeSelf);
        Press("Select");
        Press("Back");
        // The Back button does the same from inside the submenu. Game time stays stopped because
        // the menu is still open.
        Assert.True(play.gameObject.activeSelf && IsLit(options) && !back.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void J25_HeldStickMovesOnce_AndWrapsBothWays()
    {
        var a = Item<MenuItem>("A"); var b = Item<MenuItem>("B"); var c = Item<MenuItem>("C");
        Open(a, b, c);
        // Six frames of holding the stick still move only one entry, from A to B.
        Push("Vertical", -1, frames: 6);
        Assert.True(IsLit(b) && !IsLit(c));
        // +1 on the right stick moves up just like the left stick, from B to A. Then +1 wraps from
        // A to the last entry, C, and -1 from C wraps back to A.
        Push("RVertical", 1);
        Push("Vertical", 1);
        Assert.True(IsLit(c) && !IsLit(a));
        Push("Vertical", -1);
        Assert.True(IsLit(a));
    }

    [Fact]
    public void J25_BackAtTopDoesNothing_TurnOffRestoresSavedTime()
    {
        var a = Item<MenuItem>("A"); var b = Item<MenuItem>("B");
        Open(a, b);
        // At the top level Back has nowhere to go: A stays lit and the list stays shown.
        Press("Back");
        Assert.True(IsLit(a) && b.gameObject.activeSelf);
        // TurnOffMenu restores the time scale saved under this key, here 1.
        PlayerPrefs.SetFloat("timescale", 1);
        _menu.TurnOffMenu();
        Host.Step();
        Assert.True(!_menu.Active && !a.gameObject.activeSelf && Time.timeScale == 1);
    }

    /// <summary>
    /// Each row starts fresh, pushes right once, then checks the saved integer and the label.
    /// Corpse at 1 shows None, the setting the enemy tests show leaving no corpse.
    /// </summary>
    [Theory]
    [InlineData("AltFire", "alt_fire", 1, "< Grenade >")]
    [InlineData("Camera", "camera_priority", 1, "Arena-O---Player")]
    [InlineData("Corpse", "corpse", 1, "< None >")]
    [InlineData("Grid", "background", 1, "< Black - No Grid >")]
    [InlineData("Shake", "shake_amount", 3, "< Too Much >")]
    [InlineData("Decals", "pref_decals", 0, "< Off >")]
    [InlineData("Volume", "SFX_volume", 9, "---------9-")]
    public void J26_OptionItems(string kind, string key, int saved, string shown)
    {
        var item = Option(kind);
        Open(item);
        Push("Horizontal", 1);
        Assert.Equal(saved, PlayerPrefs.GetInt(key, -1));
        Assert.Equal(shown, Label(item));
        if (kind == "Decals") Assert.False(PrefMenuItem.GetPref(Preference.Decals));
        // -12.5 equals -80 + 0.9 × 75, which is nine of ten steps along the linear ramp between
        // -80 and the -5 maximum.
        if (kind == "Volume") Assert.Equal(-12.5f, _mixer.Floats["SFXVolume"], 3);
    }

    [Fact]
    public void J26_ArenaTogglesOnSelect_ResolutionAppliesOnSelect()
    {
        var arena = Option("Arena"); var res = Option("Resolution");
        Open(arena, res);
        Assert.Equal("< Pit - On >", Label(arena));
        Push("Horizontal", 1);
        // Moving sideways only browses the arena names; nothing is saved until Select.
        Assert.False(PlayerPrefs.HasKey("arena_Tower"));
        Press("Select");
        // Select toggles the shown arena, here Tower from On to Off, and saves 0 under its key.
        Assert.Equal(0, PlayerPrefs.GetInt(ArenaMenuItem.PrefName("Tower"), 1));
        Assert.Equal("< Tower - Off >", Label(arena));

        Push("Vertical", -1);
        Assert.Equal("< Fullscreen >", Label(res));
        Push("Horizontal", 1); Push("Horizontal", 1);
        // Two steps right from Fullscreen reach 1440 x 810, but the choice is only shown. No
        // resolution key is saved and the screen stays 1920 wide until Select.
        Assert.Equal("< 1440 x 810 >", Label(res));
        Assert.True(!PlayerPrefs.HasKey("res_x") && Screen.width == 1920);
        Press("Select");
        Assert.Equal((1440, 810, 1440, 810, FullScreenMode.Windowed),
            (PlayerPrefs.GetInt("res_x"), PlayerPrefs.GetInt("res_y"), Screen.width, Screen.height, Screen.fullScreenMode));
    }

    /// <summary>
    /// One push left takes AltFire to 2 and Corpse to 3, where one push right gave 1, so those
    /// lists wrap. Camera stays at 0. Volume stops at 10 after three pushes right, with the mixer
    /// at its -5 maximum.
    /// </summary>
    [Theory]
    [InlineData("AltFire", -1, 1, "alt_fire", 2, "< Explosion >")]
    [InlineData("Corpse", -1, 1, "corpse", 3, "< Reduced >")]
    [InlineData("Camera", -1, 1, "camera_priority", 0, "ArenaO----Player")]
    [InlineData("Volume", 1, 3, "SFX_volume", 10, "----------10")]
    public void J26_ValueListWrapsOrStopsAtItsEnds(string kind, int dir, int pushes, string key, int saved, string shown)
    {
        var item = Option(kind);
        Open(item);
        for (int i = 0; i < pushes; i++) Push("Horizontal", dir);
        Assert.Equal(saved, PlayerPrefs.GetInt(key, -1));
        Assert.Equal(shown, Label(item));
        if (kind == "Volume") Assert.Equal(-5f, _mixer.Floats["SFXVolume"]);
    }

    [Fact]
    public void J26_HeldStickChangesOnce_TutorialsResetsCounts()
    {
        var decals = Option("Decals"); var tutorials = Option("Tutorials");
        Open(decals, tutorials);
        // Holding the right stick for six frames changes Decals once, from On to Off.
        Push("RHorizontal", 1, frames: 6);
        Assert.Equal("< Off >", Label(decals));
        // A nonzero tutorial count, which turning tutorials off should clear.
        PlayerPrefs.SetInt("Tutorial_Movement", 3);
        Push("Vertical", -1);
        // Moving down to Tutorials and pushing left once turns tutorials off, which resets the
        // count to 0.
        Push("Horizontal", -1);
        Assert.False(PrefMenuItem.GetPref(Preference.Tutorials));
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial_Movement", -1));
    }

    [Theory]
    [InlineData("Load")]
    [InlineData("Exit")]
    [InlineData("Website")]
    public void J27_MenuItemActions(string kind)
    {
        var item = Option(kind);
        Open(item);
        Press("Select");
        switch (kind)
        {
            // Select loads the named scene, and the entry's label changes to LOADING.
            case "Load": Assert.Equal(("Marmalade Endless", "LOADING"), (SceneManager.GetActiveScene().name, Label(item))); break;
            case "Exit": Assert.True(Application.QuitRequested); break;
            default: Assert.Equal(new[] { "https://example.org" }, Application.OpenedUrls); break;
        }
    }

    [Fact]
    public void J27_ButtonActions()
    {
        var g = Make("Buttons");
        var off = Make("Off"); var on = Make("On"); on.SetActive(false);
        // Host.Set returns the component it was given, so the click can be chained onto the setup.
        Host.Set(g.AddComponent<MenuSetOnOff>(), "toTurnOff", new[] { off }).OnClick();
        Host.Set(g.AddComponent<MenuSetOnOff>(), "toTurnOn", new[] { on }).OnClick();
        Assert.True(!off.activeSelf && on.activeSelf);
        g.AddComponent<MenuQuit>().OnQuitClicked();
        Host.Set(g.AddComponent<MenuOpenLink>(), "m_URL", "https://example.org").OpenLink();
        Assert.True(Application.QuitRequested && Application.OpenedUrls.Contains("https://example.org"));
        Time.timeScale = 0;
        // Restarting a level sets the time scale back to 1.
        g.AddComponent<MenuRestartLevel>().OnClick();
        Assert.Equal(1, Time.timeScale);
        // Time is stopped again, so the 1 seen after the next frame comes from these start-up
        // components.
        Time.timeScale = 0;
        g.AddComponent<MenuStartUp>();
        Host.Set(g.AddComponent<DevLoadScene>(), "m_LevelName", "DevRoom");
        Host.Step();
        Assert.Equal(1, Time.timeScale);
        Press("Positive");
        Host.Set(g.AddComponent<MenuLoadScene>(), "m_LevelName", "EndlessMenu").LoadLevel();
        // DevRoom, the dev loader's scene, is loaded before the explicit LoadLevel call, so it
        // comes first in the load-order list.
        Assert.Equal(new[] { "DevRoom", "EndlessMenu" }, SceneManager.Loaded);
    }

    [Fact]
    public void J27_AsyncLoadShowsItsBar_AndStartsOnce()
    {
        var bar = Make("Bar"); bar.SetActive(false);
        var image = bar.AddComponent<Image>(); image.fillAmount = 0;
        var load = Make("Load").AddComponent<MenuLoadScene>();
        Host.Set(load, "m_LevelName", "EndlessMenu");
        Host.Set(load, "m_LoadingBarObject", bar);
        Host.Set(load, "m_LoadingBarImage", image);
        load.LoadLevel();
        // The second call adds no second load, as the single recorded scene shows.
        load.LoadLevel();
        Host.Step();
        // One frame shows the bar and fills it to 1.
        Assert.True(bar.activeSelf && image.fillAmount == 1);
        Assert.Single(SceneManager.Loaded);
    }

    /// <summary>
    /// Builds the preferences menu inactive and wires its five texts, character sprites, mixer and
    /// linear volume curve. It then activates the menu, so it starts with all of these in place.
    /// </summary>
    MenuPlayerPrefs PlayerPrefsMenu(out Text[] texts, out SpriteRenderer model, out Sprite[] sprites)
    {
        var g = Make("Prefs"); g.SetActive(false);
        var menu = g.AddComponent<MenuPlayerPrefs>();
        g.AddComponent<AudioSource>();
        texts = new Text[5];
        string[] fields = { "mShakeIntensityText", "mArenaText", "m_MusicText", "m_SFXText", "mNeonText" };
        for (int i = 0; i < 5; i++) Host.Set(menu, fields[i], texts[i] = Make(fields[i]).AddComponent<Text>());
        Host.Set(menu, "mCharacterModelSprite", model = Make("Model").AddComponent<SpriteRenderer>());
        // The order matters: the character read from preferences picks an index into this array.
        Host.Set(menu, "mCharacterSprites", sprites = new[] { new Sprite("E"), new Sprite("M"), new Sprite("P"), new Sprite("B") });
        Host.Set(menu, "m_AudioMixer", _mixer);
        Host.Set(menu, "mVolumeResponseCurve", AnimationCurve.Linear(0, 0, 1, 1));
        g.SetActive(true);
        return menu;
    }

    [Fact]
    public void J28_PlayerPrefsSeeded_SongToggled()
    {
        PlayerPrefsMenu(out var texts, out var model, out var sprites);
        var g = Make("Song"); g.SetActive(false);
        var song = g.AddComponent<MusicDTO>(); song.SongName = "Jam"; song.ArtistName = "Band";
        var toggle = g.AddComponent<MenuToggleSong>();
        var audio = g.AddComponent<AudioSource>();
        Text button = Make("Button").AddComponent<Text>(), label = Make("Label").AddComponent<Text>();
        var offClip = new AudioClip("off", 1);
        foreach (var (f, v) in new (string, object)[] { ("m_Song", song), ("m_ButtonText", button), ("m_LabelText", label),
            ("m_OnColor", Lit), ("m_OffColor", Idle), ("m_OffSFX", offClip) }) Host.Set(toggle, f, v);
        g.SetActive(true);
        Host.Step();
        // With no saved preferences, the menu writes defaults and shows them: these texts, the
        // character Explodo and both volumes at 10.
        Assert.Equal(new[] { "Full", "Random", "Max", "Max", "Nope" }, System.Array.ConvertAll(texts, t => t.text));
        Assert.Equal(("Explodo", 10, 10), (PlayerPrefs.GetString("Character"), PlayerPrefs.GetInt("MusicVolume"), PlayerPrefs.GetInt("SFXVolume")));
        Assert.Same(sprites[0], model.sprite);
        // Volume 10 is the top of the linear curve, which puts the mixer at 0.
        Assert.Equal(0f, _mixer.Floats["MusicVolume"]);
        // The song entry shows the artist, then the song name, reads On, and saves 1 under the
        // song's name.
        Assert.Equal(("Band - Jam", "On", 1), (label.text, button.text, PlayerPrefs.GetInt("Jam")));

        toggle.ToggleSong();
        // Toggling saves 0, shows Off, gives the label the off colour and plays the off clip.
        Assert.Equal(("Off", 0, Idle), (button.text, PlayerPrefs.GetInt("Jam"), label.color));
        Assert.Same(offClip, audio.PlayedOneShots[0]);
    }

    [Fact]
    public void J28_SavedPrefsKept_UnknownCharacterThrows()
    {
        PlayerPrefs.SetString("Character", "Penny");
        PlayerPrefs.SetInt("MusicVolume", 5);
        PlayerPrefs.SetInt("SFXVolume", 0);
        PlayerPrefsMenu(out var texts, out var model, out var sprites);
        Host.Step();
        Assert.Equal(("5", "Off"), (texts[2].text, texts[3].text));
        // These values fit a linear map from -80 at 0 to 0 at 10: music 5 gives -80 + 0.5 × 80 =
        // -40, and SFX 0 gives -80 and shows Off.
        Assert.Equal((-40f, -80f), (_mixer.Floats["MusicVolume"], _mixer.Floats["SFXVolume"]));
        // Penny picks the third sprite.
        Assert.Same(sprites[2], model.sprite);

        // A new scene, so the second preferences menu starts alone.
        Host.NewScene();
        PlayerPrefs.SetString("Character", "Nobody");
        PlayerPrefsMenu(out _, out _, out _);
        // An unrecognised character name makes the start-up frame throw KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => Host.Step());
    }

    GlobalVars Globals(out PlayerVariation[] chars)
    {
        var g = Make("Globals"); g.SetActive(false);
        var globals = g.AddComponent<GlobalVars>();
        string[] names = { "m_Explodo", "m_Penny", "m_Manwell", "m_Brutine" };
        chars = new PlayerVariation[4];
        for (int i = 0; i < 4; i++)
        {
            Host.Set(globals, names[i], chars[i] = Make(names[i]).AddComponent<PlayerVariation>());
            // Each character gets a distinct multiplier from 1 to 4, so the chosen one can also be
            // told apart by this value.
            chars[i].m_FrenzyIntervalMult = i + 1;
        }
        g.SetActive(true);
        return globals;
    }

    [Fact]
    public void J29_SettingsAndGlobals()
    {
        var globals = Globals(out var chars);
        var g = Make("Settings");
        var settings = g.AddComponent<Settings>();
        settings.KeyboardConfirmUI = new Sprite("Key");
        g.AddComponent<DevCharSwap>();
        Host.Set(g.AddComponent<SettingsDev>(), "_gameMode", GameMode.ROGUELITE);
        Host.Step();
        // The dev settings component set roguelite mode on its first frame, and the static flags
        // report it.
        Assert.True(Settings.Roguelite && !Settings.Endless);

        Press("SelectKeyboard");
        Assert.Equal(ControlType.KEYBOARD, Settings.CurrentControlType);
        // With the keyboard chosen, the confirm sprite is the keyboard one.
        Assert.Same(settings.KeyboardConfirmUI, settings.GetConfirmSprite());
        Press("SelectXbox");
        Assert.Equal(ControlType.XBOX, Settings.CurrentControlType);

        // Key 3 picks the third character, at index 2. With start-game off, no scene is loaded.
        Key(KeyCode.Alpha3);
        Assert.Same(chars[2], globals.GetCharacter());
        Assert.Equal(3, globals.GetCharacter().m_FrenzyIntervalMult);
        Assert.Empty(SceneManager.Loaded);

        // Q alone is not enough; quitting needs Q and U together.
        Key(KeyCode.Q);
        Assert.False(Application.QuitRequested);
        Key(KeyCode.Q, KeyCode.U);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void J29_KeyboardWinsBothHeld_LowestHotkeyWins_StartGameLoads()
    {
        var globals = Globals(out var chars);
        Assert.Same(chars[0], globals.GetCharacter());
        var g = Make("Settings");
        g.AddComponent<Settings>();
        Host.Set(g.AddComponent<DevCharSwap>(), "m_StartGame", true);
        // Both control buttons are held in the same frame, and the keyboard is the one that takes
        // effect.
        Input.PressButton("SelectXbox"); Input.PressButton("SelectKeyboard");
        // Keys 4 and 2 pressed in one frame pick character 2, at index 1, the lower hotkey.
        Key(KeyCode.Alpha4, KeyCode.Alpha2);
        Assert.Equal(ControlType.KEYBOARD, Settings.CurrentControlType);
        Assert.Same(chars[1], globals.GetCharacter());
        // With m_StartGame set, picking a character loads this scene.
        Assert.Equal(new[] { "HedgeMaze0CS" }, SceneManager.Loaded);
    }
}
