/*
 * Tests three game modes by building small scenes in the fake host, then driving frames and input
 * and reading private state back. The modes are a sea time trial on a Perlin-noise cave, a
 * roguelite layout of gated rooms, and zone triggers that move the camera and the pathfinding
 * grid. Builder helpers create GameObjects and write private serialized fields by name through
 * Host.Set, so a renamed field fails only when a test runs. Host.Step, Steps and Run advance time,
 * and Host.Get reads the results. BuildWorld supplies the player, GameManager and AStarGrid that
 * both the room and zone tests need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary>J33 sea time trial, J34 roguelite rooms, J35 zone transitions.</summary>
public class ModesTests : SceneTest
{
    /// <summary>
    /// xUnit creates a fresh instance for every test, so clearing here gives each test its own log
    /// for the "Failed due to" and "Error:" checks.
    /// </summary>
    public ModesTests()
    {
        Debug.Logs.Clear();
    }

    // ---------- J33 sea time trial ----------

    class Sea
    {
        /// <summary>
        /// Handles to the parts BuildSea creates, kept so that tests can assert on them afterwards.
        /// </summary>
        public PerlinNoiseLevelGen Gen; public Tilemap Map; public Tile Temp, Final, Flood;
        public SeaManager Manager; public Text Coins, End, Best; public GameObject Huzzah, Cover;
        public GravityOld Swimmer; public Animator Anim;
    }

    /// <summary>
    /// Builds a generator, prop filler, SeaManager and swimmer, and sets only fields, so nothing
    /// runs until the host steps. A null seed turns m_UseSeed off and leaves m_Seed at 0, letting
    /// the generator choose its own seed. A given seed turns m_UseSeed on and pins the layout.
    /// m_Threshold2 defaults to 1, and J33_AboveThreshold relies on that default.
    /// </summary>
    static Sea BuildSea(Vector3 swimmerAt, float threshold = 0.55f, float scale = 0.15f, int minArea = 150, int? seed = null)
    {
        // Three separate Tile instances let tests tell by reference which pass last wrote a cell,
        // as the Assert.Same on Final does.
        var s = new Sea { Temp = new Tile(), Final = new Tile(), Flood = new Tile() };
        s.Map = Make("Walls").AddComponent<Tilemap>();
        // Seaweed is the only prop, so its clones are named "Seaweed(Clone)", the name the sea
        // tests search for.
        GameObject weed = Host.NewPrefab("Seaweed");
        Host.Set(weed.AddComponent<Seaweed>(), "m_Sprite", weed.AddComponent<SpriteRenderer>());
        Host.Set(weed.GetComponent<Seaweed>(), "m_MaxHeight", 5f);
        var props = Make("Props").AddComponent<FillMapWithProps>();
        Host.Set(props, "m_Props", new[] { weed });
        Host.Set(props, "m_Density", 0.1f);
        // The prop filler uses the same corner as the generator's m_BottomRightCorner, so props
        // are laid over the same cells as the map.
        Host.Set(props, "m_Corner", new Vector2Int(-20, -12));

        s.Gen = Make("Generator").AddComponent<PerlinNoiseLevelGen>();
        // Map of 40 by 24 cells with a one-cell border; m_FillHoles and m_MinimumFloorArea are the
        // checks that the retry and failing-seed tests push against.
        var fields = new Dictionary<string, object> {
            ["m_Width"] = 40, ["m_Height"] = 24, ["m_BorderX"] = 1, ["m_BorderY"] = 1, ["m_BottomRightCorner"] = new Vector2Int(-20, -12),
            ["m_Threshold"] = threshold, ["m_Threshold2"] = 1f, ["m_ScaleX"] = scale, ["m_ScaleY"] = scale, ["m_FillHoles"] = true,
            ["m_MinimumFloorArea"] = minArea, ["m_UseSeed"] = seed.HasValue, ["m_Seed"] = seed ?? 0, ["m_Props"] = props, ["m_Map"] = s.Map,
            ["m_MapWallSide"] = Make("Shadows").AddComponent<Tilemap>(), ["m_TempTile"] = s.Temp, ["m_FinalTile"] = s.Final,
            ["m_ShadowTile"] = new Tile(), ["m_FloodTile"] = s.Flood };
        foreach (var f in fields) Host.Set(s.Gen, f.Key, f.Value);

        s.Manager = Make("SeaManager").AddComponent<SeaManager>();
        Text NewText(string name) => Make(name).AddComponent<Text>();
        // Huzzah starts hidden; J33 expects it to appear only after the last coin is taken.
        s.Huzzah = Make("Huzzah"); s.Huzzah.SetActive(false);
        Host.Set(s.Manager, "m_CoinText", s.Coins = NewText("Coins"));
        Host.Set(s.Manager, "m_TimeText", NewText("Time"));
        Host.Set(s.Manager, "m_EndTimeText", s.End = NewText("End"));
        Host.Set(s.Manager, "m_BestTimeText", s.Best = NewText("Best"));
        Host.Set(s.Manager, "m_Huzzah", s.Huzzah);

        GameObject diver = Make("Swimmer", swimmerAt);
        diver.AddComponent<SpriteRenderer>(); diver.AddComponent<AudioSource>();
        s.Anim = diver.AddComponent<Animator>();
        s.Swimmer = diver.AddComponent<GravityOld>();
        // Sea cover object the swimmer toggles; the water-level theory expects it active only
        // above water.
        s.Cover = Make("SeaCover");
        Host.Set(s.Swimmer, "m_SeaCover", s.Cover);
        Host.Set(s.Swimmer, "m_Drag", 2f);
        Host.Set(s.Swimmer, "m_HalfBounds", new Vector2(0.5f, 0.5f));
        Host.Set(s.Swimmer, "m_Inset", 0.1f);
        var move = diver.AddComponent<Movement>();
        Host.Set(move, "m_MaxSpeed", 5f); Host.Set(move, "m_Acceleration", 20f); Host.Set(move, "m_BrakingFactor", 5f);
        Host.Set(move, "m_Anim", s.Anim);
        // Jump force 6 is the exact velocity the water-level theory expects after one boost.
        Host.Set(diver.AddComponent<InfiniteJump>(), "m_JumpForce", 6f);
        Make("Vars").AddComponent<PublicVars>().Player = diver.transform;
        Make("Camera").AddComponent<CameraFollow>().enabled = false; // only its Shake is used here
        return s;
    }

    /// <summary>
    /// A coin with a one-unit pickup distance; the caller keeps it so a test can move it later.
    /// </summary>
    static Coin PlaceCoin(Vector3 at)
    {
        var coin = Make("Coin", at).AddComponent<Coin>();
        Host.Set(coin, "m_TriggerDistance", 1f);
        return coin;
    }

    [Fact]
    public void J33_SeaTimeTrial()
    {
        Sea s = BuildSea(new Vector3(0, -3));
        PlaceCoin(new Vector3(2, -2.5f)); PlaceCoin(new Vector3(6, -1.5f));
        // Three steps let the SeaManager count the coins, which gives the coin text "2".
        Host.Steps(3);
        Assert.Equal("2", s.Coins.text);

        // Pressing G starts the run; the assert below expects m_TimeStarted to equal Time.time of
        // that same frame.
        Input.PressKey(KeyCode.G);
        Host.Step();
        Input.ReleaseKey(KeyCode.G);
        float started = Time.time;
        Assert.Equal(started, Host.Get<float>(s.Manager, "m_TimeStarted"));
        Assert.True(s.Map.CellCount > 0);
        // After generation every filled cell holds the final tile, so no temp or flood tile
        // remains.
        Assert.All(s.Map.UsedCells, c => Assert.Same(s.Final, s.Map.GetTile(c)));
        Assert.False(s.Map.HasTile(Vector3Int.zero)); // the centre cell is open
        var weeds = Host.AllObjects.Where(g => g.name == "Seaweed(Clone)").ToList();
        Assert.NotEmpty(weeds);
        // Every seaweed clone must stand on an open cell, never inside a wall.
        Assert.All(weeds, w => Assert.False(s.Map.HasTile(s.Map.WorldToCell(w.transform.position))));

        // Swim right under water: the buoyancy lifts the swimmer, and the coins on its way are collected.
        Input.PressButton("Right");
        // After 0.6 s the first coin at (2, -2.5) is taken but the one at (6, -1.5) is not, so one
        // coin remains and Huzzah stays hidden.
        Host.Run(0.6f);
        Assert.Equal("1", s.Coins.text);
        Assert.False(s.Huzzah.activeSelf);
        Host.Run(1.2f);
        Input.ReleaseButton("Right");

        Vector3 p = s.Swimmer.transform.position;
        // The swimmer has passed x = 5 and risen above its start at y = -3, which is where
        // buoyancy under water shows.
        Assert.True(p.x > 5 && p.y > -3, p.ToString());
        Assert.Equal("0", s.Coins.text);
        Assert.True(s.Huzzah.activeSelf);
        float best = PlayerPrefs.GetFloat("Score");
        // The stored best time must be at least one second and no more than the time elapsed since
        // the start.
        Assert.InRange(best, 1f, Time.time - started);
        Assert.Equal(SeaManager.GetFormattedTimeString(best), s.Best.text);
        Assert.Equal(s.Best.text, s.End.text);
    }

    [Theory]
    [InlineData(-3f, true)]   // under water: buoyancy, and the boost works
    [InlineData(3f, false)]   // above water: gravity, and no boost
    public void J33_WaterLevelDecidesGravityAndBoost(float y, bool underWater)
    {
        // y = -3 starts the swimmer under water and y = 3 above it, as the InlineData comments
        // state.
        Sea s = BuildSea(new Vector3(0, y));
        Host.Run(0.5f);
        // Positive rise after half a second means buoyancy; negative means gravity.
        float rise = s.Swimmer.transform.position.y - y;
        Assert.Equal(underWater, rise > 0);
        Assert.Equal(!underWater, s.Cover.activeSelf);

        Input.PressButton("Jump");
        Host.Step();
        Assert.Equal(underWater, s.Anim.Triggers.Contains("Boost"));
        // Only the boost sets the velocity to exactly 6; above water it keeps its falling value.
        Assert.Equal(underWater, s.Swimmer.Velocity == 6f); // one boost's worth, else still falling
        // A boost also shakes the camera for 0.125 s, read from CameraFollow.instance.
        Assert.Equal(underWater ? 0.125f : 0f, Host.Get<float>(CameraFollow.instance, "shakeDuration"));
    }

    [Fact]
    public void J33_MapFailingItsChecksIsRetriedAndItsSeedReproducesIt()
    {
        // With threshold 0.5, scale 0.3 and a 400-cell minimum floor area, unseeded generation is
        // expected to log at least one failed attempt before a map is accepted.
        Sea s = BuildSea(new Vector3(0, -3), 0.5f, 0.3f, 400);
        s.Gen.Generate();
        Host.Step();
        Assert.Contains(Debug.Logs, l => l.StartsWith("Failed due to"));
        Assert.False(s.Map.HasTile(Vector3Int.zero));
        var cells = s.Map.UsedCells.ToHashSet();
        // m_Seed read after generation holds the seed of the accepted map.
        int seed = Host.Get<int>(s.Gen, "m_Seed");

        Debug.Logs.Clear();
        // Turning m_UseSeed on and generating again must rebuild the identical cell set without
        // logging any failure.
        Host.Set(s.Gen, "m_UseSeed", true);
        s.Gen.Generate();
        Host.Step();
        Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("Failed due to"));
        Assert.True(cells.SetEquals(s.Map.UsedCells));
    }

    [Theory]
    [InlineData(1002000, "Seed does not have a space in the middle")]
    [InlineData(1001000, "Seed does not contain enough floor area")]
    public void J33_FailingSeedIsReportedAndTheRunNotStarted(int seed, string error)
    {
        Sea s = BuildSea(new Vector3(0, -3), 0.5f, 0.3f, 400, seed);
        // Two steps let start-up run before the explicit Generate call.
        Host.Steps(2);
        s.Gen.Generate();
        Host.Step();
        Assert.Contains("Error: " + error + " with these settings!", Debug.Logs);
        // m_TimeStarted still 0 and no seaweed show that a failed seed neither starts the timer
        // nor places props.
        Assert.Equal(0f, Host.Get<float>(s.Manager, "m_TimeStarted"));
        Assert.DoesNotContain(Host.AllObjects, g => g.name == "Seaweed(Clone)");
    }

    [Theory]
    [InlineData(0.5f, false)]
    [InlineData(100f, true)]
    public void J33_BestTimeKeptOnlyWhenBetter(float previousBest, bool beaten)
    {
        Sea s = BuildSea(new Vector3(0, -3));
        PlayerPrefs.SetFloat("Score", previousBest);
        // The coin sits far above at (0, 20), so nothing is collected until the test moves it onto
        // the swimmer.
        Coin coin = PlaceCoin(new Vector3(0, 20));
        Host.Step();
        // Initialize starts the run directly, without the G key.
        s.Manager.Initialize();
        Host.Run(2f);
        // Placing the only coin on the swimmer ends the run after about two seconds.
        coin.transform.position = s.Swimmer.transform.position;
        Host.Step();
        float best = PlayerPrefs.GetFloat("Score");
        // A previous best of 0.5 s beats the two-second run and stays; 100 s is beaten and
        // replaced.
        Assert.Equal(beaten, best != previousBest);
        Assert.Equal(SeaManager.GetFormattedTimeString(best), s.Best.text);
        // The end text shows the two-second run whether or not it became the new best.
        Assert.StartsWith("00:02:", s.End.text);
    }

    [Fact]
    public void J33_AboveThresholdIgnoresTheUnusedSecondThreshold()
    {
        // Builds a fresh scene with a fixed seed and the given m_Threshold2, then returns the
        // cells it generates.
        HashSet<Vector3Int> Cave(float threshold2)
        {
            Host.NewScene();
            Sea s = BuildSea(new Vector3(0, -3), seed: 3000000);
            Host.Set(s.Gen, "m_Threshold2", threshold2);
            Host.Steps(2);
            s.Gen.Generate();
            Host.Step();
            return s.Map.UsedCells.ToHashSet();
        }
        HashSet<Vector3Int> cave = Cave(1f);
        Assert.NotEmpty(cave);
        Assert.True(cave.SetEquals(Cave(0f))); // left at its default, the second threshold changes nothing
    }

    // ---------- shared: the player, GameManager and its grid ----------

    static GameObject BuildWorld()
    {
        // The "Player" tag and the collider are what the room and zone code see; the Rigidbody2D
        // has zero gravity so positions set by tests stay put.
        GameObject player = Make("Player");
        player.tag = "Player";
        player.AddComponent<Gravity>().enabled = false; // the flight is J01's; the host moves the player here
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<Rigidbody2D>().gravityScale = 0;

        Host.Set(Make("Grid").AddComponent<AStarGrid>(), "m_NodeRadius", 0.5f);
        GameObject managers = Make("Managers");
        var zones = managers.AddComponent<ZoneDataManager>();
        // A single zone entry, Mechanical; J35 expects that zone's name to appear in VisitedZones.
        Host.Set(zones, "_zoneDatas", new[] { new ZoneData { Zone = Zone.Mechanical, Music = new AudioClip() } });
        var gm = managers.AddComponent<GameManager>();
        gm.ZoneDataManager = zones;
        gm.AchievementManager = managers.AddComponent<AchievementManager>();
        Host.Set(gm, "_arenas", new List<ArenaData> { new ArenaData { ArenaObject = Make("Arena"), DecalObjects = new GameObject[0] } });
        // Plain objects and Texts for the HUD fields GameManager references.
        foreach (string f in new[] { "_miniHUD", "_blackLightGrid", "escapeIndicator" }) Host.Set(gm, f, Make(f));
        foreach (string f in new[] { "escapeIndicatorText", "_speedrunText" }) Host.Set(gm, f, Make(f).AddComponent<Text>());
        return player;
    }

    // ---------- J34 roguelite rooms ----------

    static readonly string[] Sides = { "Up", "Down", "Left", "Right" };

    /// <summary>
    /// A room prefab with bounds (8, 5), a wall and a gate child per side, and the given number of
    /// enemies. Each enemy has 1 health and m_BypassRegularDeath set, with "Bit" as its hurt spawn
    /// and corpse.
    /// </summary>
    static GameObject RoomPrefab(string name, int enemies)
    {
        GameObject room = Host.NewPrefab(name);
        var ro = room.AddComponent<RoomObject>();
        Host.Set(ro, "_bounds", new Vector2(8, 5));
        foreach (string side in Sides)
        {
            Host.Set(ro, "_blocker" + side, Make("Wall" + side, default, room.transform));
            Host.Set(ro, "_laser" + side, Make("Gate" + side, default, room.transform));
        }
        GameObject bit = Host.NewPrefab("Bit");
        for (int i = 0; i < enemies; i++)
        {
            // Enemies are spread one unit apart along y = 2 inside the room.
            GameObject e = Make("Enemy", new Vector3(i, 2), room.transform);
            e.AddComponent<SpriteRenderer>();
            var eh = e.AddComponent<EnemyHealth>();
            Host.Set(eh, "m_MaxHealth", 1f); Host.Set(eh, "m_BypassRegularDeath", true);
            Host.Set(eh, "m_HurtSpawn", bit); Host.Set(eh, "m_Corpse", bit);
        }
        return room;
    }

    /// <summary>
    /// Builds the world plus a picker with one Empty and one Basic prefab. With three rooms to
    /// place and zero chances for empty and dummy rooms, every placed room apart from the start is
    /// expected to be Basic. One step starts the components, then pressing G for a frame builds the
    /// layout.
    /// </summary>
    static (RoomManager, GameObject) BuildRooms(int enemiesPerRoom, params Vector2Int[] blocked)
    {
        GameObject player = BuildWorld();
        var picker = Make("Picker").AddComponent<RoomPicker>();
        Host.Set(picker, "_rooms", new List<RoomList> {
            new RoomList { Type = RoomType.Empty, List = new List<GameObject> { RoomPrefab("EmptyRoom", 0) } },
            new RoomList { Type = RoomType.Basic, List = new List<GameObject> { RoomPrefab("BattleRoom", enemiesPerRoom) } } });
        var rm = Make("Rooms").AddComponent<RoomManager>();
        Host.Set(rm, "_roomsToPlacePublic", 3);
        Host.Set(rm, "_chanceToPlaceEmptyRoom", 0f);
        Host.Set(rm, "_chanceToPlaceDummyRoom", 0f);
        // Cells listed here start out blocked; the blocked-cells test expects Dummy rooms in them.
        Host.Set(rm, "_initialBlockedPositions", blocked.ToList());
        foreach (string m in new[] { "_mapMarker", "_dummyMapMarker", "_potentialMarker", "_emptyMarker", "_battleMarker", "_storeMarker" })
            Host.Set(rm, m, Host.NewPrefab(m));
        Host.Step();
        Input.PressKey(KeyCode.G);
        Host.Step();
        Input.ReleaseKey(KeyCode.G);
        return (rm, player);
    }

    /// <summary>
    /// The placed rooms, keyed by grid position, read from the manager's private dictionary.
    /// </summary>
    static Dictionary<Vector2Int, Room> Layout(RoomManager rm) => Host.Get<Dictionary<Vector2Int, Room>>(rm, "_placedRooms");

    /// <summary>
    /// A side reads as wall while its blocker still exists, gate once only its laser remains, and
    /// open once both are destroyed, using Unity's null test for destroyed objects.
    /// </summary>
    static string SideState(RoomObject ro, string side) =>
        Host.Get<GameObject>(ro, "_blocker" + side) != null ? "wall" : Host.Get<GameObject>(ro, "_laser" + side) != null ? "gate" : "open";

    /// <summary>
    /// Same order as Sides, so index i pairs a direction with its side name.
    /// </summary>
    static readonly Vector2Int[] Steps4 = { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };

    /// <summary>
    /// Each side facing a placed room must be in openSide, and every other side must be a wall. For
    /// example, a room at (0, 0) with a neighbour only at (1, 0) expects Right to match openSide
    /// and Up, Down and Left to be walls.
    /// </summary>
    static void AssertSides(RoomManager rm, Vector2Int at, string openSide)
    {
        RoomObject ro = Layout(rm)[at].RoomObjectScript;
        for (int i = 0; i < 4; i++)
            Assert.Equal(Layout(rm).ContainsKey(at + Steps4[i]) ? openSide : "wall", SideState(ro, Sides[i]));
    }

    /// <summary>
    /// Deals the single point of health, then waits two steps for the death and the room's gate
    /// update to take effect.
    /// </summary>
    static void Kill(EnemyHealth enemy)
    {
        enemy.ChangeHealth(-1, Vector2.up);
        Host.Steps(2);
    }

    [Fact]
    public void J34_RogueliteRooms()
    {
        (RoomManager rm, GameObject player) = BuildRooms(1);
        var layout = Layout(rm);
        // Four rooms: the start room plus the three placed.
        Assert.Equal(4, layout.Count);
        Assert.Equal(RoomType.Empty, layout[Vector2Int.zero].RoomType);
        // Map markers sit at the grid positions of the Basic rooms, compared as sorted world
        // points.
        var basics = layout.Where(r => r.Value.RoomType == RoomType.Basic).Select(r => (Vector3)(Vector2)r.Key).ToList();
        Assert.Equal(basics.OrderBy(v => v.x).ThenBy(v => v.y),
            Host.AllObjects.Where(g => g.name == "_mapMarker(Clone)").Select(g => g.transform.position).OrderBy(v => v.x).ThenBy(v => v.y));
        Assert.Single(Host.AllObjects, g => g.name == "_emptyMarker(Clone)" && g.transform.position == Vector3.zero);
        // One potential marker is expected for each entry in _potentialPositions.
        Assert.Equal(Host.Get<List<Vector2Int>>(rm, "_potentialPositions").Count, Host.AllObjects.Count(g => g.name == "_potentialMarker(Clone)"));
        AssertSides(rm, Vector2Int.zero, "open"); // the Empty start room opens at once
        Assert.Equal(Vector3.zero, player.transform.position);

        // Leave the start room toward a neighbour: the player enters it on the opposite side.
        int i = LeaveStartRoom(rm, player, true);
        Assert.Equal(Steps4[i], rm.CurrentPosition);
        // The player lands inside the new room on the side it came from. Moving right gives (-6.5,
        // 0), and moving up gives (0, -3.5).
        Assert.Equal((Vector3)(Vector2)(-Steps4[i]) * (Steps4[i].x != 0 ? 6.5f : 3.5f), player.transform.position);
        Assert.False(layout[Vector2Int.zero].Object.activeSelf);

        Host.Step(); // the room's enemy starts and registers
        // While the room's enemy lives, every side that faces a room shows a gate.
        AssertSides(rm, Steps4[i], "gate");
        Kill(rm.CurrentRoomObject.GetComponentInChildren<EnemyHealth>());
        AssertSides(rm, Steps4[i], "open");
    }

    /// <summary>Waits out the room's grace second, then moves the player past its edge toward a side that has (or lacks) a room.</summary>
    static int LeaveStartRoom(RoomManager rm, GameObject player, bool toARoom)
    {
        // Takes the first direction, in Steps4 order, whose cell does or does not hold a room.
        int i = Array.FindIndex(Steps4, d => Layout(rm).ContainsKey(d) == toARoom);
        Host.Run(1.1f);
        // Ten units out passes both half-extents of the (8, 5) room bounds.
        player.transform.position = (Vector3)(Vector2)Steps4[i] * 10;
        Host.Step();
        return i;
    }

    [Fact]
    public void J34_GatesStayShutWhileAnEnemyLives()
    {
        (RoomManager rm, GameObject player) = BuildRooms(2);
        Vector2Int next = Steps4[LeaveStartRoom(rm, player, true)];
        Host.Step();
        EnemyHealth[] enemies = rm.CurrentRoomObject.GetComponentsInChildren<EnemyHealth>();
        Assert.Equal(2, enemies.Length);
        // One of two enemies dead leaves the gates shut; only the second kill opens them.
        Kill(enemies[0]);
        AssertSides(rm, next, "gate");
        Kill(enemies[1]);
        AssertSides(rm, next, "open");
    }

    [Fact]
    public void J34_BlockedCellsBesideTheStartAreNeverPicked()
    {
        (RoomManager rm, _) = BuildRooms(1, Vector2Int.up, Vector2Int.right);
        // Three Basic rooms are still placed even with two start neighbours blocked, and those two
        // cells hold Dummy rooms.
        Assert.Equal(3, Layout(rm).Count(r => r.Value.RoomType == RoomType.Basic));
        Assert.All(new[] { Vector2Int.up, Vector2Int.right }, p => Assert.Equal(RoomType.Dummy, Layout(rm)[p].RoomType));
    }

    [Fact]
    public void J34_LeavingTowardNoRoomStaysInTheRoom()
    {
        (RoomManager rm, GameObject player) = BuildRooms(1);
        // Stepping out toward an empty cell keeps the current position and room, and the player is
        // not moved back.
        int i = LeaveStartRoom(rm, player, false);
        Assert.Equal(Vector2Int.zero, rm.CurrentPosition);
        Assert.True(Layout(rm)[Vector2Int.zero].Object.activeSelf);
        Assert.Equal((Vector3)(Vector2)Steps4[i] * 10, player.transform.position);
    }

    [Theory]
    [InlineData("Random", 0, "Wall")]
    [InlineData("Random", 1, "Pit")]
    [InlineData("Random", 2, null)]
    [InlineData("Classic", 0, null)]
    public void J34_LevelRandomiserFillsSpawnPoints(string arena, int thing, string expected)
    {
        PlayerPrefs.SetString("Arena", arena);
        var lr = Make("Randomiser").AddComponent<LevelRandomiser>();
        // SpawnThings is a non-public nested enum, reached by reflection so a typed one-element
        // array can be assigned to the private list.
        Type things = typeof(LevelRandomiser).GetNestedType("SpawnThings", System.Reflection.BindingFlags.NonPublic);
        Array list = Array.CreateInstance(things, 1);
        list.SetValue(Enum.ToObject(things, thing), 0);
        Host.Set(lr, "m_SpawnChanceList", list);
        Host.Set(lr, "m_Wall", Host.NewPrefab("Wall"));
        Host.Set(lr, "m_Pit", Host.NewPrefab("Pit"));
        Host.Set(lr, "m_SpawnPositions", new[] { Make("A", new Vector3(1, 2)).transform, Make("B", new Vector3(-3, 4)).transform });
        Host.Step();
        var placed = Host.AllObjects.Where(g => g.name.EndsWith("(Clone)")).ToList();
        if (expected == null) Assert.Empty(placed);
        else Assert.Equal(new[] { new Vector3(1, 2), new Vector3(-3, 4) }, placed.Where(g => g.name == expected + "(Clone)").Select(g => g.transform.position));
    }

    // ---------- J35 zone transitions ----------

    static CameraFollow BuildCamera(GameObject player)
    {
        var cf = Make("CameraRig").AddComponent<CameraFollow>();
        cf.target = player;
        cf.cam = Make("Cam");
        // Shake dampening of 1, with the grid and player set as private references, is all the
        // camera needs for J35.
        cf.shakeDampening = 1;
        Host.Set(cf, "_grid", AStarGrid.instance);
        Host.Set(cf, "_player", player.transform);
        return cf;
    }

    /// <summary>
    /// The trigger object is kept inactive while its fields are set, so its start-up code only runs
    /// after SetActive(true) with them in place.
    /// </summary>
    static SceneTrigger BuildTrigger(Vector3 at, Vector2Int room, Zone zone)
    {
        GameObject g = Make("Trigger" + room, at);
        g.SetActive(false);
        g.AddComponent<BoxCollider2D>().isTrigger = true;
        var st = g.AddComponent<SceneTrigger>();
        // The trigger covers a single room cell.
        st._mins = st._maxs = room;
        Host.Set(st, "_zone", zone);
        // The elevation is room.y + 7, so room (1, 0) gives the 7 that J35 asserts.
        Host.Set(st, "_mapPosY", room.y + 7);
        // Contents one unit above the trigger, as a child; they are expected to stay hidden until
        // the player enters.
        Host.Set(st, "_toSpawnOnTrigger", Make("Contents", at + Vector3.up, g.transform));
        g.SetActive(true);
        return st;
    }

    static GameObject Spawned(SceneTrigger st) => Host.Get<GameObject>(st, "_spawned");

    [Fact]
    public void J35_ZoneTransition()
    {
        GameObject player = BuildWorld();
        CameraFollow cf = BuildCamera(player);
        SceneTrigger st = BuildTrigger(new Vector3(40, 0), new Vector2Int(1, 0), Zone.Mechanical);
        AStarGrid grid = AStarGrid.instance;
        // Walls are read from layer 8, the layer of the wall collider placed at (34.5, 3).
        Host.Set(grid, "m_WallMask", (LayerMask)(1 << 8));
        GameObject indicator = Make("Indicator");
        Host.Set(grid, "indicator", indicator);
        Make("Wall", new Vector3(34.5f, 3)).AddComponent<BoxCollider2D>().gameObject.layer = 8;
        Host.Steps(2);
        Assert.False(st.transform.Find("Contents").gameObject.activeSelf);

        player.transform.position = new Vector3(40, 0);
        Host.Step();
        Assert.Contains("Mechanical", GameManager.instance.VisitedZones.data);
        // For room (1, 0) the camera's x and y limits collapse to 30 and 0, which pins it at (30,
        // 0); that position is checked after the glide.
        Assert.Equal(new[] { 30f, 30f, 0f, 0f }, new[] { "minX", "maxX", "minY", "maxY" }.Select(f => Host.Get<float>(cf, f)));
        // The grid is snapped to (15, -8.5) and is 30 nodes wide for the new room.
        Assert.Equal(new Vector2(15, -8.5f), Host.Get<Vector2>(grid, "m_GridSnappedPosition"));
        Assert.Equal(30, Host.Get<int>(grid, "m_GridSizeX"));
        // A free point in the room maps to the node at that same point, for example (25.5, -1).
        Assert.Equal(new Vector3(25.5f, -1), grid.NodeFromWorldPosistion(new Vector3(25.5f, -1)).Position);   // a room point: its own node
        Node beside = grid.NodeFromWorldPosistion(new Vector3(34.5f, 3));   // the wall's node: a free neighbour instead
        Assert.Equal(beside.Position, indicator.transform.position);
        Assert.False(beside.IsWall);
        // The replacement node lies exactly one unit from the wall point, to three decimals.
        Assert.Equal(1, (beside.Position - new Vector3(34.5f, 3)).magnitude, 3);
        Assert.True(Spawned(st).activeInHierarchy);
        Assert.Same(st.transform, Spawned(st).transform.parent);
        Assert.Same(st, Host.Get<SceneTrigger>(GameManager.instance, "_sceneTrigger"));
        // The elevation 7 comes from _mapPosY of the trigger just entered.
        Assert.Equal(7, Host.Get<int>(GameManager.instance, "_currentSceneElevation"));

        // The camera glides to the new room on unscaled time while game time stands still.
        float frozenAt = Time.time;
        // At 0.375 s the glide is partway done: the camera is between x 10 and 20, with timeScale
        // still 0.
        Host.Run(0.375f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(frozenAt, Time.time);
        Assert.InRange(cf.transform.position.x, 10f, 20f);
        // Another half second ends the glide, restores timeScale 1 and leaves the camera at its
        // pinned point.
        Host.Run(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new Vector3(30, 0), cf.transform.position);
        Assert.True(Time.time > frozenAt);
    }

    [Fact]
    public void J35_NextRoomClearsTheLastAndSameRoomDoesNotTransition()
    {
        GameObject player = BuildWorld();
        BuildCamera(player);
        SceneTrigger first = BuildTrigger(new Vector3(40, 0), new Vector2Int(1, 0), Zone.Starting);
        SceneTrigger second = BuildTrigger(new Vector3(70, 0), new Vector2Int(2, 0), Zone.Starting);
        Host.Steps(2);
        player.transform.position = new Vector3(40, 0);
        // One second of running is enough for each transition to finish.
        Host.Run(1f);
        GameObject firstContents = Spawned(first);
        player.transform.position = new Vector3(70, 0);
        Host.Run(1f);
        Assert.True(firstContents == null); // the room left behind is cleared when the transition ends
        GameObject secondContents = Spawned(second);
        Assert.True(secondContents.activeInHierarchy);

        // Out and back into the same room's trigger: no transition, no respawn.
        player.transform.position = new Vector3(60, 0);
        Host.Step();
        player.transform.position = new Vector3(70, 0);
        Host.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(secondContents, Spawned(second));
        // Both triggers are in the Starting zone, so it is listed only once.
        Assert.Equal(new[] { "Starting" }, GameManager.instance.VisitedZones.data);
    }
}
