/*
 * Runs one arena session as a scene singleton. Awake builds the tracking lists and freezes time.
 * Start restores time, applies HUD and background prefs and picks an enabled arena at random.
 * Update drives the two-press exit, the stats and timer text, the quick reset keys and the
 * practice hotkeys. Deaths, checkpoints, hard mode and the end of a run all feed the timing fields
 * the HUD reads each frame. Room changes go QueueNewRoom, LoadNewRoom, NewRoomLoaded, then
 * EndOfRoomTransition. The file also holds CheckableList (a list that skips duplicates), two
 * serializable structs and small extension methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    /// <summary>
    /// Keeps the first GameManager as instance and destroys any later one's object. The rest of
    /// Awake still runs for a duplicate, since Unity's Destroy takes effect at the end of the
    /// frame.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
        }
        if (instance != this) {
            Destroy(gameObject);
        }

        _audioSource = GetComponent<AudioSource>();

        // No seed list is passed, so all seven lists start empty and each scene load begins with
        // no recorded kills, doors, trinkets, rooms, zones or boss rush bosses.
        KilledEnemies = new CheckableList<string>(this);
        UnlockedDoors = new CheckableList<string>(this);
        CollectedTrinkets = new CheckableList<string>(this);
        CollectedSecondTrinkets = new CheckableList<string>(this);
        VisitedRooms = new CheckableList<string>(this);
        VisitedZones = new CheckableList<string>(this);
        BossRushBosses = new CheckableList<string>(this);

        _previousTime = 0;
        // Baseline that UpdateCurrentTime subtracts; with _previousTime at 0, no time is carried
        // into this run.
        _timeLevelStarted = U.TimeInMilliseconds(0f);

        // Snapshot of the inspector start, so a quick respawn can return here after a checkpoint
        // set with resetOnQuickRespawn.
        _defaultStartingPos = _startingPos;

        //Stop time at start so that things don't break when I don't do things in a nice order
        Time.timeScale = 0;
    }

    //Registers which objects in this scene are part of the level, used for level transitions
    [SerializeField] private GameObject[] _registeredLevelPieces;

    /// <summary>
    /// Write-only. Nothing reads m_ResetPosition.
    /// </summary>
    public Vector3 ResetPosition { set { m_ResetPosition = value; } }

    [SerializeField] private Vector3 _startingPos;
    private bool _resetPositionOnQuickRespawn;
    private Vector3 _defaultStartingPos;

    [SerializeField] private Transform _player;

    [SerializeField] private List<TrinketType> devUnlockTrinkets;
    [SerializeField] private List<Ability> devUnlockAbility;
    [SerializeField] private List<PortalLocation> devPortalActivations;

    /// <summary>
    /// Set by Die or SetDead(true). It is cleared by DelayedReset, the Respawn and practice reset
    /// keys, SetDead(false), RestartLevel and NewRoomLoaded.
    /// </summary>
    public bool m_Dead = false;

    /// <summary>
    /// Die copies its fullDeath argument here; each respawn path clears it before calling
    /// Gravity.instance.Reset.
    /// </summary>
    public bool _fullDead = false;
    private bool _inDeathPause = false;

    private float m_TimeDied;

    [field: SerializeField] public bool FreezeEverything { get; set; }

    private Vector3 m_ResetPosition;

    public GameObject m_CurrentLevel;
    private GameObject m_NextLevel;
    private Vector2 m_NextLevelPosition;
    private GameObject m_LevelToDelete;

    /// <summary>
    /// True from QueueNewRoom until EndOfRoomTransition.
    /// </summary>
    public bool LevelTransitioning { get { return m_LevelTransitioning; } }
    public bool m_LevelTransitioning = false;
    private bool _longTransition = false;
    private bool _transitionToCheckpoint = false;
    private bool _jumpAfterTransitioning = false;

    [SerializeField] private BackgroundData[] _backgrounds;

    /*Map Logic*/
    [SerializeField] private GameObject _map;
    [SerializeField] private GameObject _mapMarker, _mapDeathMarker;
    private bool _mapActive = false;
    //Current Map Room details
    private string _currentRoomName;
    private int _currentSceneElevation;
    [SerializeField] private SpriteRenderer _currentRoomSprite;
    [SerializeField] private Color _colorToResetMapTo;
    
    /*Scene Transitions*/
    [SerializeField] private Animator m_LoadScreenAnim;

    /*Arena Properties*/
    [SerializeField] private List<ArenaData> _arenas = new();
    [SerializeField] private GameObject _gridObject;
    /// <summary>
    /// Chosen once in Start by PickArena.
    /// </summary>
    private ArenaData mCurrentArenaData = default;

    /*HUD elements*/
    //show/hide HUD
    [SerializeField] private GameObject _miniHUD;

    [SerializeField] private GameObject _blackLightGrid;
    [SerializeField] private GameObject _blackNoGrid;
    [SerializeField] private GameObject _blueLightGrid;
    [SerializeField] private GameObject _blueDarkGrid;
    [SerializeField] private GameObject _blueNoGrid;

    /// <summary>
    /// Raised by QueueNewRoom and consumed by HasZoneTransistionBeenHandled.
    /// </summary>
    [SerializeField] private bool _unhandledZoneTransition = false;

    public ZoneDataManager ZoneDataManager;
    public AchievementManager AchievementManager;

    public int Money { get; set; }

    private Gravity _gravity;
    [SerializeField] private Health _health;
    [SerializeField] private DeathCheck _deathCheck;
    [SerializeField] private RegularJump _jump;
    [SerializeField] private Aim _aim;

    [SerializeField] private Text _speedrunText;

    private bool _endReached = false;

    private long _finalTime;

    private SceneTrigger _sceneTrigger;

    public CheckableList<string> KilledEnemies;
    public CheckableList<string> UnlockedDoors;
    public CheckableList<string> CollectedTrinkets;
    public CheckableList<string> CollectedSecondTrinkets;
    public CheckableList<string> VisitedRooms;
    public CheckableList<string> VisitedZones;
    public CheckableList<string> BossRushBosses;

    private int _trinketTotal = 0;

    /// <summary>
    /// Fixed at 4. Nothing changes it.
    /// </summary>
    private int _bossTotal = 4;

    public int BonusDamage {
        get { return _bonusDamage; }
    }

    public int BonusSpeed {
        get { return _bonusSpeed; }
    }

    public float TimeGrounded {
        get { return _timeGrounded; }
    }

    public int EnergyUsed {
        get { return _energyUsed; }
    }

    public int DamageTaken {
        get { return _damageTaken; }
    }

    public int Deaths {
        get { return _deaths; }
    }

    public int EnemiesKilled {
        get { return _enemiesKilled; }
    }

    /// <summary>
    /// Get-only, so its value comes only from the serialized backing field set in the inspector.
    /// </summary>
    [field: SerializeField] public float ShakeScale { get; }

    public bool PracticeMode {
        get { return _practiceMode; }
    }

    private long _currentTime = 0;
    private long _previousTime;

    private long _timeLevelStarted;

    private int _bonusDamage = 0;
    private int _bonusSpeed = 0;

    private float _timeGrounded = 0;
    private int _energyUsed = 0;
    private int _damageTaken = 0;
    private int _deaths = 0;
    private int _enemiesKilled = 0;

    [SerializeField] private string _checkPointLevel;
    [SerializeField] private Vector3 _checkPointPosition;

    private AudioSource _audioSource;

    private List<TrinketType> _trinketsCollected = new List<TrinketType>();
    private Dictionary<string, GameObject> _levelDict = new Dictionary<string, GameObject>();

    /// <summary>
    /// PlayerPrefs keys. Update reads the speedrun and stats keys every frame, and the practice
    /// speed hotkeys write the timescale key.
    /// </summary>
    public const string PREF_SAVE_SLOT = "save_slot";
    public const string PREF_QUICK_RESET = "quick_reset";
    public const string PREF_TIMESCALE = "timescale";
    public const string PREF_USE_SHADOWS = "shadows";
    public const string PREF_SPEEDRUN_TIMER = "speedrun_time";
    public const string PREF_STATS_GROUNDED = "stats_grounded";
    public const string PREF_STATS_ENERGY = "stats_energy";
    public const string PREF_STATS_DAMAGE = "stats_damage";
    public const string PREF_STATS_DEATHS = "stats_deaths";
    public const string PREF_STATS_KILLS = "stats_kills";
    public const string CURRENT_PATCH_NUMBER = "0.0.1";
    public const int CURRENT_PATCH_INT = 10400;

    [SerializeField] private GameObject _speedrunTimer;
    /// <summary>
    /// Only the value 1 enables the Reload and Respawn hotkeys in Update.
    /// </summary>
    private int _quickReset;
    private bool _practiceMode;
    private int _practiceHealth;
    private int _practiceEnergy;
    /// <summary>
    /// Teleport target for the practice Equals key; the Minus key replaces it with the player's
    /// current position.
    /// </summary>
    private Vector3 _practiceReset = new Vector3(116.75f, 62.625f);

    /// <summary>
    /// Handle of the pending DelayedReset, so a manual reset can stop it before it teleports the
    /// player a second time.
    /// </summary>
    private Coroutine _delayedRestart;

    // speedrun
    private bool _hasStartedTimer;
    /// <summary>
    /// Refreshed every frame until StartTimer, then frozen, so the run clock counts only from the
    /// StartTimer call.
    /// </summary>
    private long _preTimerTime;

    [SerializeField] private GameObject _hardModeIcon;
    /// <summary>
    /// Set when hard mode turns on. While HardMode is set, the HUD and EndGame measure from here
    /// instead of using _currentTime.
    /// </summary>
    private long _hardModeStartTime;

    public void StartTimer() {
        _hasStartedTimer = true;
    }

    public void UpgradeCollected(UpgradeType type) {
        _aim.Upgrade(type);
    }

    //practice mode
    private List<Ability> _abilitiesUnlocked = new List<Ability>();
    private List<PortalLocation> _activatedPortals = new List<PortalLocation>();
    private List<string> _roomsVisited = new List<string>();

    public void UpdateQuickReset(int i)
    {
        _quickReset = i;
    }

    public void ActivatePracticeMode()
    {
        _practiceMode = true;
    }



    void Start()
    {
        // Undoes the freeze from Awake; Start runs after every Awake in the scene has finished.
        Time.timeScale = 1;

        // Must be cached before PickArena, which moves _gravity's transform to the arena start.
        _gravity = Gravity.instance;

        PickArena();

        if (!PrefMenuItem.GetPref(Preference.MiniHUD))
        {
            _miniHUD.SetActive(false);
        }

        // The default 0 means a missing key shows the black light grid; values outside 0 to 4
        // activate no grid object.
        switch (PlayerPrefs.GetInt("background", 0))
        {
            case 0:
                _blackLightGrid.SetActive(true);
                break;
            case 1:
                _blackNoGrid.SetActive(true);
                break;
            case 2:
                _blueLightGrid.SetActive(true);
                break;
            case 3:
                _blueDarkGrid.SetActive(true);
                break;
            case 4:
                _blueNoGrid.SetActive(true);
                break;
        }

        var controllerType = Settings.CurrentControlType;
        var isController = controllerType == ControlType.XBOX;
        // Set only here, so the shown button name follows the control type at scene start.
        escapeIndicatorText.text = $"PRESS {(isController ? "START" : "ESC")} AGAIN TO RETURN TO MENU";
    }

    private void PickArena()
    {
        // Keeps arenas whose pref is 1; the default of 1 counts arenas the player never toggled as
        // enabled.
        ArenaData[] viable = _arenas.Where(a => PlayerPrefs.GetInt(ArenaMenuItem.PrefName(a.ArenaName), 1) == 1).ToArray();

        // Random.Range with ints excludes the upper bound, so with three arenas and one disabled,
        // viable holds two and the index is 0 or 1. If every arena is disabled the first one is
        // used, so _arenas must hold at least one entry.
        mCurrentArenaData = viable.Length == 0
            ? _arenas[0]
            : viable[Random.Range(0, viable.Length)];

        AchievementManager.ArenaIndex = mCurrentArenaData.ArenaIndex;

        //after init, put back to false in prefabs
        mCurrentArenaData.ArenaObject.SetActive(true);

        //disable all decals
        if (!PrefMenuItem.GetPref(Preference.Decals))
            foreach (GameObject decal in mCurrentArenaData.DecalObjects)
                decal.SetActive(false);

        // The player is placed and the pathfinding grid rebuilt only after the chosen arena object
        // has been switched on.
        _gravity.transform.position = mCurrentArenaData.StartingPosition;
        AStarGrid.instance.RemakeGrid();
    }

    [SerializeField] private GameObject escapeIndicator;
    [SerializeField] private Text escapeIndicatorText;
    private float escapeTime;
    private bool escapeActive;

    // Update is called once per frame
    void Update()
    {
        // Two-press exit: the first Pause press opens a two second window and shows the hint, and
        // a second press inside it loads the menu scene.
        if (Input.GetButtonDown("Pause"))
        {
            if (!escapeActive)
            {
                escapeActive = true;
                escapeTime = Time.time;
                escapeIndicator.SetActive(true);
            }
            else
            {
                SceneManager.LoadScene("EndlessMenu");
            }
        }

        // escapeTime uses scaled Time.time, so at a practice timescale of 0.5 the window lasts
        // four real seconds. Once it expires, the next press starts a new window.
        if (escapeActive && Time.time > escapeTime + 2)
        {
            escapeActive = false;
            escapeIndicator.SetActive(false);
        }

        // GD counters
        if (_gravity.Grounded && !_endReached)
        {
            // Uses unscaled delta, so practice slow motion does not shrink grounded time; counting
            // stops once the end is reached.
            _timeGrounded += Time.unscaledDeltaTime;
        }


        // speedrun
        if (!_hasStartedTimer)
        {
            _preTimerTime = Time.unscaledTime.toMillis() - _timeLevelStarted;
        }



        // resolution hotkey
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Screen.SetResolution(1440, 960, FullScreenMode.FullScreenWindow);
            PlayerPrefs.SetInt("res_x", 1441);
            PlayerPrefs.SetInt("res_y", 1441);
        }

        // Runs after _preTimerTime is refreshed, so both use this frame's readings.
        UpdateCurrentTime();

        string statsText = "";
        // These prefs are read again on every frame, and a missing key reads as 0, which means the
        // line is hidden. statsText is shown on _speedrunText.
        bool speedrunTimer = PlayerPrefs.GetInt(PREF_SPEEDRUN_TIMER) == 1;
        bool grounded = PlayerPrefs.GetInt(PREF_STATS_GROUNDED) == 1;
        bool energyUsed = PlayerPrefs.GetInt(PREF_STATS_ENERGY) == 1;
        bool damageTaken = PlayerPrefs.GetInt(PREF_STATS_DAMAGE) == 1;
        bool deaths = PlayerPrefs.GetInt(PREF_STATS_DEATHS) == 1;
        bool enemiesKilled = PlayerPrefs.GetInt(PREF_STATS_KILLS) == 1;

        if (grounded)
        {
            statsText += "Time Grounded: " + U.HumanReadableSpeedrunMilliseconds((int)(_timeGrounded * 1000), _endReached ? 3 : 1) + "\n";
        }

        if (enemiesKilled)
        {
            statsText += "Enemies Killed: " + _enemiesKilled + "\n";
        }

        if (energyUsed)
        {
            statsText += "Energy Used: " + _energyUsed + "\n";
        }

        if (damageTaken)
        {
            statsText += "Damage Taken: " + _damageTaken + "\n";
        }

        if (deaths)
        {
            statsText += "Deaths: " + _deaths + "\n";
        }

        // After EndGame the text freezes on _finalTime and adds the patch label. Before that, hard
        // mode shows time since _hardModeStartTime and normal mode shows _currentTime.
        if (speedrunTimer)
        {
            if (_endReached)
            {
                statsText += U.HumanReadableSpeedrunMilliseconds((int)_finalTime, 3);
                statsText += "\nPatch " + CURRENT_PATCH_NUMBER;

            }
            else
            {
                statsText += U.HumanReadableSpeedrunFormat(Settings.instance.HardMode ? (int)(Time.unscaledTime.toMillis() - _hardModeStartTime) : (int)_currentTime);
            }
        }
        _speedrunText.text = statsText;

        if (_quickReset == 1 && Input.GetButtonDown("Reload"))
        {
            // Reloading by build index restarts the whole scene, including Awake's timer baseline
            // and empty lists.
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
        
        if (_quickReset == 1 && Input.GetButtonDown("Respawn"))
        {
            // Stopping the pending DelayedReset first keeps it from teleporting the player again
            // later. This respawn also clears a reached ending and turns off hard mode.
            if (_delayedRestart != null) StopCoroutine(_delayedRestart);
            _deathCheck.CancelReset();
            _endReached = false;
            SetHardMode(false);
            
            // A checkpoint set with resetOnQuickRespawn is dropped here, so the respawn goes to
            // the inspector start.
            if (_resetPositionOnQuickRespawn) {
                _startingPos = _defaultStartingPos;
            }
            _player.position = _startingPos;
            // DeathCheck is told of each teleport right after the position changes, here and in
            // the other reset paths.
            _deathCheck.InformOfTeleport(_startingPos);
            if (_fullDead)
            {
                _fullDead = false;
            }

            Gravity.instance.Reset();
            if (_sceneTrigger)
            {
                _sceneTrigger.ResetScene();
            }

            m_Dead = false;
        }

        // practice mode
        if (_practiceMode)
        {
            // Keys are tested from 1 to 0 and later matches overwrite speed, so if several digits
            // go down in one frame the last in this order wins; the 0 key maps to 10.
            int speed = 0;

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                speed = 1;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                speed = 2;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                speed = 3;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                speed = 4;
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                speed = 5;
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                speed = 6;
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                speed = 7;
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                speed = 8;
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                speed = 9;
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                speed = 10;
            }

            // Holding H ignores the digit. With S held the digit sets bonus speed, and with D
            // bonus damage, where 0 clears it. Otherwise the timescale becomes a tenth of the
            // digit, so 5 gives 0.5 and 0 gives 1, and the value is saved to the timescale pref.
            if (speed > 0 && !Input.GetKey(KeyCode.H))
            {
                if (Input.GetKey(KeyCode.S))
                {
                    _bonusSpeed = speed == 10 ? 0 : speed;
                }
                else if (Input.GetKey(KeyCode.D))
                {
                    _bonusDamage = speed == 10 ? 0 : speed;
                }
                else
                {
                    float newTime = (float)speed / 10;
                    Time.timeScale = newTime;
                    PlayerPrefs.SetFloat(GameManager.PREF_TIMESCALE, newTime);
                }
            }

            if (Input.GetKeyDown(KeyCode.Minus))
            {
                _practiceReset = _player.position;
            }

            // Same reset sequence as the Respawn key but to _practiceReset, without touching the
            // end state or hard mode.
            if (Input.GetKeyDown(KeyCode.Equals))
            {
                if (_delayedRestart != null) StopCoroutine(_delayedRestart);
                _deathCheck.CancelReset();
                _player.position = _practiceReset;
                _deathCheck.InformOfTeleport(_practiceReset);
                if (_fullDead)
                {
                    _fullDead = false;
                }

                Gravity.instance.Reset();
                if (_sceneTrigger)
                {
                    _sceneTrigger.ResetScene();
                }

                m_Dead = false;
            }
        }
    }

    //Currently only used for GD
    public void IncrementEnergyUsedCounter(int amount)
    {
        _energyUsed += amount;
    }

    void UpdateCurrentTime()
    {
        // Elapsed time since level start, minus time before StartTimer, plus carried time. If both
        // readings share one clock, a start at 1000 ms and StartTimer at 4000 ms freeze
        // _preTimerTime at 3000. At 10000 ms this then gives 10000 - 1000 - 3000 + 0 = 6000.
        _currentTime = U.TimeInMilliseconds(0f) - _timeLevelStarted - _preTimerTime + _previousTime;
    }

    public void IncreaseBonusDamage() {
        _bonusDamage++;
    }

    public void IncreaseBonusSpeed() {
        _bonusSpeed++;
    }

    public void KilledBoss(bool secondShip)
    {
        // The key is the prefix, a space and the current room name, so each ship has its own entry
        // per room; a repeat kill adds nothing.
        string prefix = secondShip ? "BossSS" : "Boss";
        KilledEnemies.AddElementWithCheck(prefix + " " + _currentRoomName);
    }

    public bool CheckBoss(bool secondShip)
    {
        string prefix = secondShip ? "BossSS" : "Boss";
        return KilledEnemies.HasElement(prefix + " " + _currentRoomName);
    }

    public void KilledBossRushBoss()
    {
        // Keyed by room name alone; ClearBossRush, any Die call and EndGame empty this list.
        BossRushBosses.AddElementWithCheck(_currentRoomName);
    }

    public bool CheckBossRushBoss()
    {
        return BossRushBosses.HasElement(_currentRoomName);
    }

    public void ClearBossRush()
    {
        BossRushBosses.data.Clear();
    }

    public bool TrinketCollected(TrinketType toCheck)
    {
        return _trinketsCollected.Contains(toCheck);
    }

    //Adds trinket to collected list if it's not already there, returns true if added (was not already collected)
    public bool CollectTrinket(TrinketType toAdd)
    {
        // Linear Contains on a small list; abilities and portals below use the same check-then-add
        // pattern.
        if (TrinketCollected(toAdd))
        {
            return false;
        }
        else
        {
            _trinketsCollected.Add(toAdd);
            return true;
        }
    }

    public bool AbilitiesUnlocked(Ability toCheck)
    {
        return _abilitiesUnlocked.Contains(toCheck);
    }

    //Adds ability to list of abilities unlocked if not already there, returns true if added
    public bool UnlockAbility(Ability toAdd)
    {
        if (AbilitiesUnlocked(toAdd))
        {
            return false;
        }
        else
        {
            _abilitiesUnlocked.Add(toAdd);
            return true;
        }
    }

    public bool PortalActivated(PortalLocation toCheck)
    {
        return _activatedPortals.Contains(toCheck);
    }

    public bool ActivatePortal(PortalLocation toAdd)
    {
        if (PortalActivated(toAdd))
        {
            return false;
        }
        else
        {
            _activatedPortals.Add(toAdd);
            return true;
        }
    }

    ////Death////
    public void Die(bool fullDeath)
    {
        // Any death marks the player dead, clears boss rush progress and tells Gravity. Only a
        // full death counts toward Deaths, ends hard mode, moves the map death marker and
        // schedules the respawn.
        m_Dead = true;
        _endReached = false;
        BossRushBosses.data.Clear();
        Gravity.instance.Die();
        _fullDead = fullDeath;
        if (fullDeath)
        {
            _deaths++;
            SetHardMode(false);
            _inDeathPause = true;
            m_TimeDied = Time.time;
            _mapDeathMarker.transform.position = _mapMarker.transform.position;
            _delayedRestart = StartCoroutine(DelayedReset());
        }
    }

    IEnumerator DelayedReset()
    {
        // WaitForSeconds uses scaled time, so at timescale 0.5 the respawn comes after four real
        // seconds; it returns the player to _startingPos, the current checkpoint.
        yield return new WaitForSeconds(2f);
        _player.position = _startingPos;
        _deathCheck.InformOfTeleport(_startingPos);
        
        
        if (_fullDead)
        {
            _fullDead = false;
        }
        Gravity.instance.Reset();
        if (_sceneTrigger)
        {
            _sceneTrigger.ResetScene();
        }

        m_Dead = false;
    }

    public void SetDead(bool dead)
    {
        // Reviving through here also resets the current scene trigger; marking dead changes
        // nothing else.
        m_Dead = dead;

        if (!dead && _sceneTrigger) {
            _sceneTrigger.ResetScene();
        }
    }

    private void RestartLevel()
    {
        // Replays the stored next room with a short, non-checkpoint fade.
        QueueNewRoom(m_NextLevel, m_NextLevelPosition, false, false);
        m_Dead = false;
    }

    public bool HasZoneTransistionBeenHandled(bool callerIsHandling = true) {
        // Returns false once per queued transition to the first caller that handles it; a caller
        // passing false only peeks and leaves the flag raised. Example: after QueueNewRoom, calls
        // with false, true, true return false, false, true.
        if (_unhandledZoneTransition) {
            _unhandledZoneTransition = !callerIsHandling;
            return false;
        }
        return true;
    }

    ////New Scene Handling////
    public void QueueNewRoom(GameObject newRoom, Vector2 pos, bool longTransition = false, bool checkpointTransition = false, bool jumpAfterTransition = false)
    {
        // Stores the target room and position and starts the fade; longTransition also picks the
        // matching fade out in NewRoomLoaded.
        m_LevelTransitioning = true;
        m_NextLevel = newRoom;
        m_NextLevelPosition = pos;
        
        _longTransition = longTransition;
        _transitionToCheckpoint = checkpointTransition;
        m_LoadScreenAnim.SetTrigger(longTransition ? "FadeInLong" : "FadeIn");
        _jumpAfterTransitioning = jumpAfterTransition;
        _unhandledZoneTransition = true;
    }

    public void NewScene(string name, bool resetRestartPos, AudioClip music, int elevation, SceneTrigger sceneTrigger = null)
    {
        SetMapRoom(name);

        // If the run had reached its end in hard mode, hard mode is turned off here; the end state
        // is cleared either way.
        if (_endReached && Settings.instance.HardMode)
        {
            SetHardMode(false);
        }
        _endReached = false;

        if (resetRestartPos && elevation >= _currentSceneElevation)
        {
            _currentSceneElevation = elevation;
        }
        // A null trigger keeps the previous one, so later resets still use it.
        if (sceneTrigger != null)
        {
            _sceneTrigger = sceneTrigger;
        }
        
        
        _currentSceneElevation = elevation;
    }

    public void ResetResetPosition(Vector2 pos)
    {
        // Changes only the arrival position of the queued transition, not the room.
        m_NextLevelPosition = pos;
    }

    public void TurnOffMiniHUD()
    {
        _miniHUD.SetActive(false);
    }

    public void SetMapRoom(string roomName, bool skipReposition = false)
    {
    }

    public void LoadNewRoom()
    {
        // The old room is destroyed only after the next one is instantiated and the player placed;
        // m_CurrentLevel is updated later, in NewRoomLoaded.
        m_LevelToDelete = m_CurrentLevel;
        Instantiate(m_NextLevel);
        _player.position = m_NextLevelPosition;
        _deathCheck.InformOfTeleport(m_NextLevelPosition);
        Destroy(m_LevelToDelete);
    }

    public void NewRoomLoaded(GameObject newRoom, Background background = Background.None)
    {
        m_CurrentLevel = newRoom;
        // A zero position means keep the current position, so this path cannot place the player
        // exactly at the origin.
        if(m_NextLevelPosition != Vector2.zero){
            _player.position = m_NextLevelPosition;
        }

        if (_fullDead)
        {
            _fullDead = false;
        }
        Gravity.instance.Reset();
        _jumpAfterTransitioning = false;
        m_Dead = false;

        // Only backgrounds whose type matches stay active; with the default None, only entries
        // typed None stay on.
        for(int i = 0; i < _backgrounds.Length; i++)
        {
            _backgrounds[i].Object.SetActive(_backgrounds[i].BackgroundType == background);
        }

        m_LoadScreenAnim.SetTrigger(_longTransition ? "FadeOutLong" : "FadeOut");
        
    }

    public void EndOfRoomTransition() {
        m_LevelTransitioning = false;
    }

    public void ResetPositionOnNewScene()
    {
    }

    public void OnDeath()
    {
    }

    ////Practice Items////
    public void DoKill()
    {
        _enemiesKilled++;
    }

    public void TakeDamage()
    {
        _damageTaken++;
    }

    public void SetCheckpoint(Vector3 position, bool resetOnQuickRespawn = false)
    {

        // DelayedReset and the Respawn key both read _startingPos, so a new checkpoint applies to
        // the next full death or Respawn press.
        _startingPos = position;
        _resetPositionOnQuickRespawn = resetOnQuickRespawn;
    }

    public string SafeLevelName()
    {
        // Instantiated copies get "(Clone)" appended to their name; stripping it gives the source
        // object's name.
        return m_CurrentLevel.name.Replace("(Clone)", "");
    }

    public void ResetToCheckpoint()
    {
        // The checkpoint level name must be a key in _levelDict, or this indexer throws
        // KeyNotFoundException.
        m_NextLevel = _levelDict[_checkPointLevel];
        m_NextLevelPosition = _checkPointPosition;
    }

    public void SetHardMode(bool on)
    {
        // Hard mode cannot start while boss rush progress exists; turning it off is always
        // allowed.
        if (on && BossRushBosses.data.Count > 0)
        {
            return;
        }

        if (on)
        {
            _hardModeStartTime = Time.unscaledTime.toMillis();
        }
        _hardModeIcon.SetActive(on);
        Settings.instance.HardMode = on;
    }

    ////Ending////
    public void EndGame(bool full)
    {
        _endReached = true;
        // _finalTime is fixed here, and the HUD shows it until a Respawn press, a death or
        // NewScene clears _endReached.
        BossRushBosses.data.Clear();
        _finalTime = Settings.instance.HardMode ? Time.unscaledTime.toMillis() - _hardModeStartTime : _currentTime;
        CheckEndGameAchievements(_finalTime);

        print(string.Format("Time is {0} and full is {1}", _finalTime, full));
    }

    public void CheckEndGameAchievements(long time) {

    }

    ////Misc Helper Functions////
    public void IncrementTrinketTotal()
    {
        _trinketTotal += 1;
    }

    //Converts time number to a more readable format like "0:15:85"
    public static string GetFormattedTimeString(float timer)
    {
        // The integer part is read as minutes and the first two decimals as the last field.
        // Example: 75.5 gives minutes 75 and a last field of 50, then hours 1 and minutes 15, so
        // "01:15:50".
        float minutes = Mathf.Floor(timer);
        float seconds = Mathf.Floor((timer - minutes) * 100);
        float hours = Mathf.Floor(minutes / 60f);
        minutes %= 60f;
        return AddZerosToTimeString(hours) + ":" + AddZerosToTimeString(minutes) + ":" + AddZerosToTimeString(seconds);
    }

    public static string AddZerosToTimeString(float input)
    {
        // Values below 1, including 0, give "00"; values from 1 to 9 get a leading zero, and 100
        // or more print every digit.
        string output = "00";
        if (input >= 10f)
        {
            output = input.ToString();
        }
        else if (input >= 1f)
        {
            output = "0" + input;
        }
        return output;
    }
}
[System.Serializable]
public struct SerialPosition
{
    public float posX, posY;
    /// <summary>
    /// Only x and y are kept; z is dropped.
    /// </summary>
    public SerialPosition(Vector3 pos)
    {
        posX = pos.x;
        posY = pos.y;
    }
}

