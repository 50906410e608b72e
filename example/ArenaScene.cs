// The host's part of one Endless arena, built in code from the project's own classes: what the
// engine would load from the scene and prefab files. Build() starts a fresh scene and steps nothing:
// prefs set between Build() and the first Host.Step() are read by the scripts' Start.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>The parts of a built arena a test or the example reads or drives.</summary>
public class Arena
{
    // Layers.
    public const int PlayerLayer = 8, EnemyLayer = 9, WallLayer = 10, PlayerProjectileLayer = 11,
        EnemyProjectileLayer = 12, BloodBagLayer = 13, UpgradeLayer = 14, PickupLayer = 15;

    /// <summary>Inside of the walls: x in [-HalfWidth, HalfWidth], y in [-HalfHeight, HalfHeight].</summary>
    public const float HalfWidth = 15, HalfHeight = 9, WallThickness = 10;
    /// <summary>
    /// Build sets this to Vector3.zero and passes the same value to GameManager twice: as the
    /// ArenaData StartingPosition and as _startingPos.
    /// </summary>
    public Vector3 StartingPosition;

    // The player craft: root (Gravity, Aim), Hitbox child (PlayerHealth, collider), weapons.
    public GameObject Player;
    public Gravity Gravity;
    public Aim Aim;
    public PlayerHealth PlayerHealth;
    /// <summary>
    /// Both fields hold RegularPlayerWeapon components. GrenadeWeapon differs from RegularWeapon in
    /// its projectile (GrenadePrefab instead of PlayerBulletPrefab), its force (10 instead of 18),
    /// its kick-back and its sound type.
    /// </summary>
    public RegularPlayerWeapon RegularWeapon, GrenadeWeapon;
    public ScatterPlayerWeapon ScatterWeapon;
    public RadiusPlayerWeapon RadiusWeapon;
    /// <summary>
    /// Each origin is a child placed 0.6 units from the player root and turned so its local up
    /// points outward: Right at -90°, Left at 90°, Down at 180°, Up unturned. Aim receives all
    /// four. The three projectile weapons all use ProjOriginRight as their origin.
    /// </summary>
    public Transform ProjOriginRight, ProjOriginUp, ProjOriginLeft, ProjOriginDown;
    public Animator PlayerAnim;
    /// <summary>
    /// Three root objects, not children of the player, handed to Aim as m_DashGhosts.
    /// </summary>
    public DashGhost[] DashGhosts;

    // Managers and singletons.
    public PublicVars PublicVars;
    /// <summary>
    /// Lives on the same "GlobalVars" object as Settings. All four of its character slots point at
    /// one PlayerVariation.
    /// </summary>
    public GlobalVars GlobalVars;
    public Settings Settings;
    public GameManager GameManager;
    public AchievementManager AchievementManager;
    public ScoreManager ScoreManager;
    public ScorePopup Popup;
    public ProjectilePool ProjectilePool;
    public BulletSeqPreloader BulletSeqPreloader;
    public EndlessWave EndlessWave;
    public AStarGrid Grid;
    public FlowField FlowField;
    public PathFinding PathFinding;
    public CameraFollow CameraFollow;
    public Camera Camera;
    public SFX SFX;
    public TutorialManager TutorialManager;
    public MusicManager MusicManager;
    /// <summary>
    /// A new AudioMixer named "Music", passed to MusicManager as m_Music. Music is false only
    /// disables MusicManager, so the mixer is still there to take the cuts.
    /// </summary>
    public AudioMixer Mixer;
    public LeaderboardUI LeaderboardUI;
    public LeaderboardManager LeaderboardManager;
    public SteamManager SteamManager;
    public PostProcessingRuntime PostProcessing;
    public EnemiesKilledDisplay EnemiesKilledDisplay;
    public EnemyCounter EnemyCounter;

    // Scene objects GameManager switches.
    public GameObject ArenaObject, MiniHUD, EscapeIndicator, LeaderboardObject;
    /// <summary>
    /// Decals are children of ArenaObject at (-6, 4) and (7, -3). BackgroundGrids are five inactive
    /// roots whose order GameManager reads by index: 0 BlackLight, 1 BlackNo, 2 BlueLight, 3
    /// BlueDark, 4 BlueNo.
    /// </summary>
    public GameObject[] Decals, BackgroundGrids;

    // HUD.
    public Text ScoreText, MultiText, TimerText, BleedTimeText, EnemyCountText, EscapeText, TutorialAnchorText,
        LeaderboardTitle, LeaderboardInstructions;
    /// <summary>
    /// Ten entries each, all children of the inactive LeaderboardPanel, so none shows until that
    /// panel is switched on.
    /// </summary>
    public Text[] LeaderboardRanks, LeaderboardScores, LeaderboardNames;
    public Image MultiBar, DangerBar, OverHeatBar;
    public GameObject DangerBarBG, BleedPopup, OverHeatBackground, ExhaustedPopup;
    /// <summary>
    /// The icon counts match Aim's setup: six for m_MaxAmmo 6, four for m_MaxSecondaryAmmo 4, and
    /// three for m_TeleportCharges 3. Keep the counts and the maxima in step when either one
    /// changes.
    /// </summary>
    public GameObject[] UIBullets, UIBulletsSecondary, MiniUIBullets, MiniUIBulletsSecondary, TeleChargeIcons, MiniTeleChargeIcons;
    public Animator BulletSlideAnim, BulletSlideSecondaryAnim;
    /// <summary>
    /// Three shell animators per ammo type, each on an object that starts inactive.
    /// </summary>
    public Animator[] BulletShells, BulletShellsSecondary;

    // Prefabs (assets: Instantiate them).
    public GameObject EnemyPrefab, BossPrefab, BloodBagPrefab, PlayerBulletPrefab, GrenadePrefab;
    /// <summary>
    /// One prefab per UpgradeType (FireRate, DashDistance, BulletChance). The same array is the
    /// boss's drop list.
    /// </summary>
    public GameObject[] UpgradePrefabs;
    /// <summary>
    /// These are prefabs: EndlessWave receives them as its spawner lists, not as scene objects.
    /// </summary>
    public ThingSpawner EnemySpawnerPrefab, BossSpawnerPrefab, NiceSpawnerPrefab;

    /// <summary>
    /// ORs one bit per layer index, so Mask(8, 10) gives 256 | 1024 = 1280, and Mask() gives 0 (no
    /// layers). C# masks an int shift count to its low five bits, so indices must stay within
    /// 0..31: a 32 would set bit 0.
    /// </summary>
    public static LayerMask Mask(params int[] layers) { int m = 0; foreach (int l in layers) m |= 1 << l; return m; }
    /// <summary>
    /// Built from the layer constants when the class first loads: Walls = 1 &lt;&lt; 10 = 1024 and
    /// Enemies = 1 &lt;&lt; 9 = 512.
    /// </summary>
    public static readonly LayerMask Walls = Mask(WallLayer), Enemies = Mask(EnemyLayer);

