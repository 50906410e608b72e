/*
 * Exercises the player craft on a freshly built arena by setting input axes and buttons and
 * advancing the host frame by frame. Each test calls Play first: it builds the arena, stores it in
 * a, writes two preferences and runs the first frame. The instance helpers (Shoot, Dash, Enemy,
 * PopupText) all work through a. Shoot and Dash return the stick, movement axes and buttons to
 * neutral afterwards, so the next action starts from no input. Assertions read private fields
 * through Host.Get and count active UI icons with Shown.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The player craft (J01–J07), on the arena the example builds (ArenaScene).</summary>
public class PlayerCraftTests : SceneTest
{
    /// <summary>
    /// Assigned by Play and read by every non-static helper, so none of them may run before Play.
    /// </summary>
    Arena a;

    /// <summary>The arena without waves or music, started (one frame); alt_fire and shake_amount set before Start.</summary>
    Arena Play(int altFire = 0)
    {
        a = ArenaScene.Build(waves: false, music: false);
        // Written after Build but before the first Host.Step, so the components read these values
        // when they start on that step.
        PlayerPrefs.SetInt("alt_fire", altFire);
        PlayerPrefs.SetInt("shake_amount", 2);   // kickback scale 1
        // This single frame runs Start, so tests begin with the craft placed and its UI
        // initialised.
        Host.Step();
        return a;
    }

    static void Until(Func<bool> done, float seconds = 3)
    {
        // The budget counts 60 steps per second, so the default 3 s allows up to 180 frames. The
        // loop stops as soon as done() holds, and the assert after it fails the test if it never
        // did.
        for (int i = 0; i < seconds * 60 && !done(); i++) Host.Step();
        Assert.True(done(), "timed out");
    }

    static void Stick(float x, float y) { Input.SetAxis("RHorizontal", x); Input.SetAxis("RVerticalFull", y); }
    static void Move(float x, float y) { Input.SetAxis("Horizontal", x); Input.SetAxis("Vertical", y); }

    /// <summary>Holds the right stick (and the secondary button) until one round of that ammo is spent.</summary>
    void Shoot(float x = 1, float y = 0, bool secondary = false)
    {
        // Picks the counter for the requested pool, so the wait ends on the first round spent from
        // that pool, e.g. primary going from 6 to 5.
        Func<int> ammo = () => secondary ? a.SecondaryAmmo : a.Ammo;
        int before = ammo();
        Stick(x, y);
        if (secondary) Input.PressButton("SecondaryButton");
        Until(() => ammo() < before);
        Stick(0, 0);
        // Released whether or not it was pressed, so a primary shot leaves the button in the same
        // released state.
        Input.ReleaseButton("SecondaryButton");
    }

    /// <summary>One press of Teleport with the movement axes at (x, y); returns the player's move over that frame.</summary>
    Vector3 Dash(float x, float y)
    {
        // Taken before the press, so the return value is the displacement over that one frame, and
        // zero when no dash happened.
        Vector3 from = a.Player.transform.position;
        Move(x, y);
        Input.PressButton("Teleport");
        // The dash resolves within this step. Releasing the button afterwards makes the next Dash
        // a fresh press.
        Host.Step();
        Input.ReleaseButton("Teleport");
        Move(0, 0);
        return a.Player.transform.position - from;
    }

    /// <summary>A Walker that stands still (Pursue and RadiusAttack off); started by the next frame.</summary>
    EnemyHealth Enemy(float x, float y, GameObject prefab = null)
    {
        // Falls back to the arena's walker prefab; J06 passes the boss prefab instead.
        GameObject e = UnityEngine.Object.Instantiate(prefab ?? a.EnemyPrefab, new Vector3(x, y), Quaternion.identity);
        // With both components off, the enemy stays where it was placed and does not attack, so
        // trample paths and hit counts depend only on the given coordinates.
        e.GetComponent<Pursue>().enabled = false;
        e.GetComponent<RadiusAttack>().enabled = false;
        return e.GetComponent<EnemyHealth>();
    }

    /// <summary>
    /// Writes the named fields in argument order and returns the same component, so a component can
    /// be added and configured in one expression.
    /// </summary>
    static T Set<T>(T c, params (string field, object value)[] fields) { foreach (var f in fields) Host.Set(c, f.field, f.value); return c; }
    /// <summary>
    /// Compares by the length of the difference vector, with a 0.001 tolerance.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
    static float Hp(Health h) => Host.Get<float>(h, "m_CurrentHealth");
    static Projectile[] Shots() => UnityEngine.Object.FindObjectsOfType<Projectile>();
    /// <summary>
    /// The UI shows a count as a row of icons, so the number of active icons is the displayed
    /// value.
    /// </summary>
    static int Shown(GameObject[] icons) => icons.Count(i => i.activeSelf);
    string PopupText => a.Popup.GetComponentInChildren<Text>().text;

    [Fact]
    public void J01_Flight()
    {
        Play();   // Start: GameManager puts the craft on the arena's starting position
        Assert.Equal(a.StartingPosition, a.Player.transform.position);

        Input.SetAxis("Horizontal", 1);
        // One second of full right thrust; drag keeps the craft short of the wall, between x 5 and
        // HalfWidth − 1.
        Host.Run(1);
        Vector3 p = a.Player.transform.position;
        Assert.True(p.x > 5 && p.x < Arena.HalfWidth - 1, "thrust with drag moves the craft right: x = " + p.x);
        Assert.Equal(0, p.y, 3);
        Assert.False(a.Gravity.RightWalled);

        // Three more seconds push it into the right edge. It then rests at HalfWidth minus its
        // half bounds, so its side touches the arena edge.
        Host.Run(3);
        Assert.True(a.Gravity.RightWalled);
        Assert.False(a.Gravity.LeftWalled);
        Assert.Equal(Arena.HalfWidth - a.Gravity.HalfBounds.x, a.Player.transform.position.x, 3);
    }

    [Fact]
    public void J02_AimAndFire()
    {
        Play();
        Shoot(1, 0);

        Projectile shot = Assert.Single(Shots());
        Assert.Equal(a.ProjOriginRight.position, shot.transform.position);
        // m_Direction holds a velocity rather than a unit vector: speed 18 along the aim.
        Near(new Vector2(18, 0), Host.Get<Vector2>(shot, "m_Direction"));
        // One of the six rounds is spent, and both bullet rows show the remaining 5.
        Assert.Equal(5, a.Ammo);
        Assert.Equal(5, Shown(a.UIBullets));
        Assert.Equal(5, Shown(a.MiniUIBullets));
        Assert.Contains("Trigger", a.BulletSlideAnim.Triggers);
        Assert.True(a.BulletShells[1].gameObject.activeSelf);
        Assert.Contains("Trigger 1", a.BulletShells[1].Triggers);
        // The camera moves to negative x, against a shot fired to the right.
        float kick = a.CameraFollow.transform.position.x;
        Assert.True(kick < -0.05f && kick > -0.1f, "the camera kicks back against the shot: x = " + kick);

        Host.Step();
        // One more frame moves the shot 18 / 60 = 0.3 from its spawn at 0.6, to 0.9.
        Assert.Equal(0.6f + 18 / 60f, shot.transform.position.x, 3);
    }

    [Theory]
    [InlineData(0.6f, 0.6f, 1, 0)]      // ties go horizontal
    [InlineData(-0.9f, 0.3f, -1, 0)]
    [InlineData(0.2f, 0.8f, 0, 1)]
    [InlineData(-0.3f, -0.7f, 0, -1)]
    public void Aim_SnapsStickToFourDirections(float x, float y, float dx, float dy)
    {
        Play();
        Shoot(x, y);
        Projectile shot = Assert.Single(Shots());
        // The stick snaps to the axis with the larger magnitude. For example, (0.2, 0.8) becomes
        // up (0, 1), so the velocity is (0, 18).
        Near(new Vector2(dx, dy) * 18, Host.Get<Vector2>(shot, "m_Direction"));
        // The shot spawns 0.6 from the player along the snapped aim.
        Near(a.Player.transform.position + new Vector3(dx, dy) * 0.6f, shot.transform.position);
        Assert.Equal(dx, a.PlayerAnim.GetFloat("HorAim"));
        Assert.Equal(dy, a.PlayerAnim.GetFloat("VertAim"));
    }

    [Fact]
    public void Fire_NotInsideDeadZoneNorWithoutAmmo()
    {
        Play();
        // A weak stick reading (magnitude about 0.45) is expected to fall inside the dead zone and
        // fire nothing for half a second.
        Stick(0.4f, 0.2f);
        Host.Run(0.5f);
        Assert.Empty(Shots());
        Assert.Equal(6, a.Ammo);

        Stick(1, 0);
        Host.Run(2.5f);   // six shots, one per 0.25 s, then empty
        Assert.Equal(0, a.Ammo);
        Assert.Equal(0, Shown(a.UIBullets));
        // One slide trigger per shot fired.
        Assert.Equal(6, a.BulletSlideAnim.Triggers.Count);
        Host.Run(1);
        // Another second with the stick still held adds no trigger, so firing stops at zero ammo.
        Assert.Equal(6, a.BulletSlideAnim.Triggers.Count);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void J03_AltFire(int altFire)
    {
        // The preference chooses which secondary weapon the craft carries.
        Play(altFire);
        // The walker at x 2 lies on the 4-unit dash path. The two at x 8 lie beyond where the dash
        // ends, and one of them is 1.5 off the axis.
        EnemyHealth trampled = Enemy(2, 0), target = Enemy(8, 0), beside = Enemy(8, 1.5f);
        Host.Step();
        Dash(1, 0);   // trample: +2 special ammo
        Assert.Equal(2, a.SecondaryAmmo);
        Assert.Equal(2, Shown(a.UIBulletsSecondary));

        if (altFire == 2)
        {
            // An enemy bullet from the pool's private prefab, placed near the player's landing
            // spot at (4, 0).
            GameObject enemyBullet = UnityEngine.Object.Instantiate(Host.Get<GameObject>(a.ProjectilePool, "m_SelfAimedReg"), new Vector3(4, 2), Quaternion.identity);
            Host.Step();
            Shoot(0, 0, secondary: true);   // the blast needs no aim
            // The walker 2 from the player drops from 2 to 1, while the one 4 away keeps its full
            // 3.
            Assert.Equal(1, Hp(trampled));
            Assert.Equal(3, Hp(target));
            Assert.False(enemyBullet.activeSelf);
            Assert.True(a.RadiusWeapon.GetComponent<SpriteRenderer>().enabled);
        }
        else
        {
            Shoot(1, 0, secondary: true);
            Projectile[] shots = Shots();
            if (altFire == 0)
            {
                Assert.Equal(3, shots.Length);
                // Each velocity becomes a rounded angle in degrees, sorted so the order of
                // spawning does not matter.
                float[] angles = shots.Select(s => Host.Get<Vector2>(s, "m_Direction")).Select(d => Mathf.Round(Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg)).OrderBy(d => d).ToArray();
                Assert.Equal(new float[] { -15, 0, 15 }, angles);
            }
            else
            {
                Assert.Equal("Grenade(Clone)", Assert.Single(shots).name);
                // Shots counts live Projectiles, so this waits for the grenade to land and vanish.
                Until(() => Shots().Length == 0);
                // This existing comment's 3 - 2 is the target's damage: it was not trampled, so it
                // started at 3 and the grenade dealt 2.
                Assert.Equal(1, Hp(target));   // hit: 3 - 2
                Assert.Equal(1, Hp(beside));   // explosion radius 2.5
            }
        }
        // For every setting, one of the two special rounds is spent and the primary six stay
        // untouched.
        Assert.Equal(1, a.SecondaryAmmo);
        Assert.Equal(1, Shown(a.UIBulletsSecondary));
        Assert.Equal(6, a.Ammo);
        Assert.Contains("Trigger", a.BulletSlideSecondaryAnim.Triggers);
    }

    [Fact]
    public void J04_Dash()
    {
        Play();
        Shoot();
        Assert.Equal(5, a.Ammo);

        Dash(1, 0);
        // The origin recorded when the dash began, used as the base for the landing and ghost
        // positions.
        Vector3 start = Host.Get<Vector3>(a.Aim, "m_TeleportOrigin");
        Assert.Equal(start + new Vector3(4, 0), a.Player.transform.position);
        // The dash spends one of the three charges.
        Assert.Equal(2, a.TeleCharges);
        Assert.Equal(2, Shown(a.TeleChargeIcons));
        // Ammo was 5 after the shot; the dash refills it to 6.
        Assert.Equal(6, a.Ammo);
        Assert.Equal(6, Shown(a.UIBullets));
        // Three ghosts spaced 2.25 apart from the origin; the last one lies at 4.5, past the
        // 4-unit landing.
        Assert.Equal(new[] { start, start + new Vector3(2.25f, 0), start + new Vector3(4.5f, 0) }, a.DashGhosts.Select(g => g.transform.position));
        Assert.All(a.DashGhosts, g => Assert.Contains("Trigger", g.GetComponent<Animator>().Triggers));

        Assert.True(a.Aim.m_TeleportInvulnerable);
        a.PlayerHealth.ChangeHealth(-1, Vector2.left, null);
        // The hit lands during the dash's invulnerability, so bleeding does not start.
        Assert.False(a.PlayerHealth.Bleeding);

        Host.Run(1.1f);   // one charge per 0.6 + 0.4 s
        Assert.Equal(3, a.TeleCharges);
        Assert.Equal(3, Shown(a.TeleChargeIcons));
        // Once invulnerability has ended, the same hit starts bleeding.
        Assert.False(a.Aim.m_TeleportInvulnerable);
        a.PlayerHealth.ChangeHealth(-1, Vector2.left, null);
        Assert.True(a.PlayerHealth.Bleeding);
    }

    [Fact]
    public void Dash_WallOrNoInput_LandsShortOrSpendsNothing()
    {
        Play();
        GameObject wall = Make("Pillar", new Vector3(8, 0));   // x from 3 to 13
        wall.layer = Arena.WallLayer;
        // A 10-wide collider centred at x 8 spans x 3 to 13.
        wall.AddComponent<BoxCollider2D>().size = new Vector2(10, 4);

        Vector3 d = Dash(1, 0);
        // A full dash from 0 would end at 4, inside the pillar. Instead the craft lands at 2.5 or
        // less, still moves more than 1, and spends a charge.
        Assert.True(d.x > 1 && a.Player.transform.position.x <= 2.5f + 1e-3f, "lands short of the wall: x = " + a.Player.transform.position.x);
        Assert.Equal(2, a.TeleCharges);

        Assert.Equal(0, Dash(0, 0).magnitude, 1);   // no direction: nothing spent
        Assert.Equal(2, a.TeleCharges);

        Move(1, 0);
        // Walks right until the craft reports contact with the pillar.
        Until(() => a.Gravity.RightWalled);
        int charges = a.TeleCharges;
        Assert.Equal(0, Dash(1, 0).x, 1);           // pressed against the wall: no free spot ahead
        Assert.Equal(charges, a.TeleCharges);
    }

    [Fact]
    public void Dash_NoneWithZeroCharges()
    {
        Play();
        // Three dashes (right, left, up) use up all three charges, and the fourth moves nothing.
        Assert.Equal(4, Dash(1, 0).x, 1);
        Assert.Equal(-4, Dash(-1, 0).x, 1);
        Assert.Equal(4, Dash(0, 1).y, 1);
        Assert.Equal(0, a.TeleCharges);
        Assert.Equal(0, Shown(a.TeleChargeIcons));
        Assert.Equal(0, Dash(1, 0).x, 1);
        Assert.Equal(0, a.TeleCharges);
    }

    [Fact]
    public void Overheat_BlocksDashThenCoolsAndRestoresCharges()
    {
        Play();
        Dash(1, 0);
        // Overheating drops the one remaining... charge count to 0 at once, even though two were
        // left.
        a.Aim.StartOverHeat();
        Assert.True(a.Aim.OverHeating);
        Assert.Equal(0, a.TeleCharges);
        Assert.True(a.OverHeatBackground.activeSelf);

        Host.Run(1.5f);
        // Halfway through the 3 s cooldown, the bar stands at 0.5.
        Assert.Equal(0.5f, a.OverHeatBar.fillAmount, 1);
        Assert.Equal(0, Dash(1, 0).x, 1);
        Assert.Equal(0, a.TeleCharges);   // no recharge while hot

        Host.Run(1.6f);   // m_CooldownTime 3 s
        Assert.False(a.Aim.OverHeating);
        // Cooling off restores all three charges at once, rather than one per interval.
        Assert.Equal(3, a.TeleCharges);
        Assert.Equal(3, Shown(a.TeleChargeIcons));
        Assert.False(a.OverHeatBackground.activeSelf);
        Assert.Equal(4, Dash(1, 0).x, 1);
    }

    [Fact]
    public void J05_Trample()
    {
        Play();
        // Two walkers lie inside the dash's sweep; the third sits 2 above the path and must stay
        // untouched.
        EnemyHealth[] path = { Enemy(2, 0), Enemy(3.5f, 0.4f) };
        EnemyHealth aside = Enemy(2, 2);
        GameObject bag = UnityEngine.Object.Instantiate(a.BloodBagPrefab, new Vector3(1.5f, 0), Quaternion.identity);
        GameObject upgrade = UnityEngine.Object.Instantiate(a.UpgradePrefabs[0], new Vector3(2.5f, 0), Quaternion.identity);   // FireRate
        Host.Step();

        Dash(1, 0);
        // Trampling takes 1 from each walker's 3 health.
        Assert.All(path, e => Assert.Equal(2, Hp(e)));
        Assert.Equal(3, Hp(aside));
        Assert.Equal(2, a.SecondaryAmmo);
        Assert.True(bag == null);
        Assert.Equal("6", a.BleedTimeText.text);   // 5 s + 1 from the bag
        Assert.True(upgrade == null);
        // The upgrade collected in passing updates the popup text.
        Assert.Equal("Fire Rate\n4.35", PopupText);
        Assert.True(a.Aim.HasTrampled);
    }

    [Fact]
    public void Trample_TenEnemiesRaiseMultiplierAndUnlockMultiTrample()
    {
        Play();
        // Ten walkers spaced 0.4 apart from x 0.6 to 4.2, alternating 0.3 above and below the
        // path.
        EnemyHealth[] path = Enumerable.Range(0, 10).Select(i => Enemy(0.6f + 0.4f * i, i % 2 == 0 ? 0.3f : -0.3f)).ToArray();
        Host.Step();
        Dash(1, 0);
        Assert.All(path, e => Assert.Equal(2, Hp(e)));
        Assert.True(a.AchievementManager.Unlocked(Achievement.MultiTrample10));
        // Trampling ten walkers raises the score multiplier to 2.
        Assert.Equal(2f, Host.Get<float>(a.ScoreManager, "m_Multiplier"));
        // Still 2, the same as after trampling one or two walkers, so the number trampled does not
        // scale the refill.
        Assert.Equal(2, a.SecondaryAmmo);
    }

    [Fact]
    public void J06_Upgrades()
    {
        Play();
        // The popup fires TriggerLong once per applied upgrade, so this counts applications.
        Func<int> applied = () => a.Popup.GetComponent<Animator>().Triggers.Count(t => t == "TriggerLong");
        UnityEngine.Object.Instantiate(a.UpgradePrefabs[0], new Vector3(3.5f, 0), Quaternion.identity);   // FireRate
        Host.Step();
        Dash(1, 0);   // collects it on the way and lands within its reach
        Host.Step();
        Assert.Equal(1, applied());
        Assert.Equal("Fire Rate\n4.35", PopupText);

        GameObject drop = Host.NewPrefab("Drop");
        // Every upgrade prefab drops the same counted prefab, so its clones can be found by name.
        foreach (GameObject u in a.UpgradePrefabs) Host.Set(u.GetComponent<Upgrade>(), "_drops", new[] { drop });
        EnemyHealth boss = Enemy(2, 3, a.BossPrefab);
        Host.Step();
        // A 12-point hit on the boss at (2, 3) yields two upgrades, both placed at (2, 2.75).
        boss.ChangeHealth(-12, Vector2.down);
        Host.Step();
        Upgrade[] group = UnityEngine.Object.FindObjectsOfType<Upgrade>();
        Assert.Equal(2, group.Length);
        Assert.All(group, u => Assert.Equal(new Vector3(2, 2.75f), u.transform.position));

        a.Player.transform.position = new Vector3(2, 2.5f);   // flown onto the group: one of it is collected
        Host.Step();
        Host.Step();
        // Touching the group applies only one upgrade, yet both disappear.
        Assert.Equal(2, applied());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Upgrade>());
        // The group leaves two Drop clones behind.
        Assert.Equal(2, Host.AllObjects.Count(g => g.name == "Drop(Clone)"));
    }

    [Fact]
    public void UpgradeCollected_DashDistanceLengthensTheDash()
    {
        Play();
        // From the default of 4, each call adds a quarter of the remaining gap to 8: 4 + 1 = 5,
        // then 5 + 0.75 = 5.75.
        a.GameManager.UpgradeCollected(UpgradeType.DashDistance);
        Assert.Equal("Dash Distance\n5.00", PopupText);
        a.GameManager.UpgradeCollected(UpgradeType.DashDistance);   // closes a quarter of the gap to 8 each time
        Assert.Equal("Dash Distance\n5.75", PopupText);
        Assert.Equal(5.75f, Dash(1, 0).x, 1);
    }

    [Fact]
    public void J07_Pickups()
    {
        Play();
        // The spawn effect starts as an inactive child of the pickup.
        GameObject ammo = Make("AmmoPickup", new Vector3(3, 0)), spawn = Make("PickUpSpawn", default, ammo.transform);
        spawn.SetActive(false);
        Set(ammo.AddComponent<AmmoPickup>(), ("m_TriggerDistance", 1f), ("m_AmmoAmount", 2), ("m_PickUpSpawn", spawn));
        GameObject weapon = Make("WeaponPickUp", new Vector3(6, 0));
        Set(weapon.AddComponent<WeaponPickUp>(), ("m_TriggerDistance", 1f), ("weapon", Aim.Weapons.grenade));
        GameObject bag = UnityEngine.Object.Instantiate(a.BloodBagPrefab, new Vector3(9, 0), Quaternion.identity);
        // Three shots leave 3 of 6 rounds.
        for (int i = 0; i < 3; i++) Shoot();
        Assert.Equal(3, a.Ammo);

        Move(1, 0);
        Until(() => ammo == null);
        // Flying right reaches the ammo pickup at x 3 first, and it adds 2 rounds.
        Assert.Equal(5, a.Ammo);
        Assert.Equal(5, Shown(a.UIBullets));   // shown at once (the mended gap)
        Assert.Equal(5, Shown(a.MiniUIBullets));
        Assert.True(spawn.activeSelf && spawn.transform.parent == null);   // the effect outlives the pickup

        Until(() => weapon == null);
        // The weapon pickup makes the grenade the secondary weapon and shows its sprite.
        Assert.Same(a.GrenadeWeapon, Host.Get<PlayerWeapon>(a.Aim, "m_SecondaryWeaponScript"));
        Assert.Equal("grenade", Host.Get<SpriteRenderer>(a.Aim, "m_WeaponSpriteRenderer").sprite.name);

        Until(() => bag == null);
        Assert.Equal("6", a.BleedTimeText.text);
        Assert.Equal(7f, Host.Get<float>(a.PlayerHealth, "m_DangerTime"));
    }

    [Fact]
    public void AmmoPickup_CapsAtMaxAndGivesNothingWhileOverheated()
    {
        Play();
        // The pickup is placed 0.5 from the start, within its trigger distance of 1, so it is
        // collected almost at once. Its amount of 10 is larger than the magazine.
        AmmoPickup Pickup() { GameObject g = Make("AmmoPickup", new Vector3(0.5f, 0)); return Set(g.AddComponent<AmmoPickup>(), ("m_TriggerDistance", 1f), ("m_AmmoAmount", 10), ("m_PickUpSpawn", Make("Spawn"))); }
        Shoot(); Shoot();
        AmmoPickup p = Pickup();
        Until(() => p == null);
        // After two shots ammo was 4; adding 10 caps at 6.
        Assert.Equal(6, a.Ammo);
        Assert.Equal(6, Shown(a.UIBullets));

        Shoot();
        a.Aim.StartOverHeat();
        p = Pickup();
        Until(() => p == null);
        // While overheated, the pickup is consumed but ammo stays at the 5 left after the third
        // shot.
        Assert.Equal(5, a.Ammo);
        Assert.Equal(5, Shown(a.UIBullets));
    }
}