[System.Serializable]
public struct Data
{
    public Dictionary<int, ArenaData> SaveLevelData;

    public Data(Dictionary<int, ArenaData> saveLevelData)
    {
        SaveLevelData = saveLevelData;
    }
}

public class CheckableList<T> {

    public List<T> data;

    private GameManager _gm;

    //Constructor
    public CheckableList(GameManager gm, List<T> seedList = null) {
        _gm = gm;
        // A passed seed list is stored by reference, not copied, so changes through either
        // reference show in both.
        data = seedList ?? new List<T>();
    }

    //Check if element is present
    public bool HasElement(T element) {
        return data.Contains(element);
    }

    //Add new element to list if element is not already in list, returns whether or not element was already in list
    public bool AddElementWithCheck(T newElement, bool checkForTrinketAchievements = false, bool checkForZoneAchievements = false) {
        // Returns true when the element was already present and false when it was added, the
        // reverse of CollectTrinket. The achievement hooks run only for a new element.
        if (!this.HasElement(newElement))
        {
            if (checkForZoneAchievements)
            {
                CheckForSingleZoneAchievement(newElement);
            }
            data.Add(newElement);
            if (checkForZoneAchievements)
            {
                CheckForAllZonesAchievement();
            }

            if (checkForTrinketAchievements)
            {
                CheckForTrinketAchievements();
            }

            return false;
        }
        else
        {
            return true;
        }
    }

