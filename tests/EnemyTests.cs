/*
 * Checks enemy damage and death, enemy movement and shooting, enemy bullets and their pooling, and
 * the pathfinding grid, each on a newly built arena with waves and music off. Build writes the
 * corpse preference before the first frame, and Target spawns a walker with its chase and attack
 * switched off, so bullets meet an enemy that stays still. The Host harness advances frames (Step,
 * Steps, and Run for seconds) and reads or writes private fields by name, which is how most setups
 * and checks reach into the components. Count sees only active clones, so a bullet returned to its
 * pool drops out of the count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J08 hits and deaths, J09 enemy behaviours, J10 enemy bullets, J11 path grid: on the example's arena.</summary>
public class EnemyTests : SceneTest
{
    static Arena Build(int corpse = 0)
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        // The preference is written before Host.Step runs the first frame, so components that read
        // it at start see this value rather than a leftover one.
        PlayerPrefs.SetInt("corpse", corpse);
        Host.Step();
        return a;
    }

    static GameObject Spawn(GameObject prefab, Vector3 at) => Object.Instantiate(prefab, at, Quaternion.identity);
    /// <summary>
    /// Instantiated copies carry the "(Clone)" suffix, and inactive ones are skipped, so a
    /// deactivated pooled object is not counted.
    /// </summary>
    static int Count(string name) => Host.AllObjects.Count(g => g.name == name + "(Clone)" && g.activeInHierarchy);
    /// <summary>
    /// Reads the private current-health field by name. Untouched walkers in later tests read 3, the
    /// value these checks count down from.
    /// </summary>
    static float HealthOf(GameObject g) => Host.Get<float>(g.GetComponent<Health>(), "m_CurrentHealth");

    /// <summary>A still walker that neither chases nor attacks: a target for bullets.</summary>
    static GameObject Target(Arena a, Vector3 at, GameObject prefab = null)
    {
        GameObject e = Spawn(prefab ?? a.EnemyPrefab, at);
        // With chase and attack disabled, the enemy stays where it spawned and cannot hurt the
        // player, so health and position depend only on what hits it.
        e.GetComponent<Pursue>().enabled = false;
        e.GetComponent<RadiusAttack>().enabled = false;
        return e;
    }

    // ---------- J08 hits and deaths ----------

    [Fact]
    public void J08_HitsAndDeaths()
    {
        Arena a = Build();
        GameObject e = Target(a, new Vector3(6, 0));
        // One frame lets the new enemy start and register with the endless wave before the live
        // count is read.
        Host.Step();
        int live = Host.Get<int>(a.EndlessWave, "m_LiveEnemies");

        a.RegularWeapon.Fire(Vector2.right, a.Player);
        Host.Run(0.5f);
        // One regular shot, fired right from the player at the origin toward the walker 6 units
        // away, takes its health from 3 to 2.
        Assert.Equal(2, HealthOf(e));

        a.RegularWeapon.Fire(Vector2.right, a.Player);
        a.RegularWeapon.Fire(Vector2.right, a.Player);
        // Two more hits take the walker from 2 to 0. The half second covers their flight and the
        // destroy that follows.
        Host.Run(0.5f);
        Assert.True(e == null, "the enemy is destroyed at zero health");
        var kill = Assert.Single(a.PublicVars.m_KilledEnemies);
        Assert.Equal("walker", kill.Sprite.name);
        Assert.Equal(live - 1, Host.Get<int>(a.EndlessWave, "m_LiveEnemies"));
        // The splatter count is checked as a range because a death can leave more than one.
        Assert.InRange(Count("Splatter"), 1, 2);
        Assert.Equal(1, Count("Corpse"));
        Host.Run(1);
        Assert.Equal(10UL, a.ScoreManager.Score);
    }

    [Fact]
    public void J08_CorpsePrefOneLeavesNoCorpse()
    {
        Arena a = Build(corpse: 1);
        GameObject e = Target(a, new Vector3(4, 0));
        Host.Step();
        // Five points of damage take a 3-health walker past zero in a single call.
        e.GetComponent<Health>().ChangeHealth(-5, Vector2.right);
        Host.Step();
        Assert.True(e == null);
        Assert.Equal(0, Count("Corpse"));
        Assert.True(Count("Splatter") >= 1);
    }

    [Fact]
    public void J08_HitsAfterDeathDoNotRunDeathAgain()
    {
        Arena a = Build();
        GameObject e = Target(a, new Vector3(4, 0));
        Host.Set(e.GetComponent<EnemyHealth>(), "m_BypassRegularDeath", true);
        Host.Step();
        e.GetComponent<Health>().ChangeHealth(-5, Vector2.right);
        // Two hits land in one frame, before the destroy. The checks then show that death ran
        // once: one corpse, and the enemy counter at 0.
        e.GetComponent<Health>().ChangeHealth(-1, Vector2.right);   // the same frame, before the destroy
        Host.Step();
        Assert.Equal(1, Count("Corpse"));
        Assert.Equal(0, Host.Get<int>(a.EnemyCounter, "m_Count"));
    }

    [Fact]
    public void J08_BossDeathWithResetFlagBlastsAsRegularDeath()
    {
        Arena a = Build();
        GameObject boss = Target(a, new Vector3(3, 0), a.BossPrefab), near = Target(a, new Vector3(6, 1)), far = Target(a, new Vector3(12, 0));
        Host.Step();
        // The boss stands at (3, 0). The near walker at (6, 1) is about 3.16 units away, inside
        // the 5-unit blast. The far one at (12, 0) is 9 away and keeps its 3 health. The player at
        // the origin is 3 away and is still not hurt.
        boss.GetComponent<EnemyHealth>().Die(Vector2.up, 1, false);   // as a kamikaze boss's attack does
        Host.Step();
        Assert.True(near == null, "an enemy within 5 units dies in the blast");
        Assert.Equal(3, HealthOf(far));
        Assert.True(a.PlayerHealth != null && !a.PlayerHealth.Bleeding, "the player, 3 units away, is spared");
    }

    // ---------- J09 enemy behaviours ----------

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void J09_PursueAndRadiusAttack(bool kamikaze)
    {
        Arena a = Build();
        GameObject e = Spawn(a.EnemyPrefab, new Vector3(8, 0));
        // The theory runs once with the attacker surviving its hit and once with it dying as it
        // attacks.
        Host.Set(e.GetComponent<RadiusAttack>(), "m_DieWhenAttacking", kamikaze);
        Host.Run(0.5f);
        // Starting at x = 8, half a second of pursuit must close at least half a unit toward the
        // player.
        Assert.True(e.transform.position.x < 7.5f, "chases the player: x = " + e.transform.position.x);
        Assert.False(a.PlayerHealth.Bleeding);

        Host.Run(3);
        // Three more seconds allow the enemy to close in, wind up and land its hit. With kamikaze
        // set, the enemy is gone afterwards; otherwise it remains.
        Assert.True(a.PlayerHealth.Bleeding, "the windup ends in a hit inside the damage radius");
        Assert.Equal(kamikaze, e == null);
    }

    [Fact]
    public void J09_IntervalShootMoversAndEye()
    {
        Arena a = Build();
        // A shooter: Pursue paused through windup, a burst of three aimed bullets, cooldown, pursuit without shooting.
        GameObject s = Make("Shooter", new Vector3(12, 0));
        s.layer = Arena.EnemyLayer;
        s.AddComponent<SpriteRenderer>().sprite = new Sprite("shooter");
        s.AddComponent<AudioSource>();
        s.AddComponent<Rigidbody2D>().gravityScale = 0;
        Animator anim = s.AddComponent<Animator>();
        Host.Set(s.AddComponent<ProjectileGun>(), "m_Type", Projectile.ProjTypes.selfAimReg);
        Host.Set(s.GetComponent<ProjectileGun>(), "projectiles", new GameObject[3]);
        Host.Set(s.GetComponent<ProjectileGun>(), "origin", s.transform);
        Pursue pursue = Host.Set(s.AddComponent<Pursue>(), "m_Speed", 1f);
        Host.Set(pursue, "m_TurnSpeed", 1f); Host.Set(pursue, "m_TickRate", 0.2f); Host.Set(pursue, "m_Walls", Arena.Walls);
        IntervalShoot shoot = s.AddComponent<IntervalShoot>();
        // These timings match the checks below: a 0.5 s windup, bullets 0.1 s apart, a 0.5 s
        // cooldown, then 1 s of pursuit before it may shoot again, with a look for the player
        // every 0.1 s.
        foreach (var (f, v) in new[] { ("m_Windup", 0.5f), ("m_BulletInterval", 0.1f), ("m_Cooldown", 0.5f), ("m_CanShootAgain", 1f), ("m_CheckForPlayerInterval", 0.1f) })
            Host.Set(shoot, f, v);
        Host.Set(shoot, "m_BlocksSight", Arena.Walls); Host.Set(shoot, "anim", anim);
        // The state is compared through its ToString name, so the strings in the checks must match
        // the state's member names.
        string State() => Host.Get<object>(shoot, "m_State").ToString();
        int Bullets() => Count("EnemySelfAimed");

        // Bouncers: BasicEnemyPingPong between two points, PingPongMove off the walls; an eye that looks at the player.
        GameObject pp = Make("PingPong"); pp.AddComponent<SpriteRenderer>();
        Host.Set(pp.AddComponent<BasicEnemyPingPong>(), "m_LeftPoint", Make("L", new Vector3(-2, 5)).transform);
        Host.Set(pp.GetComponent<BasicEnemyPingPong>(), "m_RightPoint", Make("R", new Vector3(2, 5)).transform);
        Host.Set(pp.GetComponent<BasicEnemyPingPong>(), "m_FullPeriod", 2f);
        GameObject mover = Make("Mover", new Vector3(-10, -5));
        PingPongMove move = mover.AddComponent<PingPongMove>();
        foreach (var (f, at) in new[] { ("_top", Vector3.up), ("_bot", Vector3.down), ("_left", Vector3.left), ("_right", Vector3.right) })
            Host.Set(move, f, Make(f, mover.transform.position + at * 0.5f, mover.transform).transform);
        Host.Set(move, "_wallLayers", Arena.Walls); Host.Set(move, "speed", 8f); Host.Set(move, "_sr", mover.AddComponent<SpriteRenderer>());
        GameObject eye = Make("Eye", new Vector3(0, 5));
        eye.AddComponent<SpriteRenderer>();
        // The order is up, right, down, left. The eye at (0, 5) has the player at the origin below
        // it, so index 2 is expected.
        Sprite[] looks = { new Sprite("up"), new Sprite("right"), new Sprite("down"), new Sprite("left") };
        Host.Set(eye.AddComponent<EyeFollow>(), "m_PossibleSprites", looks);

        // By 0.2 s the shooter has seen the player and begun its windup, which pauses the pursuit
        // and sets the Windup animator trigger.
        Host.Run(0.2f);
        Assert.Equal("windup", State());
        Assert.False(pursue.Active);
        Assert.Contains("Windup", anim.Triggers);
        Assert.Equal(looks[2], eye.GetComponent<SpriteRenderer>().sprite);   // the player is below
        // At 0.7 s the 0.5 s windup is over, so the burst has begun.
        Host.Run(0.5f);
        Assert.Equal("shooting", State());
        // At 1.2 s all three bullets, 0.1 s apart, are out and the cooldown has started.
        Host.Run(0.5f);
        Assert.Equal(3, Bullets());
        Assert.Equal("cooldown", State());
        // At 1.8 s the 0.5 s cooldown is over and pursuit resumes, with shooting held back.
        Host.Run(0.6f);
        Assert.Equal("pursueNoShoot", State());
        Assert.True(pursue.Active);
        // At 2.8 s the 1 s wait is over. The player is still in sight, so a new windup begins; by
        // now an aimed bullet has hit the player.
        Host.Run(1);
        Assert.Equal("windup", State());   // back in pursuit, the player in sight: a new windup
        Assert.True(a.PlayerHealth.Bleeding, "an aimed bullet reached the player");

        // Moved to (-5, 0), the eye has the player at the origin on its right, so sprite index 1
        // is expected after the loop.
        eye.transform.position = new Vector3(-5, 0);
        var xs = new List<float>(); var flips = new HashSet<bool>(); var moves = new List<Vector3>();
        for (int i = 0; i < 240; i++)
        {
            Host.Step();
            xs.Add(pp.transform.position.x); flips.Add(pp.GetComponent<SpriteRenderer>().flipX);
            moves.Add(mover.transform.position);
        }
        Assert.Equal(looks[1], eye.GetComponent<SpriteRenderer>().sprite);   // the player is to the right
        // The ping-pong enemy spans its two points at x = -2 and 2. The 0.2 slack allows for
        // samples that miss the exact ends.
        Assert.InRange(xs.Min(), -2, -1.8f); Assert.InRange(xs.Max(), 1.8f, 2);
        // Both flip states were seen, so the sprite turned whenever the enemy changed direction.
        Assert.Equal(2, flips.Count);
        // Every recorded position lies inside the arena's half-extents, so the mover bounced off
        // each wall it reached.
        Assert.All(moves, p => Assert.True(Mathf.Abs(p.x) < Arena.HalfWidth && Mathf.Abs(p.y) < Arena.HalfHeight, "bounced inside: " + p));
        Assert.True(moves.Max(p => p.x) - moves.Min(p => p.x) > 5, "the mover travels");
    }

    [Fact]
    public void J09_PingPongTopBounceKeepsMovingAwayFromThePlayer()
    {
        Build();
        GameObject mover = Make("Mover", new Vector3(-10, 8));
        PingPongMove move = mover.AddComponent<PingPongMove>();
        foreach (var (f, at) in new[] { ("_top", Vector3.up), ("_bot", Vector3.down), ("_left", Vector3.left), ("_right", Vector3.right) })
            Host.Set(move, f, Make(f, mover.transform.position + at * 0.5f, mover.transform).transform);
        Host.Set(move, "_wallLayers", Arena.Walls); Host.Set(move, "speed", 8f); Host.Set(move, "_sr", mover.AddComponent<SpriteRenderer>());
        Host.Step();
        // At speed 8 along (-1, 1), each axis moves about 5.66 units per second. In 0.25 s the
        // mover climbs about 1.4 units from y = 8, enough for its top probe at 8.5 to meet the
        // wall at y = 9.
        Host.Set(move, "_direction", new Vector2(-1, 1).normalized * 8);   // up and left, away from the player at the origin
        Host.Run(0.25f);   // into the top wall at y = 9
        Vector2 dir = Host.Get<Vector2>(move, "_direction");
        // Only the vertical part is reversed; x stays negative, so the mover still heads away from
        // the player.
        Assert.True(dir.x < 0 && dir.y < 0, "bounced down, still away from the player: " + dir);
    }

    // ---------- J10 enemy bullets ----------

    static GameObject Firer(string name, Vector3 at)
    {
        GameObject f = Make(name, at);
        f.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
        f.AddComponent<AudioSource>();
        return f;
    }

    [Fact]
    public void J10_EnemyBullets()
    {
        Arena a = Build();
        GameObject seq = Firer("Sequenced", new Vector3(9, 0));
        var sbf = seq.AddComponent<SequencedBulletFirer>();
        // A single four-way sequence; the checks expect the firer at (9, 0) to send bullets right,
        // up, left and down.
        Host.Set(sbf, "m_BulletSequences", new[] { BulletSeqPreloader.BulletSeqs.FourWay });
        Host.Set(sbf, "m_FiringSounds", new[] { new AudioClip("pew", 0.2f) });
        GameObject aligned = Firer("Aligned", new Vector3(-6, 0));
        Transform up = Make("Up", new Vector3(-6, 1), aligned.transform).transform, down = Make("Down", new Vector3(-6, -1), aligned.transform).transform;
        // The two firing points face up (90°) and down (270°), giving one bullet each way.
        up.localEulerAngles = new Vector3(0, 0, 90); down.localEulerAngles = new Vector3(0, 0, 270);
        var abf = aligned.AddComponent<AlignedBulletFirer>();
        // The 10 s interval limits this firer to one volley during the test.
        Host.Set(abf, "_projTypes", Projectile.ProjTypes.selfPropHeat); Host.Set(abf, "_firingPositions", new[] { up, down }); Host.Set(abf, "_interval", 10f);

        // Two frames: one for Start, one for the first volleys.
        Host.Steps(2);   // Start, then the first volleys
        // The "(" right after the name keeps the heat variant out of this set, since its name
        // continues with "Heat".
        Projectile[] four = Object.FindObjectsOfType<Projectile>().Where(p => p.name.StartsWith("EnemySelfPropelled(")).ToArray();
        Projectile[] two = Object.FindObjectsOfType<Projectile>().Where(p => p.name.StartsWith("EnemySelfPropelledHeat")).ToArray();
        Assert.Equal(4, four.Length);
        Assert.Equal(2, two.Length);
        Assert.Single(seq.GetComponent<AudioSource>().PlayedOneShots);
        Vector3[] from = four.Select(p => p.transform.position).ToArray();
        Vector3[] fromTwo = two.Select(p => p.transform.position).ToArray();
        Host.Run(0.5f);
        var dirs = four.Select((p, i) => (p.transform.position - from[i]).normalized).ToList();
        foreach (Vector3 d in new[] { Vector3.right, Vector3.up, Vector3.left, Vector3.down })
            Assert.Contains(dirs, v => (v - d).magnitude < 0.01f);
        // Sorting the signs in descending order makes the check independent of which heat bullet
        // was found first.
        Assert.Equal(new[] { 1f, -1f }, two.Select((p, i) => Mathf.Sign(p.transform.position.y - fromTwo[i].y)).OrderByDescending(x => x));

        Assert.False(a.PlayerHealth.Bleeding);
        // The left-going bullet from x = 9 needs this extra time to reach the player at the
        // origin, and the player's opening invulnerability must run out first.
        Host.Run(1.2f);   // past the player's opening i-frames
        Assert.True(a.PlayerHealth.Bleeding, "the left-going bullet reached the player");
    }

    [Fact]
    public void J10_PooledBulletIsReused()
    {
        Arena a = Build();
        GameObject g = Firer("Gunner", new Vector3(10, 0));
        var gun = g.AddComponent<ProjectileGun>();
        Host.Set(gun, "m_Type", Projectile.ProjTypes.selfPropReg); Host.Set(gun, "origin", g.transform);
        Host.Step();
        gun.Fire(Vector2.right, g);
        Projectile first = Object.FindObjectsOfType<Projectile>().Single();
        // In 1.5 s the bullet travels from x = 10 into the right wall. Afterwards it is inactive
        // but still exists.
        Host.Run(1.5f);   // into the right wall: back to the pool
        Assert.False(first.gameObject.activeSelf);
        gun.Fire(Vector2.up, g);
        // Firing again reactivates that same object.
        Assert.True(first.gameObject.activeSelf);
        Assert.Single(Host.AllObjects, o => o.name == "EnemySelfPropelled(Clone)");   // reused, not rebuilt
        // The reused bullet starts again from the gun's origin at (10, 0).
        Assert.Equal(new Vector3(10, 0, 0), first.transform.position);
    }

    /// <summary>A gunner at (-10, 5) whose pooled bullets, set up by <paramref name="bullet"/>, hit enemies.</summary>
    static ProjectileGun EnemyHittingGun(Arena a, params (string, object)[] bullet)
    {
        // Edits the regular self-propelled bullet the projectile pool holds before the gun ever
        // fires, so its bullets collide with enemies.
        Projectile p = Host.Get<GameObject>(a.ProjectilePool, "m_SelfPropelledReg").GetComponent<Projectile>();
        Host.Set(p, "_actorLayers", Arena.Enemies);
        foreach (var (f, v) in bullet) Host.Set(p, f, v);
        GameObject g = Firer("Gunner", new Vector3(-10, 5));
        var gun = g.AddComponent<ProjectileGun>();
        Host.Set(gun, "m_Type", Projectile.ProjTypes.selfPropReg); Host.Set(gun, "origin", g.transform);
        Host.Step();
        return gun;
    }

    [Fact]
    public void J10_ReusedPenetratingBulletGetsItsCountBack()
    {
        Arena a = Build();
        ProjectileGun gun = EnemyHittingGun(a, ("m_Penetrate", true), ("m_PenetrateCount", 1));
        GameObject first = Target(a, new Vector3(-7, 5)), second = Target(a, new Vector3(-3, 5));
        // Each shot gets 1.5 s to fly right and return to the pool, so the second shot reuses the
        // first bullet.
        for (int shot = 0; shot < 2; shot++) { gun.Fire(Vector2.right, gun.gameObject); Host.Run(1.5f); }
        Assert.Single(Host.AllObjects, o => o.name == "EnemySelfPropelled(Clone)");
        // The first target at (-7, 5) is hit by both shots and drops from 3 to 1. The second at
        // (-3, 5) is untouched, so the reused bullet behaves on its second flight as it did on its
        // first.
        Assert.Equal(1, HealthOf(first));
        Assert.True(second != null && HealthOf(second) == 3, "each shot stops at its one hit");
    }

    [Fact]
    public void J10_ReusedExplodingBulletBlastsEarlierTargetsAgain()
    {
        Arena a = Build();
        ProjectileGun gun = EnemyHittingGun(a, ("m_Explode", true), ("m_ExplosionRadius", 2f));
        // The second target stands 1.5 units above the first, inside the 2-unit explosion radius.
        GameObject hit = Target(a, new Vector3(-7, 5)), beside = Target(a, new Vector3(-7, 6.5f));
        for (int shot = 0; shot < 2; shot++) { gun.Fire(Vector2.right, gun.gameObject); Host.Run(1); }
        Assert.Single(Host.AllObjects, o => o.name == "EnemySelfPropelled(Clone)");
        Assert.Equal(1, HealthOf(hit));
        // Each shot takes one point from both targets, so after two shots each has gone from 3 to
        // 1.
        Assert.Equal(1, HealthOf(beside));   // caught by both blasts
    }

    // ---------- J11 path grid ----------

    static Node NodeAt(Arena a, float x, float y) => Host.Get<Node[,]>(a.Grid, "m_Grid")[(int)x + 32, (int)y + 17];

    /// <summary>The arena with an inner wall at x = 5 from y = -3 to 3, the player at the origin.</summary>
    static Arena WalledArena()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        GameObject w = Make("InnerWall", new Vector3(5, 0));
        w.layer = Arena.WallLayer;
        // A 1 by 6 box at (5, 0) covers x from 4.5 to 5.5 and y from -3 to 3.
        w.AddComponent<BoxCollider2D>().size = new Vector2(1, 6);
        Host.Step();
        return a;
    }

    [Fact]
    public void J11_PathGrid()
    {
        Arena a = WalledArena();
        Assert.False(NodeAt(a, 0, 0).IsWall);
        Assert.True(NodeAt(a, 5, 0).IsWall);
        Assert.True(NodeAt(a, 20, 0).IsWall);
        Assert.True(NodeAt(a, 0, -12).IsWall);
        // The point (3.3, 2.8) falls on the node whose centre is (3, 3).
        Assert.Equal(new Vector3(3, 3), a.Grid.NodeFromWorldPosistion(new Vector3(3.3f, 2.8f)).Position);

        Host.Run(0.5f);   // a flow field tick
        Assert.Equal(0, NodeAt(a, 0, 0).FlowDistance);
        Assert.Equal(3, NodeAt(a, 3, 0).FlowDistance);
        // 15 matches a route of single node steps: 3 up from (8, 1) to y = 4 above the wall, 8
        // left to x = 0, then 4 down to the origin.
        Assert.Equal(15, NodeAt(a, 8, 1).FlowDistance);   // round the inner wall's top
        Assert.Equal(Vector2.left, NodeAt(a, 3, 0).FlowVector);
        Assert.Equal(new Vector2(-1, 1).normalized, NodeAt(a, 8, 1).FlowVector);

        // An obstacle enemy (_remakeGrid): it marks its nodes at start, and its death queues a rebuild.
        GameObject crate = Target(a, new Vector3(0, 5));
        crate.layer = Arena.WallLayer;
        // With _remakeGrid set and the crate on the wall layer, it counts as an obstacle when the
        // grid marks its nodes.
        Host.Set(crate.GetComponent<EnemyHealth>(), "_remakeGrid", true);
        Host.Step();
        Assert.True(NodeAt(a, 0, 5).IsWall);
        crate.GetComponent<Health>().ChangeHealth(-10, Vector2.up);
        // Death queues the rebuild at once, but the rebuild runs later; the two frames below allow
        // for that.
        Assert.True(a.PublicVars.GridRemakeQueued);
        Host.Steps(2);
        Assert.False(NodeAt(a, 0, 5).IsWall);

        // Spawners place their prefab on free nodes.
        GameObject box = Host.NewPrefab("Box");
        GameObject spawners = Make("Spawners"), room = Make("Room");
        var random = Make("RandomCrates", default, spawners.transform).AddComponent<RandomCrateSpawner>();
        Host.Set(random, "toSpawn", box); Host.Set(random, "interval", 0.1f);
        var nearest = Make("Nearest", default, room.transform).AddComponent<SpawnOnNearestNode>();
        // The nearest-node spawner aims at (3.3, 2.8), which snaps to node (3, 3) as checked
        // earlier. Its 10 s interval allows one box during the test.
        Host.Set(nearest, "toSpawn", box); Host.Set(nearest, "interval", 10f); Host.Set(nearest, "spawnPos", Make("At", new Vector3(3.3f, 2.8f)).transform);
        Host.Run(1);
        GameObject[] boxes = Host.AllObjects.Where(o => o.name == "Box(Clone)").ToArray();
        Assert.Equal(1, boxes.Count(b => b.transform.parent == room.transform && b.transform.position == new Vector3(3, 3)));
        // A 0.1 s interval over one second should give at least ten boxes.
        Assert.True(boxes.Length >= 10);
        Assert.All(boxes, b => Assert.False(a.Grid.NodeFromWorldPosistion(b.transform.position).IsWall));
    }

    [Fact]
    public void J11_QuarterRadiusGridCoversTheArena()
    {
        Arena a = ArenaScene.Build(waves: false, music: false);
        // The radius is set before the first frame, so the grid is built at the finer size.
        Host.Set(a.Grid, "m_NodeRadius", 0.25f);
        Host.Step();
        Node[,] grid = Host.Get<Node[,]>(a.Grid, "m_Grid");
        Assert.Equal(new[] { 130, 70 }, new[] { grid.GetLength(0), grid.GetLength(1) });
        Assert.True(a.Grid.NodeFromWorldPosistion(new Vector3(20, 5)).IsWall);   // the right wall
        // At this radius, node centres sit on quarter values, so (13.8, 7.8) falls on (13.75,
        // 7.75).
        Assert.Equal(new Vector3(13.75f, 7.75f), a.Grid.NodeFromWorldPosistion(new Vector3(13.8f, 7.8f)).Position);
        Host.Run(0.5f);   // a flow field tick over the whole grid
        // The distance counts steps on the finer grid, so 44 is larger than the 21.6 units of x
        // plus y to the origin.
        Assert.Equal(44, a.Grid.NodeFromWorldPosistion(new Vector3(13.8f, 7.8f)).FlowDistance);
    }

    [Fact]
    public void J11_PursueFollowsFlowWhenSightIsBlocked()
    {
        Arena a = WalledArena();
        Host.Run(0.5f);
        GameObject hidden = Spawn(a.EnemyPrefab, new Vector3(8, 1)), seen = Spawn(a.EnemyPrefab, new Vector3(-8, 1));
        Host.Run(0.6f);
        Assert.False(hidden.GetComponent<Pursue>().CanSeeTarget());
        // The hidden walker at (8, 1) has the inner wall between it and the player, so it follows
        // the flow up and left. The walker at (-8, 1) has a clear line and heads down toward the
        // origin.
        Assert.True(hidden.transform.position.y > 1.3f, "up the flow field round the wall: " + hidden.transform.position);
        Assert.True(seen.transform.position.y < 1 && seen.transform.position.x > -7.5f, "straight at the player: " + seen.transform.position);
    }
}