    // Read-outs of the player's private run state.
    public int Ammo => Host.Get<int>(Aim, "m_CurrentAmmo");
    /// <summary>
    /// Each read goes through Host.Get with the private field's name as a string, so the compiler
    /// does not catch a rename in Aim. The mismatch shows only when the property is read.
    /// </summary>
    public int SecondaryAmmo => Host.Get<int>(Aim, "m_CurrentSecondaryAmmo");
    public int TeleCharges => Host.Get<int>(Aim, "m_CurrentTeleCharges");
    /// <summary>Live enemies (EnemyHealth objects in the scene).</summary>
    public int EnemiesAlive => UnityEngine.Object.FindObjectsOfType<EnemyHealth>().Length;
}

/// <summary>
/// Holds Build and its private builders. As a static non-generic class it can also declare the With
/// extension that Build's setup chains rely on.
/// </summary>
public static class ArenaScene
{
    /// <summary>
    /// Builds the arena into a fresh scene (Host.NewScene). waves: EndlessWave spawns enemies and
    /// blood bags (false: it is there, as enemy deaths report to it, but its first spawns never come).
    /// music: MusicManager runs, scheduling songs and queueing bosses (false: present but disabled,
    /// so the mixer still takes the cuts).
    /// </summary>
    public static Arena Build(bool waves = true, bool music = true)
    {
        // The scene comes first, so every Obj and Prefab call below creates into the fresh scene.
        Host.NewScene("Marmalade Endless");
        // Statics a fresh process starts with.
        Settings.Mode = GameMode.ENDLESS;
        Settings.CurrentControlType = ControlType.XBOX;
        Settings.BuildChannel = Settings.DistributionChannel.Steam;
        MusicManager.Section = MusicManager.MusicSection.Intro;


        // The Arena object is filled in field by field as each part is built. Build returns it
        // before anything is stepped.
        var a = new Arena { StartingPosition = Vector3.zero };
        // The player mask is 1 << 8 = 256. It serves as the actor layers of every enemy bullet in
        // the projectile pool.
        LayerMask walls = Arena.Walls, enemies = Arena.Enemies, player = Arena.Mask(Arena.PlayerLayer);

        // ---- prefabs ----
        GameObject effect = Prefab("Effect");                         // hurt spawns and explosions: gone when their particles end
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<DeleteParticlesOnEnd>();
        // EnemyHealth receives the splatter and corpse prefabs as its blood splatters and corpse.
        // Only the corpse carries a CorpseClearer.
        GameObject splatter = Prefab("Splatter"); splatter.AddComponent<SpriteRenderer>().sprite = new Sprite("splatter");
        GameObject corpse = Prefab("Corpse"); corpse.AddComponent<SpriteRenderer>().sprite = new Sprite("corpse"); corpse.AddComponent<CorpseClearer>();

        // Player shots pass speed 0 where enemy bullets pass 6, and each weapon supplies a force
        // instead (18 for the gun, 10 for the grenade launcher). Both shots hit the enemy layer
        // and spawn the shared effect prefab.
        a.PlayerBulletPrefab = Bullet("PlayerBullet", Projectile.ProjTypes.player, true, 0, 1, Arena.PlayerProjectileLayer, enemies, effect);
        a.GrenadePrefab = Bullet("Grenade", Projectile.ProjTypes.player, true, 0, 2, Arena.PlayerProjectileLayer, enemies, effect);
        // Set on the grenade's Projectile after Bullet has built it. Only the grenade explodes
        // (radius 2.5), and every other setting stays the same as PlayerBullet's.
        a.GrenadePrefab.GetComponent<Projectile>().With("m_Explode", true).With("m_ExplosionRadius", 2.5f);

        // Each upgrade sits on UpgradeLayer (14), the layer Aim's m_UpgradeLayers mask picks out.
        // Its collider radius is 0.4.
        a.UpgradePrefabs = new[] { UpgradeType.FireRate, UpgradeType.DashDistance, UpgradeType.BulletChance }.Select(t =>
        {
            GameObject u = Prefab("Upgrade " + t, Arena.UpgradeLayer);
            u.AddComponent<SpriteRenderer>().sprite = new Sprite("upgrade");
            u.AddComponent<CircleCollider2D>().radius = 0.4f;
            u.AddComponent<Upgrade>().With("_type", t);
            return u;
        }).ToArray();

        // Walker arguments: health 3, score 10, multiplier worth 1, speed 3, reach 1.5, no drops.
        // The boss has 12, 100, 2, 1.5 and 2.5, and drops the upgrade prefabs.
        a.EnemyPrefab = Enemy("Walker", 3, 10, 1, 3f, 1.5f, false, null, effect, splatter, corpse, walls);
        a.BossPrefab = Enemy("Boss", 12, 100, 2, 1.5f, 2.5f, true, a.UpgradePrefabs, effect, splatter, corpse, walls);

        // The blood bag sits on BloodBagLayer (13), which Aim's m_BloodBagLayers mask matches.
        a.BloodBagPrefab = Prefab("BloodBag", Arena.BloodBagLayer);
        a.BloodBagPrefab.AddComponent<SpriteRenderer>().sprite = new Sprite("bloodbag");
        a.BloodBagPrefab.AddComponent<AudioSource>();
        a.BloodBagPrefab.AddComponent<CircleCollider2D>().radius = 0.4f;
        // The Animator is added inside the same chain, and AddComponent returns it, so the bag's
        // "anim" is its own Animator.
        a.BloodBagPrefab.AddComponent<BloodBag>().With("m_TriggerDistance", 1f).With("m_CollectSFX", Clip("bloodbag"))
            .With("anim", a.BloodBagPrefab.AddComponent<Animator>());

        // Per spawner: a walker costs 1 credit with a 1.5 s delay, a boss 5 credits with 2 s, and
        // a blood bag 0 credits with 1 s.
        a.EnemySpawnerPrefab = Spawner("EnemySpawner", a.EnemyPrefab, 1, 1.5f);
        a.BossSpawnerPrefab = Spawner("BossSpawner", a.BossPrefab, 5, 2f);
        a.NiceSpawnerPrefab = Spawner("BloodBagSpawner", a.BloodBagPrefab, 0, 1f);

        // ---- globals ----
        GameObject globals = Obj("GlobalVars");
        a.Settings = globals.AddComponent<Settings>();
        a.GlobalVars = globals.AddComponent<GlobalVars>();
        // One PlayerVariation fills all four character slots. Whichever character is chosen
        // therefore gets a frenzy interval multiplier of 0.5 and an empty
        // AnimatorOverrideController.
        PlayerVariation character = Obj("Explodo", globals.transform).AddComponent<PlayerVariation>();
        character.m_FrenzyIntervalMult = 0.5f;
        character.m_AnimatorOverride = new AnimatorOverrideController();
        a.GlobalVars.With("m_Explodo", character).With("m_Penny", character).With("m_Manwell", character).With("m_Brutine", character);
        a.SteamManager = Obj("SteamManager").AddComponent<SteamManager>();
        a.PostProcessing = Obj("PostProcessing").AddComponent<PostProcessingRuntime>();

        // ---- the arena: walls, decals, path grid ----
        a.ArenaObject = Obj("Arena Pit", active: false);
        // Thick walls (Arena.WallThickness): the dash takes the first free spot up to 1.125 dash lengths ahead, so a thin wall is dashed through.
        float t = Arena.WallThickness, wide = 2 * (Arena.HalfWidth + t), high = 2 * (Arena.HalfHeight + t);
        // With t = 10, the left wall's centre is at x = -15 - 5 = -20 and its size is 10 × 38
        // (high = 2 × (9 + 10)), so its inner face lies exactly on x = -15. The top and bottom
        // walls are 50 wide (2 × (15 + 10)), which covers the corners.
        Wall(a.ArenaObject, new Vector2(-Arena.HalfWidth - t / 2, 0), new Vector2(t, high));
        Wall(a.ArenaObject, new Vector2(Arena.HalfWidth + t / 2, 0), new Vector2(t, high));
        Wall(a.ArenaObject, new Vector2(0, Arena.HalfHeight + t / 2), new Vector2(wide, t));
        Wall(a.ArenaObject, new Vector2(0, -Arena.HalfHeight - t / 2), new Vector2(wide, t));
        a.Decals = new[] { new Vector3(-6, 4), new Vector3(7, -3) }.Select(p =>
        {
            GameObject d = Obj("Decal", a.ArenaObject.transform, p);
            d.AddComponent<SpriteRenderer>().sprite = new Sprite("decal");
            return d;
        }).ToArray();

        // PathGrid carries AStarGrid, PathFinding and FlowField. GameManager receives it as
        // _gridObject, and CameraFollow receives the AStarGrid as _grid.
        GameObject grid = Obj("PathGrid");
        a.Grid = grid.AddComponent<AStarGrid>().With("m_WallMask", walls).With("m_NodeRadius", 0.5f)
            .With("indicator", Obj("GridIndicator", grid.transform)).With("m_TickRate", 0.25f);
        a.PathFinding = grid.AddComponent<PathFinding>();
        // The flow field has no target yet. It gets the player transform once the player has been
        // built.
        a.FlowField = grid.AddComponent<FlowField>().With("m_TickRate", 0.25f);

        // ---- HUD ----
        GameObject hud = Obj("HUD");
        // MiniHUD is a child of HUD, and the Mini* icon arrays below are parented to it rather
        // than to the HUD root.
        a.MiniHUD = Obj("MiniHUD", hud.transform);
        a.ScoreText = UIText("ScoreText", hud, "0");
        a.MultiText = UIText("MultiText", hud, "x1");
        a.TimerText = UIText("TimerText", hud, "00:00:00");
        a.MultiBar = Obj("MultiBar", hud.transform).AddComponent<Image>();
        // Both fill bars start empty (0).
        a.MultiBar.fillAmount = 0;
        a.UIBullets = Icons("Bullet", hud, 6);
        a.UIBulletsSecondary = Icons("SpecialBullet", hud, 4);
        a.MiniUIBullets = Icons("MiniBullet", a.MiniHUD, 6);
        a.MiniUIBulletsSecondary = Icons("MiniSpecialBullet", a.MiniHUD, 4);
        a.TeleChargeIcons = Icons("DashCharge", hud, 3);
        a.MiniTeleChargeIcons = Icons("MiniDashCharge", a.MiniHUD, 3);
        a.BulletSlideAnim = Obj("BulletSlide", hud.transform).AddComponent<Animator>();
        a.BulletSlideSecondaryAnim = Obj("SpecialBulletSlide", hud.transform).AddComponent<Animator>();
        // The shells start inactive, one animator per shell object.
        a.BulletShells = Enumerable.Range(0, 3).Select(i => Obj("Shell " + i, hud.transform, active: false).AddComponent<Animator>()).ToArray();
        a.BulletShellsSecondary = Enumerable.Range(0, 3).Select(i => Obj("SpecialShell " + i, hud.transform, active: false).AddComponent<Animator>()).ToArray();
        a.OverHeatBackground = Obj("OverHeatBackground", hud.transform, active: false);
        a.OverHeatBar = Obj("OverHeatBar", hud.transform).AddComponent<Image>();
        a.OverHeatBar.fillAmount = 0;
        a.ExhaustedPopup = Obj("ExhaustedPopup", hud.transform, active: false);
        a.DangerBarBG = Obj("DangerBarBG", hud.transform, active: false);
        // DangerBar is a child of the inactive DangerBarBG, so it stays hidden until
        // PlayerHealth's m_DangerBarBG is activated.
        a.DangerBar = Obj("DangerBar", a.DangerBarBG.transform).AddComponent<Image>();
        a.BleedPopup = Obj("BleedPopup", hud.transform, active: false);
        a.BleedTimeText = UIText("BleedTimeText", hud, "");
        a.EnemyCountText = UIText("EnemyCount", hud, "0");
        // EnemyCounter goes on the count text's own object and is given that same Text.
        a.EnemyCounter = a.EnemyCountText.gameObject.AddComponent<EnemyCounter>().With("m_Text", a.EnemyCountText);
        a.EscapeIndicator = Obj("EscapeIndicator", hud.transform, active: false);
        // EscapeText is a child of the inactive EscapeIndicator.
        a.EscapeText = UIText("EscapeText", a.EscapeIndicator, "");
        // Not kept on Arena. GameManager gets this Text as _speedrunText and its GameObject as
        // _speedrunTimer.
        Text speedrunText = UIText("SpeedrunText", hud, "");
        // Five inactive root objects. Their order here is the order GameManager's grid fields read
        // them in.
        a.BackgroundGrids = new[] { "BlackLightGrid", "BlackNoGrid", "BlueLightGrid", "BlueDarkGrid", "BlueNoGrid" }
            .Select(n => Obj(n, active: false)).ToArray();

        // The icon is a prefab, so EnemiesKilledDisplay can create copies under its Icons child.
        // The display itself starts inactive.
        Image iconPrefab = Prefab("KilledIcon").AddComponent<Image>();
        GameObject killed = Obj("EnemiesKilledDisplay", hud.transform, active: false);
        a.EnemiesKilledDisplay = killed.AddComponent<EnemiesKilledDisplay>().With("m_IconPrefab", iconPrefab)
            .With("m_IconParent", Obj("Icons", killed.transform).transform)
            .With("m_KillerImage", Obj("Killer", killed.transform).AddComponent<Image>());

        // ---- the player craft ----
        a.Player = Obj("Player", null, Vector3.zero, Arena.PlayerLayer);
        Transform p = a.Player.transform;
        a.Player.AddComponent<AudioSource>();
        // The Sprite child's renderer and Animator are shared. PlayerHealth and Gravity both use
        // playerSprite, both PlayerHealth and Aim drive PlayerAnim, and Aim's m_SpriteObject is
        // this child.
        GameObject sprite = Obj("Sprite", p);
        SpriteRenderer playerSprite = sprite.AddComponent<SpriteRenderer>();
        playerSprite.sprite = new Sprite("explodo");
        a.PlayerAnim = sprite.AddComponent<Animator>();

        a.ProjOriginRight = Obj("OriginRight", p, new Vector3(0.6f, 0)).transform; a.ProjOriginRight.localEulerAngles = new Vector3(0, 0, -90);
        a.ProjOriginUp = Obj("OriginUp", p, new Vector3(0, 0.6f)).transform;
        a.ProjOriginLeft = Obj("OriginLeft", p, new Vector3(-0.6f, 0)).transform; a.ProjOriginLeft.localEulerAngles = new Vector3(0, 0, 90);
        a.ProjOriginDown = Obj("OriginDown", p, new Vector3(0, -0.6f)).transform; a.ProjOriginDown.localEulerAngles = new Vector3(0, 0, 180);

        GameObject weapons = Obj("Weapons", p);
        GameObject regular = Obj("Regular", weapons.transform), scatter = Obj("Scatter", weapons.transform),
            radius = Obj("Radius", weapons.transform), grenade = Obj("Grenade", weapons.transform);
        // Each weapon object gets its own AudioSource before its weapon component is added.
        foreach (GameObject w in new[] { regular, scatter, radius, grenade }) w.AddComponent<AudioSource>();
        // The radius weapon's SpriteRenderer is added but switched off.
        radius.AddComponent<SpriteRenderer>().enabled = false;
        // Aim receives the weapon GameObjects (m_Weapon, m_ScatterWeapon and so on), not these
        // components. The components are kept on Arena for tests.
        a.RegularWeapon = regular.AddComponent<RegularPlayerWeapon>().With("projectile", a.PlayerBulletPrefab).With("force", 18f)
            .With("origin", a.ProjOriginRight).With("m_KickBackAmount", 0.1f).With("m_SfxType", SFX.SFXTypes.LightGun);
        a.ScatterWeapon = scatter.AddComponent<ScatterPlayerWeapon>().With("projectile", a.PlayerBulletPrefab).With("force", 18f).With("angle", 15f)
            .With("origin", a.ProjOriginRight).With("m_KickBackAmount", 0.2f).With("m_SfxType", SFX.SFXTypes.MediumGun);
        // The radius weapon has no projectile or origin. It uses a 3-unit radius against the enemy
        // layer, and its _projectileLayers mask is the enemy projectile layer (1 << 12).
        a.RadiusWeapon = radius.AddComponent<RadiusPlayerWeapon>().With("m_Radius", 3f).With("m_EnemyLayers", enemies)
            .With("_projectileLayers", Arena.Mask(Arena.EnemyProjectileLayer)).With("m_KickBackAmount", 0.3f).With("m_SfxType", SFX.SFXTypes.HeavyGun);
        a.GrenadeWeapon = grenade.AddComponent<RegularPlayerWeapon>().With("projectile", a.GrenadePrefab).With("force", 10f)
            .With("origin", a.ProjOriginRight).With("m_KickBackAmount", 0.3f).With("m_SfxType", SFX.SFXTypes.HeavyGun);
        // The gun's renderer is handed to Aim as m_WeaponSpriteRenderer, together with the four
        // weapon sprites that Aim chooses between.
        SpriteRenderer gunSprite = Obj("Gun", p).AddComponent<SpriteRenderer>();

        // PlayerHealth sits on a child (Aim finds it with GetComponentInChildren), on the collider enemy bullets hit.
        GameObject hitbox = Obj("Hitbox", p, Vector3.zero, Arena.PlayerLayer);
        // The "Player" tag goes on the Hitbox, not on the root. Both objects sit on PlayerLayer.
        hitbox.tag = "Player";
        hitbox.AddComponent<CircleCollider2D>().radius = 0.4f;
        // The trail lives on the Hitbox and is given to PlayerHealth, together with the red
        // m_BleedTrailColor.
        TrailRenderer trail = hitbox.AddComponent<TrailRenderer>();
        ScorePopup bleedPopup = Popup("BleedTimePopup", hud);
        // Every With takes a field name as a string. Each name must match the component's declared
        // field exactly as spelled, or the mismatch surfaces only when Build runs.
        a.PlayerHealth = hitbox.AddComponent<PlayerHealth>()
            .With("m_MaxHealth", 1f).With("m_HurtSpawn", effect)
            .With("m_DangerTime", 5f).With("m_DangerTimeReduction", 1f).With("m_InvulnerableTime", 1f)
            .With("m_DashInvulnerableTime", 0.3f).With("m_ExtraHitTimePenalty", 1f)
            .With("m_BleedTimePopup", bleedPopup).With("m_DangerBarBG", a.DangerBarBG).With("m_DangerBar", a.DangerBar)
            .With("m_SpriteRenderer", playerSprite).With("m_FlashInteval", 0.1f)
            .With("m_BleedParticles", Obj("BleedParticles", hitbox.transform).AddComponent<ParticleSystem>())
            .With("m_BurstParticles", Obj("BurstParticles", hitbox.transform).AddComponent<ParticleSystem>())
            .With("m_BleedPopup", a.BleedPopup).With("m_BleedTimeText", a.BleedTimeText)
            .With("m_BleedPopupTimeShake", a.BleedTimeText.gameObject.AddComponent<GUIShake>()).With("m_BleedPopupInterval", 0.9f)
            .With("m_BloodBagPop", Obj("BloodBagPop", hitbox.transform).AddComponent<ParticleSystem>())
            .With("m_BloodBagSFX", Clip("bloodbag_collect")).With("m_TrailRenderer", trail)
            .With("m_BleedTrailColor", Color.red).With("m_Anim", a.PlayerAnim);

        // Gravity is added after PlayerHealth and uses the wall mask for ground, wall and ceiling
        // alike. Its half bounds are 0.5 × 0.5 with a 0.1 inset.
        a.Gravity = a.Player.AddComponent<Gravity>()
            .With("m_HalfBounds", new Vector2(0.5f, 0.5f)).With("m_Inset", 0.1f)
            .With("m_GroundLayers", walls).With("m_WallLayers", walls).With("m_CeilingLayers", walls)
            .With("m_ThrustForce", 40f).With("m_SpaceDrag", 4f).With("m_OverHeatDrag", 8f).With("m_FiringBonusDrag", 2f)
            .With("m_Sprite", playerSprite).With("m_AudioFadeTime", 0.5f);

        // Each ghost is a root object with its own SpriteRenderer and Animator. Aim gets the
        // DashGhost components.
        a.DashGhosts = Enumerable.Range(0, 3).Select(i =>
        {
            GameObject g = Obj("DashGhost " + i);
            g.AddComponent<SpriteRenderer>();
            g.AddComponent<Animator>();
            return g.AddComponent<DashGhost>();
        }).ToArray();

        // The curve rises straight from (0, 0) to (1, 1). Aim uses it for both heat volume and
        // heat cutoff.
        var linear = AnimationCurve.Linear(0, 0, 1, 1);
        // The assignment inside the call stores the new Aim on the arena first. FieldInfoSet then
        // looks up m_CurrentInput's enum type, so the 0 is stored as that enum rather than as a
        // boxed int.
        FieldInfoSet(a.Aim = a.Player.AddComponent<Aim>(), "m_CurrentInput", 0); // the pad: aim by the right stick
        // The GUIShakes in m_TeleIconShakes are added to the three TeleChargeIcons themselves, so
        // shake i belongs to icon i. The AmmoText is created inline and is not kept on Arena.
        a.Aim.With("crosshair", Obj("Crosshair", p)).With("crosshairDistance", 2f)
            .With("m_FireInterval", 0.1f).With("_fireIntervalBase", 0.15f).With("_firerateUpgradeRatio", 0.8f)
            .With("m_BleedingFireInterval", 0.15f).With("m_FastInterval", 0.1f).With("_bulletSpeedUpgrade", 1.2f)
            .With("_bulletChance", 1f).With("_bulletChanceUpgrade", 0.25f)
            .With("_projOrigin", a.ProjOriginRight).With("_projOriginRight", a.ProjOriginRight).With("_projOriginUp", a.ProjOriginUp)
            .With("_projOriginLeft", a.ProjOriginLeft).With("_projOriginDown", a.ProjOriginDown).With("m_GunPivot", p)
            .With("m_MaxAmmo", 6).With("m_MaxSecondaryAmmo", 4)
            .With("m_TeleportDistance", 4f).With("m_TeleportMaxDistance", 8f).With("m_TeleportDistanceUpgrade", 0.75f)
            .With("m_TeleportBonusWidth", 0f).With("m_TeleportMaxBonusWidth", 2f).With("m_TeleportWidthUpgrade", 0.75f)
            .With("m_TeleportDamageOvershoot", 0.5f).With("m_TeleportIFrameWindow", 0.3f)
            .With("m_EnemyLayers", enemies).With("m_BloodBagLayers", Arena.Mask(Arena.BloodBagLayer))
            .With("m_SpellPickUpLayers", Arena.Mask(Arena.PickupLayer)).With("m_WallLayers", walls)
            .With("m_UpgradeLayers", Arena.Mask(Arena.UpgradeLayer))
            .With("m_TeleportCharges", 3).With("m_TeleportRechargeBase", 0.4f).With("m_TeleportRecharge", 0.6f).With("_teleportUpgradeRatio", 0.8f)
            .With("m_TeleChargeIcons", a.TeleChargeIcons).With("m_MiniTeleChargeIcons", a.MiniTeleChargeIcons)
            .With("m_TeleIconShakes", a.TeleChargeIcons.Select(g => g.AddComponent<GUIShake>()).ToArray())
            .With("m_TeleIconNoises", new[] { Clip("charge1"), Clip("charge2"), Clip("charge3") })
            .With("m_DashGhosts", a.DashGhosts)
            .With("m_TeleportSFX", Clip("teleport")).With("m_TeleportVolume", 1f).With("m_TeleportSquish", Clip("squish"))
            .With("m_SquishVolume", 1f).With("m_TeleMultiBlip", Clip("multiblip")).With("m_MultiBlipVolume", 1f)
            .With("m_Weapon", regular).With("m_ScatterWeapon", scatter).With("m_RadiusWeapon", radius).With("m_GrenadeWeapon", grenade)
            .With("m_RegularWeaponSprite", new Sprite("regular")).With("m_ScatterWeaponSprite", new Sprite("scatter"))
            .With("m_RadiusWeaponSprite", new Sprite("radius")).With("m_GrenadeWeaponSprite", new Sprite("grenade"))
            .With("m_WeaponSpriteRenderer", gunSprite).With("anim", a.PlayerAnim)
            .With("m_AmmoText", UIText("AmmoText", hud, ""))
            .With("m_WeaponOverHeatBar", a.OverHeatBar).With("m_WeaponOverHeatBackground", a.OverHeatBackground)
            .With("m_CooldownTime", 3f).With("m_HeatRate", 0.1f).With("m_HeatAudio", Obj("HeatAudio", p).AddComponent<AudioSource>())
            .With("m_HeatVolumeCurve", linear).With("m_HeatCutoffCurve", linear)
            .With("m_ExhaustedPopup", a.ExhaustedPopup).With("m_ExhaustedPopupInterval", 0.9f)
            .With("m_UIBullets", a.UIBullets).With("m_UIBulletsSecondary", a.UIBulletsSecondary)
            .With("m_MiniUIBullets", a.MiniUIBullets).With("m_MiniUIBulletsSecondary", a.MiniUIBulletsSecondary)
            .With("m_BulletSlideAnim", a.BulletSlideAnim).With("m_BulletSlideSecondaryAnim", a.BulletSlideSecondaryAnim)
            .With("m_BulletsShells", a.BulletShells).With("m_BulletShellsSecondary", a.BulletShellsSecondary)
            .With("m_SpriteObject", sprite);

        // Now that the player exists, the flow field's m_Target is set to the player root's
        // transform.
        a.FlowField.With("m_Target", p);

        // ---- managers ----
        GameObject gm = Obj("GameManager");
        gm.AddComponent<AudioSource>();
        // The default zone data is Zone.Starting with a "zone" clip.
        ZoneDataManager zones = gm.AddComponent<ZoneDataManager>().With("_defaultData", new ZoneData { Zone = Zone.Starting, Music = Clip("zone") });
        a.AchievementManager = Obj("AchievementManager").AddComponent<AchievementManager>();
        // AchievementManager and ZoneDataManager are assigned directly. Everything else on
        // GameManager goes through With.
        a.GameManager = gm.AddComponent<GameManager>();
        a.GameManager.AchievementManager = a.AchievementManager;
        a.GameManager.ZoneDataManager = zones;
        // There is one arena. Its Bounds are the inner size, 2 × 15 by 2 × 9 = 30 × 18, its index
        // is 1, and it reuses ArenaObject, the decals and StartingPosition from above.
        a.GameManager
            .With("_arenas", new System.Collections.Generic.List<ArenaData> { new ArenaData {
                ArenaObject = a.ArenaObject, DecalObjects = a.Decals, Bounds = new Vector2(2 * Arena.HalfWidth, 2 * Arena.HalfHeight),
                StartingPosition = a.StartingPosition, ArenaName = "Pit", ArenaIndex = 1 } })
            .With("_gridObject", grid).With("_miniHUD", a.MiniHUD)
            .With("_blackLightGrid", a.BackgroundGrids[0]).With("_blackNoGrid", a.BackgroundGrids[1])
            .With("_blueLightGrid", a.BackgroundGrids[2]).With("_blueDarkGrid", a.BackgroundGrids[3]).With("_blueNoGrid", a.BackgroundGrids[4])
            .With("_player", p).With("_health", (Health)a.PlayerHealth).With("_aim", a.Aim).With("_startingPos", a.StartingPosition)
            .With("_speedrunText", speedrunText).With("_speedrunTimer", speedrunText.gameObject)
            .With("_hardModeIcon", Obj("HardModeIcon", hud.transform, active: false))
            .With("escapeIndicator", a.EscapeIndicator).With("escapeIndicatorText", a.EscapeText)
            .With("m_LoadScreenAnim", Obj("LoadScreen", hud.transform).AddComponent<Animator>())
            .With("_map", Obj("Map", hud.transform, active: false)).With("_mapMarker", Obj("MapMarker", hud.transform))
            .With("_mapDeathMarker", Obj("MapDeathMarker", hud.transform));

        // ScoreManager gets its own AudioSource. Its score background renderer sits under the HUD.
        GameObject score = Obj("ScoreManager");
        score.AddComponent<AudioSource>();
        SpriteRenderer scoreBG = Obj("ScoreBG", hud.transform).AddComponent<SpriteRenderer>();
        // Three score popups and two multikill popups are built as ScorePopups under the HUD. The
        // multiplier and its watermark both start at 1.
        a.ScoreManager = score.AddComponent<ScoreManager>()
            .With("m_ScorePopups", Enumerable.Range(0, 3).Select(i => Popup("ScorePopup " + i, hud)).ToList())
            .With("m_MultikillPopup", Enumerable.Range(0, 2).Select(i => Popup("MultikillPopup " + i, hud)).ToList())
            .With("m_Multiplier", 1f).With("m_MultiplierWaterMark", 1f).With("m_MultiplierGracePeriod", 5f).With("m_MultiplierIncrease", 1f)
            .With("m_MultikillPeriod", 0.5f).With("m_MultikillShortPeriod", 0.25f)
            .With("m_ScoreBGRenderer", scoreBG).With("m_ScoreText", a.ScoreText).With("m_MultiText", a.MultiText)
            .With("m_MultiBar", a.MultiBar).With("m_TimerText", a.TimerText)
            .With("m_ScoreTextShake", a.ScoreText.gameObject.AddComponent<GUIShake>())
            .With("m_MultiTextShake", a.MultiText.gameObject.AddComponent<GUIShake>())
            .With("m_MultiBarShake", a.MultiBar.gameObject.AddComponent<GUIShake>())
            .With("_bonusMultiParticles", new[] { Obj("BonusMultiParticles", hud.transform).AddComponent<ParticleSystem>() })
            .With("m_IncreaseScoreSound", Clip("score")).With("m_MultiplierEndedSound", Clip("multi_lost")).With("m_MultikillSound", Clip("multikill"));
        // A separate ScorePopup used for upgrades, passed to PublicVars.Popup.
        a.Popup = Popup("UpgradePopup", hud);

        // The pool's prefabs and containers are filled by field name, for six enemy bullet types.
        GameObject pool = Obj("ProjectilePool");
        a.ProjectilePool = pool.AddComponent<ProjectilePool>();
        foreach (var (type, name) in new[] { (Projectile.ProjTypes.selfAimReg, "SelfAimed"), (Projectile.ProjTypes.selfAimHeat, "SelfAimedHeat"),
            (Projectile.ProjTypes.selfPropReg, "SelfPropelled"), (Projectile.ProjTypes.selfPropHeat, "SelfPropelledHeat"),
            (Projectile.ProjTypes.selfHomingReg, "SelfHoming"), (Projectile.ProjTypes.selfReAimReg, "SelfReAim") })
        {
            // Every enemy bullet moves at speed 6, does damage 1, sits on EnemyProjectileLayer
            // (12), hits only the player layer, and is not a player bullet.
            GameObject bullet = Bullet("Enemy" + name, type, false, 6, 1, Arena.EnemyProjectileLayer, player, effect);
            // Names ending in "Heat" keep their own name, others gain "Reg". "SelfAimed" becomes
            // m_SelfAimedReg and m_SelfAimedRegContainer, while "SelfAimedHeat" becomes
            // m_SelfAimedHeat and m_SelfAimedHeatContainer. The container objects are children of
            // the pool.
            string key = name.EndsWith("Heat") ? "m_" + name : "m_" + name + "Reg";
            a.ProjectilePool.With(key, bullet).With(key + "Container", Obj(name + "Container", pool.transform).transform);
        }
        // Loads every bullet pattern file now, so a missing file stops Build here.
        a.BulletSeqPreloader = Preloader();

        GameObject musicObj = Obj("MusicManager");
        AudioSource musicSource = musicObj.AddComponent<AudioSource>();
        GameObject secondary = Obj("SecondaryMusic", musicObj.transform);
        AudioSource secondarySource = secondary.AddComponent<AudioSource>();
        a.Mixer = new AudioMixer { name = "Music" };
        a.MusicManager = musicObj.AddComponent<MusicManager>();
        // Music false only disables the component. It stays in place so its fields below can still
        // be set and PublicVars.Music can point at it.
        a.MusicManager.enabled = music;

        // Only m_FirstSpawnDelay (2 s) and m_FirstNiceDelay (10 s) depend on waves. With waves
        // false, both become 1e6 s. The spawn area is inset 2 units from the walls, from (-13, -7)
        // to (13, 7).
        a.EndlessWave = Obj("EndlessWave").AddComponent<EndlessWave>()
            .With("m_SpawnCredits", 3f).With("m_SpawnCreditsIncrease", 1f).With("m_SpawnCreditsIncreaseIncrease", 0.5f)
            .With("m_SpawnCreditBuffer", 0).With("m_MaxCreditPerSpawn", 2).With("m_SpawnCreditIncreaseInterval", 10f)
            .With("m_SpawnCreditScoreThreshold", 1000UL)
            .With("m_Spawners", new[] { a.EnemySpawnerPrefab }).With("m_FillerSpawner", a.EnemySpawnerPrefab)
            .With("m_FirstSpawnDelay", waves ? 2f : 1e6f).With("m_SpawnInterval", 6f).With("m_SpawnIntervalVariance", 1f)
            .With("m_BossSpawners", new[] { a.BossSpawnerPrefab.gameObject })
            .With("m_FirstBossDelay", 30f).With("m_BossInterval", 60f).With("m_BossIntervalVariance", 10f).With("m_BossIntervalReduction", 0.9f)
            .With("m_NiceSpawners", new[] { a.NiceSpawnerPrefab.gameObject })
            .With("m_FirstNiceDelay", waves ? 10f : 1e6f).With("m_NiceInterval", 15f).With("m_NiceIntervalVariance", 5f).With("m_NiceIntervalReduction", 0.95f)
            .With("m_BottomLeftCorner", new Vector2(-Arena.HalfWidth + 2, -Arena.HalfHeight + 2))
            .With("m_TopRightCorner", new Vector2(Arena.HalfWidth - 2, Arena.HalfHeight - 2))
            .With("m_BlocksSpawning", walls);

        // Song arguments are queueTime, coolOff, bossDelay and midBoss. Intro queues at 16 s with
        // a 14 s cool-off and a 6 s boss delay. Main uses 24, 20 and 8.
        MusicAsset intro = Song("Intro", 16, 14, 6, 0), main = Song("Main", 24, 20, 8, 0);
        // Cut ranges are low (10, 1500) and high (22000, 800). MusicManager is wired to
        // EndlessWave and ScoreManager, which are both built by this point.
        a.MusicManager.With("m_Music", a.Mixer).With("m_LowCutValues", new Vector2(10, 1500)).With("m_HighCutValues", new Vector2(22000, 800))
            .With("m_IntroSongs", new[] { intro }).With("m_Songs", new[] { main })
            .With("m_Audios", new[] { musicSource, secondarySource }).With("m_SecondaryAudioSource", secondary)
            .With("_endlessWave", a.EndlessWave).With("_scoreManager", a.ScoreManager);

        // SFX gets its own AudioSource.
        GameObject sfx = Obj("SFX");
        sfx.AddComponent<AudioSource>();
        a.SFX = sfx.AddComponent<SFX>();
        // Each listed field gets a one-clip array. Substring(2) drops the "m_", so m_LightGunClips
        // gets a clip named "LightGunClips".
        foreach (string f in new[] { "m_LightGunClips", "m_MediumGunClips", "m_HeavyGunClips", "m_PlayerBulletBursts", "m_SmallEnemyDeaths", "m_Teleports", "m_BloodDrips", "m_BloodSplats" })
            a.SFX.With(f, new[] { Clip(f.Substring(2)) });

        // The tutorial text is a prefab with a Text child. TutorialManager spawns it at an anchor
        // 6 units up under the HUD.
        GameObject tutorialText = Prefab("TutorialText");
        Obj("Text", tutorialText.transform).AddComponent<Text>();
        a.TutorialManager = Obj("TutorialManager").AddComponent<TutorialManager>()
            .With("_textSpawnPos", Obj("TutorialAnchor", hud.transform, new Vector3(0, 6)).transform).With("_textPrefab", tutorialText);

        // The rig carries CameraFollow. The camera is its child, 10 units back on z.
        GameObject camRig = Obj("CameraRig");
        GameObject cam = Obj("Main Camera", camRig.transform, new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        a.Camera = cam.AddComponent<Camera>();
        // An orthographic size of 10 shows 10 units above and below centre, one more than the
        // arena's HalfHeight of 9.
        a.Camera.orthographicSize = 10;
        a.CameraFollow = camRig.AddComponent<CameraFollow>();
        // Public fields are set directly, and the private _player and _grid go through With.
        a.CameraFollow.target = a.Player;
        a.CameraFollow._speed = 5;
        a.CameraFollow._distanceRatio = 0.5f;
        a.CameraFollow.cam = cam;
        a.CameraFollow.shakeSpeed = 10;
        a.CameraFollow.shakeDampening = 1;
        a.CameraFollow.With("_player", p).With("_grid", a.Grid);

        // LeaderboardManager and LeaderboardUI both sit on the Leaderboard root. The UI gets the
        // ten-row text arrays and the inactive panel.
        GameObject board = Obj("Leaderboard");
        a.LeaderboardObject = Obj("LeaderboardPanel", board.transform, active: false);
        a.LeaderboardRanks = Enumerable.Range(0, 10).Select(i => UIText("Rank " + i, a.LeaderboardObject, "")).ToArray();
        a.LeaderboardScores = Enumerable.Range(0, 10).Select(i => UIText("Score " + i, a.LeaderboardObject, "")).ToArray();
        a.LeaderboardNames = Enumerable.Range(0, 10).Select(i => UIText("Name " + i, a.LeaderboardObject, "")).ToArray();
        a.LeaderboardTitle = UIText("Title", a.LeaderboardObject, "");
        a.LeaderboardInstructions = UIText("Instructions", a.LeaderboardObject, "");
        a.LeaderboardManager = board.AddComponent<LeaderboardManager>();
        a.LeaderboardUI = board.AddComponent<LeaderboardUI>()
            .With("_rankingTexts", a.LeaderboardRanks).With("_scoreTexts", a.LeaderboardScores).With("_nameTexts", a.LeaderboardNames)
            .With("_title", a.LeaderboardTitle).With("_instructions", a.LeaderboardInstructions).With("_leaderboardObject", a.LeaderboardObject);

        // PublicVars last: its fields point at everything above.
        a.PublicVars = Obj("PublicVars").AddComponent<PublicVars>();
        // Each PublicVars field is given an object built above: the player root, Aim,
        // PlayerHealth, the score and music managers, the upgrade popup, the pool, the preloader
        // and the killed display.
        a.PublicVars.Player = p;
        a.PublicVars.PlayerAim = a.Aim;
        a.PublicVars.PlayerHealth = a.PlayerHealth;
        a.PublicVars.Score = a.ScoreManager;
        a.PublicVars.Music = a.MusicManager;
        a.PublicVars.Popup = a.Popup;
        a.PublicVars.ProjPool = a.ProjectilePool;
        a.PublicVars.BulletSeqPreloader = a.BulletSeqPreloader;
        a.PublicVars.EnemiesKilledDisplay = a.EnemiesKilledDisplay;
        // Nothing has been stepped yet, so prefs set before the first Host.Step are still seen by
        // the scripts' Start.
        return a;
    }

    // ---- prefab builders ----

    static GameObject Bullet(string name, Projectile.ProjTypes type, bool playerBullet, float speed, float damage, int layer, LayerMask actors, GameObject explosion)
    {
        // The trigger collider's radius of 0.15 matches _projRadius. The "Visual" child carries
        // the sprite and trail and is handed over as m_VisualObject.
        GameObject b = Prefab(name, layer);
        CircleCollider2D col = b.AddComponent<CircleCollider2D>();
        col.radius = 0.15f;
        col.isTrigger = true;
        GameObject visual = Obj("Visual", b.transform);
        visual.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        visual.AddComponent<TrailRenderer>();
        // All bullets share a travel limit of 40, collide with walls as geometry, and have no
        // insta-block layers. The same prefab serves as both the explosion and the penetration
        // explosion. The lights array is empty.
        b.AddComponent<Projectile>().With("m_Type", type).With("m_Speed", speed).With("m_Damage", damage).With("m_MaxDistance", 40f)
            .With("m_PlayerBullet", playerBullet).With("_geometryLayers", Arena.Walls).With("_actorLayers", actors)
            .With("m_InstaBlockLayers", (LayerMask)0).With("_projRadius", 0.15f).With("m_VisualObject", visual)
            .With("m_Explosion", explosion).With("m_PeneExplosion", explosion).With("lights", new GameObject[0]);
        return b;
    }

    /// <summary>A melee enemy: EnemyHealth, Pursue (flow field when out of sight) and RadiusAttack, on the enemy layer.</summary>
    static GameObject Enemy(string name, float health, float score, float multiplier, float speed, float reach, bool boss,
        GameObject[] drops, GameObject effect, GameObject splatter, GameObject corpse, LayerMask walls)
    {
        // Both enemy kinds sit on EnemyLayer (9), which the player weapons and Aim look for.
        GameObject e = Prefab(name, Arena.EnemyLayer);
        // The sprite name is the lower-cased prefab name: "Walker" gives "walker" and "Boss" gives
        // "boss".
        Sprite look = new Sprite(name.ToLowerInvariant());
        e.AddComponent<SpriteRenderer>().sprite = look;
        Animator anim = e.AddComponent<Animator>();
        Rigidbody2D rb = e.AddComponent<Rigidbody2D>();
        // Gravity scale 0 keeps the body from falling in the top-down pit.
        rb.gravityScale = 0;
        // The boss's collider radius is 0.9, the walker's 0.45.
        e.AddComponent<CircleCollider2D>().radius = boss ? 0.9f : 0.45f;
        EnemyHealth h = e.AddComponent<EnemyHealth>()
            .With("m_MaxHealth", health).With("m_HurtSpawn", effect).With("m_ScoreValue", score).With("m_MultiplierWorth", multiplier)
            .With("m_MinSplatters", 1).With("m_MaxSplatters", 2).With("m_Walls", walls)
            .With("m_PossibleBloodSplatters", new[] { splatter }).With("m_Corpse", corpse)
            .With("m_CountsTowardsEnemyCounter", true).With("m_Sprite", look).With("m_SpriteAnimator", anim).With("_boss", boss);
        // Only bosses get a health bar 1.2 units above them and drops. _randomXToSpawn is 2, drawn
        // from the drops array.
        if (boss)
        {
            Image bar = Obj("HealthBar", e.transform, new Vector3(0, 1.2f)).AddComponent<Image>();
            h.With("m_HealthBar", bar).With("_spawnXFromY", drops).With("_randomXToSpawn", 2);
        }
        // Pursue aims to close to within 0.5 units and re-plans every 0.2 s.
        e.AddComponent<Pursue>().With("m_Speed", speed).With("m_TurnSpeed", 0.5f).With("m_TargetDistanceRange", new Vector2(0, 0.5f))
            .With("AlwaysPursueIfCantSee", true).With("m_Walls", walls).With("m_TickRate", 0.2f).With("anim", anim);
        // The damage radius is reach plus 0.3. The walker triggers at 1.5 and hits within 1.8, the
        // boss at 2.5 and 2.8, after a 0.6 s windup and with a 1 s cooldown.
        e.AddComponent<RadiusAttack>().With("m_TriggerDistance", reach).With("m_DamageRadius", reach + 0.3f)
            .With("m_Windup", 0.6f).With("m_Cooldown", 1f).With("m_AttackCentre", e.transform).With("m_TriggerCentre", e.transform)
            .With("anim", anim).With("m_FirerSprite", look);
        return e;
    }

    /// <summary>
    /// Each spawner is a prefab with a marker sprite that spawns its single prefab. The trigger
    /// radius is 4 and the post-init interval is 1 s.
    /// </summary>
    static ThingSpawner Spawner(string name, GameObject spawns, int credits, float delay)
    {
        GameObject s = Prefab(name);
        s.AddComponent<SpriteRenderer>().sprite = new Sprite("spawn_marker");
        return s.AddComponent<ThingSpawner>().With("m_SpawnOneOf", new[] { spawns }).With("m_SpawnCredits", credits)
            .With("m_Delay", delay).With("m_TriggerRadius", 4f).With("m_PostInitInterval", 1f);
    }

    /// <summary>
    /// Creates a MusicAsset whose clip length equals queueTime, cast to float. An intro queued at
    /// 16 therefore gets a 16-second clip.
    /// </summary>
    static MusicAsset Song(string name, double queueTime, float coolOff, float bossDelay, float midBoss)
    {
        MusicAsset s = ScriptableObject.CreateInstance<MusicAsset>();
        s.name = name;
        s.music = new AudioClip(name, (float)queueTime);
        s.queueTime = queueTime;
        s.coolOffTime = coolOff;
        s.bossDelay = bossDelay;
        s.midBossTime = midBoss;
        return s;
    }

    /// <summary>The bullet patterns from src/Data/BulletSeqs/&lt;Name&gt;.json.</summary>
    static BulletSeqPreloader Preloader()
    {
        // Looks for files under Data/BulletSeqs next to the running assembly
        // (AppContext.BaseDirectory), one file per BulletSeqs enum name.
        string dir = Path.Combine(AppContext.BaseDirectory, "Data", "BulletSeqs");
        string[] names = Enum.GetNames(typeof(BulletSeqPreloader.BulletSeqs));
        BulletSeqPreloader pre = Obj("BulletSeqPreloader").AddComponent<BulletSeqPreloader>();
        // For a name n, this reads n.json into field m_nFile. File.ReadAllText throws if the file
        // or directory is missing, so Build stops there.
        foreach (string n in names) pre.With("m_" + n + "File", new TextAsset(File.ReadAllText(Path.Combine(dir, n + ".json"))));
        return pre;
    }

    // ---- scene helpers ----

    static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default, int layer = 0, bool active = true)
    {
        // The layer is set when the object is created.
        var g = new GameObject(name) { layer = layer };
        // SetParent with false keeps local values, so the localPosition that follows is measured
        // from the parent, or from the world when there is no parent.
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = localPos;
        // Deactivation comes last, after parenting and placement.
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Creates the object through Host.NewPrefab, so it is built as a prefab, then sets its layer.
    /// </summary>
    static GameObject Prefab(string name, int layer = 0) { GameObject g = Host.NewPrefab(name); g.layer = layer; return g; }

    static void Wall(GameObject arena, Vector2 pos, Vector2 size)
    {
        // Each wall is a child of the pit on WallLayer (10) with a BoxCollider2D of the given
        // size.
        Obj("Wall", arena.transform, pos, Arena.WallLayer).AddComponent<BoxCollider2D>().size = size;
    }

    static Text UIText(string name, GameObject parent, string text)
    {
        // Creates a child of parent with a Text set to the given string.
        Text t = Obj(name, parent.transform).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Names run from 0 to n - 1: Icons("Bullet", hud, 6) gives "Bullet 0" to "Bullet 5", each with
    /// an Image.
    /// </summary>
    static GameObject[] Icons(string name, GameObject parent, int n) =>
        Enumerable.Range(0, n).Select(i => { GameObject g = Obj(name + " " + i, parent.transform); g.AddComponent<Image>(); return g; }).ToArray();

    static ScorePopup Popup(string name, GameObject parent)
    {
        // Each popup gets its own Animator and its own "Text" child as m_ScoreText.
        GameObject g = Obj(name, parent.transform);
        g.AddComponent<Animator>();
        return g.AddComponent<ScorePopup>().With("m_ScoreText", UIText("Text", g, ""));
    }

    /// <summary>
    /// Every clip is half a second long, named after its purpose.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip(name, 0.5f);

    static void FieldInfoSet(object target, string field, int enumValue)
    {
        // GetField with Instance | NonPublic finds private fields declared on the target's own
        // type, but not private fields of its base classes. If the field is absent, GetField
        // returns null and .FieldType throws.
        Type t = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType;
        Host.Set(target, field, Enum.ToObject(t, enumValue));
    }

    /// <summary>
    /// Works as an extension on any Component and hands the call to Host.Set. The chains in Build
    /// rely on getting the component back, so they can keep setting fields and store the result.
    /// </summary>
    static T With<T>(this T c, string field, object value) where T : Component => Host.Set(c, field, value);
}