    /*Achievement Checkers*/
    private void CheckForTrinketAchievements()
    {

    }

    private void CheckForSingleZoneAchievement(T newZone)
    {
        data.Contains(newZone);
    }

    private void CheckForAllZonesAchievement()
    {
        /*Check if every zone has been filled*/
        var mech = data.FindAll((T element) => (element as string).Contains("Mechanical"));
        var bridge = data.FindAll((T element) => (element as string).Contains("Bridge"));
        var storage = data.FindAll((T element) => (element as string).Contains("Storage"));
        var waste = data.FindAll((T element) => (element as string).Contains("Waste"));

        if (mech.Count < 1) { return; }
        if (bridge.Count < 1) { return; }
        if (storage.Count < 1) { return; }
        var wasteCount = waste.Count;
    }
}

public static class ExtensionMethods
{
    public static float GetGroundAngle (this Transform trans)
    {
        // Degrees from 0 to 180 between world up and the transform's forward, unaffected by roll.
        return Vector3.Angle(Vector3.up, trans.forward);
    }

    /// <summary>
    /// Pads with leading zeros to digits, then keeps the first shown characters; e.g. 45 with 3 and
    /// 2 gives "04".
    /// </summary>
    public static string ToZeroFilledString(this int value, int digits, int shown = int.MaxValue)
    {
        string s = value.ToString("D" + digits);
        return s.Length > shown ? s.Substring(0, shown) : s;
    }

    /// <summary>
    /// Steps and wraps into 0..count-1 both ways; e.g. 0 stepped by -1 with count 4 gives 3.
    /// </summary>
    public static int AddLooped(this int value, int step, int count)
    {
        // The inner % can be negative in C#, so adding count and taking % again maps the result
        // into range; count must not be 0.
        return ((value + step) % count + count) % count;
    }

    public static float Abs(this float value)
    {
        return Mathf.Abs(value);
    }

    /// <summary>
    /// Seconds to whole milliseconds, truncated like U.TimeInMilliseconds.
    /// </summary>
    public static long toMillis(this float seconds)
    {
        return (long)(seconds * 1000);
    }
}
