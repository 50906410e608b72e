/*
 * Drives the player's aiming, shooting, dashing, ammo, overheating and upgrades from one singleton
 * component. Each frame Update runs the tutorial popups, then the overheat countdown and
 * dash-charge recharge, then snaps stick input to one of four firing directions. It then fires the
 * primary or secondary weapon when the interval allows, and last handles the dash. The dash moves
 * the player, refills primary ammo, and casts along its path to damage enemies, trigger blood bags
 * and collect upgrades. The ammo counts, dash charges and overheat flag are shared between Update
 * and the public methods that other components call. Start must run first, because it wires the
 * weapon scripts, the sprite table and the starting ammo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Aim : MonoBehaviour
{
    private enum InputType
    {
        xbox = 0,
        mouse = 1
    }

    [SerializeField]
    private InputType m_CurrentInput = InputType.mouse;
    

    /// <summary>
    /// Singleton reference set in Awake; any later instance destroys its own GameObject.
    /// </summary>
    public static Aim instance;
    
    [SerializeField]
    private GameObject crosshair;
    [SerializeField]
    private float crosshairDistance;

    [SerializeField]
    private float footColliderMinWidth;
    [SerializeField]
    private float footColliderMaxWidth;
    
    //Shooting parameters
    [SerializeField]
    private float m_FireInterval;
    /// <summary>
    /// The time between primary shots is m_FireInterval plus this base, so fire-rate upgrades
    /// shrink only m_FireInterval and the base stays as a floor.
    /// </summary>
    [SerializeField]
    private float _fireIntervalBase;
    /// <summary>
    /// Factor applied to m_FireInterval by each FireRate upgrade. With interval 0.2, base 0.1 and
    /// ratio 0.5, one upgrade gives 0.1 + 0.1 = 0.2 seconds, shown as 5.00 shots per second.
    /// </summary>
    [SerializeField]
    private float _firerateUpgradeRatio;
    /// <summary>
    /// While the player is bleeding, this replaces the whole interval sum, so fire-rate upgrades
    /// have no effect on it.
    /// </summary>
    [SerializeField]
    private float m_BleedingFireInterval;
    [SerializeField]
    private float m_FastInterval;

    /// <summary>
    /// Recomputed every frame in Update and once in Start, so any serialized value is overwritten.
    /// </summary>
    [SerializeField]
    private float scaledInterval;

    /// <summary>
    /// Static multiplier, reset to 1 in Start and multiplied by each BulletSpeed upgrade.
    /// </summary>
    public static float _bulletSpeed;

    [SerializeField]
    private float _bulletSpeedUpgrade;
    [SerializeField]
    private float m_FrenzyIntervalMult;
    /// <summary>
    /// The integer part is the number of bullets every shot fires, and the fraction is the chance
    /// of one extra. With 1.3 a shot fires 1 bullet, or 2 bullets 30% of the time. Below 1, a shot
    /// can fire no bullets yet still spend ammo.
    /// </summary>
    [SerializeField]
    private float _bulletChance;
    [SerializeField]
    private float _bulletChanceUpgrade;
    
    private float m_LastFired;
    private Vector2 crosshairOffset;
    
    //Projectile
    [SerializeField]
    private Transform _projOrigin;
    /// <summary>
    /// The four directional origins below are chosen by the stick direction, and the chosen
    /// origin's up vector becomes the firing direction.
    /// </summary>
    [SerializeField]
    private Transform _projOriginRight;
    [SerializeField]
    private Transform _projOriginUp;
    [SerializeField]
    private Transform _projOriginLeft;
    [SerializeField]
    private Transform _projOriginDown;
    /// <summary>
    /// The left trigger must fall below 0.6 (re-arming this flag) before another pull above 0.7
    /// counts as a dash press, so holding the trigger does not repeat dashes.
    /// </summary>
    private bool m_FireTriggerUp = false, m_TeleTriggerUp = false;
    
    [SerializeField]
    private Transform m_GunPivot;

    [SerializeField]
    private int m_MaxAmmo;

    [SerializeField] 
    private int m_MaxSecondaryAmmo;

    /// <summary>
    /// Primary ammo starts full and secondary ammo starts at zero (see Start). Dashing refills
    /// primary ammo, and trampling enemies adds to secondary ammo.
    /// </summary>
    private int m_CurrentAmmo, m_CurrentSecondaryAmmo;

    //Teleportation parameters
    [SerializeField]
    private float m_TeleportDistance;
    /// <summary>
    /// The DashDistance upgrade moves m_TeleportDistance toward this cap by a fraction of the
    /// remaining gap.
    /// </summary>
    [SerializeField]
    private float m_TeleportMaxDistance;

    [SerializeField]
    private float m_TeleportDistanceUpgrade;
    [SerializeField]
    private float m_TeleportBonusWidth;
    [SerializeField]
    private float m_TeleportMaxBonusWidth;
    [SerializeField]
    private float m_TeleportWidthUpgrade;
    /// <summary>
    /// Extra length added past the landing point when casting for trampled enemies and blood bags.
    /// </summary>
    [SerializeField]
    private float m_TeleportDamageOvershoot;
    /// <summary>
    /// Seconds after m_TeleportTime during which m_TeleportInvulnerable is true. Since
    /// m_TeleportTime starts at 0, it is also true while Time.time is still below this window.
    /// </summary>
    [SerializeField]
    private float m_TeleportIFrameWindow;
    private float m_TeleportTime;
    private Vector3 m_TeleportOrigin, m_TeleportDir;
    
    public bool m_TeleportInvulnerable
    {
        get { return Time.time < m_TeleportTime + m_TeleportIFrameWindow; }
    }
    
    [SerializeField]
    private LayerMask m_EnemyLayers, m_BloodBagLayers, m_SpellPickUpLayers, m_WallLayers, m_UpgradeLayers;
    [SerializeField]
    private TeleportBlockedIcon m_TeleIcon;

    /// <summary>
    /// Maximum dash charges. The charge icon, mini icon and shake arrays are indexed from 0 up to
    /// this count minus 1, so each needs at least that many entries.
    /// </summary>
    [SerializeField]
    private int m_TeleportCharges;
    private int m_CurrentTeleCharges;
    
    /// <summary>
    /// A charge returns after m_TeleportRecharge plus this base. The DashCooldown upgrade scales
    /// only m_TeleportRecharge, so this base is a floor.
    /// </summary>
    [SerializeField] 
    private float m_TeleportRechargeBase;
    [SerializeField]
    private float m_TeleportRecharge, _teleportUpgradeRatio;
    /// <summary>
    /// Reset on every dash and every recharged charge, so charges return one per interval and a
    /// dash restarts the wait.
    /// </summary>
    private float m_TeleRechargeStart;

    [SerializeField] 
    private GameObject[] m_TeleChargeIcons, m_MiniTeleChargeIcons;
    [SerializeField]
    private GUIShake[] m_TeleIconShakes;
    [SerializeField]
    private AudioClip[] m_TeleIconNoises;

    [SerializeField] 
    private DashGhost[] m_DashGhosts;
    
    [SerializeField]
    private AudioClip m_TeleportSFX;
    [SerializeField]
    private float m_TeleportVolume;
    [SerializeField]
    private AudioClip m_TeleportSquish;
    [SerializeField]
    private float m_SquishVolume;
    [SerializeField]
    private AudioClip m_TeleMultiBlip;
    [SerializeField]
    private float m_MultiBlipVolume;
    
    public enum Weapons
    {
        regular,
        scatter,
        radius,
        grenade
    }

    [SerializeField] private GameObject m_Weapon, m_ScatterWeapon, m_RadiusWeapon, m_GrenadeWeapon;
    [SerializeField] private PlayerWeapon m_RegularWeaponScript, m_ScatterWeaponScript, m_RadiusWeaponScript, m_GrenadeWeaponScript;
    private PlayerWeapon m_WeaponScript, m_SecondaryWeaponScript;
    [SerializeField] private Sprite m_RegularWeaponSprite, m_ScatterWeaponSprite, m_RadiusWeaponSprite, m_GrenadeWeaponSprite;
    [SerializeField] private SpriteRenderer m_WeaponSpriteRenderer;

    /// <summary>
    /// Maps each weapon to the sprite shown by ChangeWeapon. It is filled in Start, so ChangeWeapon
    /// before Start would throw on the lookup.
    /// </summary>
    private Dictionary<Weapons, Sprite> m_WeaponsSpriteDict = new Dictionary<Weapons, Sprite>();

    /// <summary>
    /// Set when the stored alt-fire choice is 2. It lets a held secondary button fire without any
    /// stick aim.
    /// </summary>
    private bool explosionActive = false;

    /// <summary>
    /// aimDir is snapped to a single axis (one of four unit vectors) before firing.
    /// </summary>
    private Vector2 rightStickDir, aimDir, doubleAimDir;
    private float stickMagnitude;
    private float doubleShotTimer;
    private bool doubleShot;

    public float LastFired { get { return m_LastFired; } }
    
    [SerializeField]
    private Animator anim;

    [SerializeField]
    private Text m_AmmoText;

    [SerializeField]
    private Image m_WeaponOverHeatBar;
    [SerializeField]
    private GameObject m_WeaponOverHeatBackground;
    [SerializeField]
    private float m_CooldownTime;
    [SerializeField] 
    private float m_HeatRate;
    [SerializeField]
    private AudioSource m_HeatAudio;
    [SerializeField] 
    private AnimationCurve m_HeatVolumeCurve;
    [SerializeField]
    private AnimationCurve m_HeatCutoffCurve;
    /// <summary>
    /// m_Heat starts overheating at 1. m_HeatRatio is the cooldown progress from 0 to 1, and
    /// m_OverHeatStart is when the cooldown began.
    /// </summary>
    private float m_Heat;
    private bool m_WeaponOverHeating;
    private float m_OverHeatStart;
    private float m_HeatRatio;
    public bool OverHeating{ get { return m_WeaponOverHeating; } }

    [SerializeField]
    private GameObject m_ExhaustedPopup;
    [SerializeField]
    private float m_ExhaustedPopupInterval;

    [SerializeField] 
    private GameObject[] m_UIBullets, m_UIBulletsSecondary, m_MiniUIBullets, m_MiniUIBulletsSecondary;
    [SerializeField] 
    private Animator m_BulletSlideAnim, m_BulletSlideSecondaryAnim;
    [SerializeField]
    private Animator[] m_BulletsShells, m_BulletShellsSecondary;
    /// <summary>
    /// Ring-buffer positions into the shell animator arrays. m_ShellAnimIndex is shared by both
    /// ammo types and picks which shell trigger plays.
    /// </summary>
    private int m_ShellIndex, m_ShellIndexSecondary, m_ShellAnimIndex;
    
    private Gravity m_Gravity;
    private PlayerHealth m_Health;

    [SerializeField]
    private GameObject m_SpriteObject;
    private SpriteRenderer sr;

    /// <summary>
    /// Counts kills made while Gravity reports standing still. Update resets it as soon as the
    /// player moves, so Statue needs 2 kills in one stationary stretch.
    /// </summary>
    private int m_EnemiesKilledWhileStationary = 0;
    /// <summary>
    /// Counts trampling dashes made while fewer than 2 charges remain. Update resets it when
    /// charges recharge to full.
    /// </summary>
    private int m_DashKillsWithoutResting = 0;
    private bool m_Neon;

    public bool Statue { get { return m_EnemiesKilledWhileStationary >= 2; } }

    /// <summary>
    /// Movement vector stored from outside. When the stick is idle, Update snaps it to an axis and
    /// uses it to face the animator.
    /// </summary>
    private Vector2 _movementInfo;

    /// <summary>
    /// For each tutorial pair, the first flag records that the popup was shown and the second that
    /// it was cleared. Clearing is retried every frame until the manager returns true.
    /// </summary>
    private bool _shootTutorial, _shootTutorialCleared;
    public bool HasShot { get { return _hasShot; } }
    private bool _hasShot;
    
    private bool _dashTutorial, _dashTutorialCleared;
    private bool _hasDashed;

    private bool _altFireTutorial, _altFireTutorialCleared;
    private bool _hasAltFired;
    
    private bool _trampleTutorial, _trampleTutorialCleared;
    public bool HasTrampled { get { return _hasTrampled; } }
    private bool _hasTrampled;

    private bool _showShells;
    
    /// <summary>
    /// Keeps the first Aim as the singleton; any later one destroys its GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // These overwrite the serialized script fields. The `as` cast yields null when the Weapon
        // component is not a PlayerWeapon.
        m_RegularWeaponScript = m_Weapon.GetComponent<Weapon>() as PlayerWeapon;
        m_ScatterWeaponScript = m_ScatterWeapon.GetComponent<Weapon>() as PlayerWeapon;
        m_RadiusWeaponScript = m_RadiusWeapon.GetComponent<Weapon>() as PlayerWeapon;
        m_GrenadeWeaponScript = m_GrenadeWeapon.GetComponent<Weapon>() as PlayerWeapon;

        m_WeaponsSpriteDict.Add(Weapons.regular, m_RegularWeaponSprite);
        m_WeaponsSpriteDict.Add(Weapons.scatter, m_ScatterWeaponSprite);
        m_WeaponsSpriteDict.Add(Weapons.grenade, m_GrenadeWeaponSprite);
        m_WeaponsSpriteDict.Add(Weapons.radius, m_RadiusWeaponSprite);

        // Stored choice 1 selects the grenade and 2 the radius weapon (with held-button firing);
        // any other value selects scatter. The achievement index is the choice plus one, so the
        // default 0 reports 1.
        var altFire = PlayerPrefs.GetInt("alt_fire", 0);
        switch (altFire)
        {
            case 1:
                m_SecondaryWeaponScript = m_GrenadeWeaponScript;
                break;
            case 2:
                m_SecondaryWeaponScript = m_RadiusWeaponScript;
                explosionActive = true;
                break;
            default:
                m_SecondaryWeaponScript = m_ScatterWeaponScript;
                break;
        }
        AchievementManager.AltFireIndex = altFire+1;
        
        // Gravity and PlayerHealth are used every Update for standing-still, wall contact, bounds
        // and bleeding, so they must be fetched here first.
        m_Gravity = GetComponent<Gravity>();

        m_Health = GetComponentInChildren<PlayerHealth>();
        sr = m_SpriteObject.GetComponent<SpriteRenderer>();

        m_FrenzyIntervalMult = GlobalVars.instance.GetCharacter().m_FrenzyIntervalMult;
        
        // Primary ammo starts full. LoseAllAmmo(true) empties only the secondary ammo and redraws
        // its bullet icons.
        m_CurrentAmmo = m_MaxAmmo;
        LoseAllAmmo(true);
        scaledInterval = m_FireInterval + _fireIntervalBase;

        m_CurrentTeleCharges = m_TeleportCharges;

        _bulletSpeed = 1;

        // Neon mode starts bloom at 0.5. During overheat cooldown it also halves how far bloom
        // drops.
        m_Neon = PlayerPrefs.GetString("Neon") == "Please";
        if (m_Neon)
        {
            PostProcessingRuntime.instance.SetBloom(.5f);
        }

        // Read once here, so changing the shell preference mid-run has no effect until the next
        // Start.
        _showShells = PrefMenuItem.GetPref(Preference.ShellVisuals);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Clicking while alive locks and hides the cursor again after it was released.
        if (Input.GetMouseButtonDown(0) && !PublicVars.instance.PlayerDead)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        
        Tutorials();

        if (!m_Gravity.PlayerStandingStill) { m_EnemiesKilledWhileStationary = 0; }

        // During cooldown, InverseLerp maps time to a clamped 0..1 ratio. With a cooldown of 4
        // started at t = 10, at t = 11 the ratio is 0.25, so the bar and heat volume are 0.75.
        if (m_WeaponOverHeating && !PublicVars.instance.PlayerDead)
        {
            m_HeatRatio = Mathf.InverseLerp(m_OverHeatStart, m_OverHeatStart + m_CooldownTime, Time.time);
            m_WeaponOverHeatBar.fillAmount = 1f - m_HeatRatio;
            m_HeatAudio.volume = 1f - m_HeatRatio;
            PublicVars.instance.Music.SetLowCut(1f - m_HeatCutoffCurve.Evaluate(m_HeatRatio));

            if (m_Neon)
            {
                PostProcessingRuntime.instance.SetBloom(1f - m_HeatVolumeCurve.Evaluate(m_HeatRatio) * .5f);
            }
            else
            {
                PostProcessingRuntime.instance.SetBloom(1f - m_HeatVolumeCurve.Evaluate(m_HeatRatio));
            }

            // The popup blinks on for the first third of each interval. With 0.9 it shows for 0.3
            // s and hides for 0.6 s.
            m_ExhaustedPopup.SetActive(Time.time % m_ExhaustedPopupInterval < m_ExhaustedPopupInterval / 3f);

            // Because InverseLerp clamps, the ratio reaches exactly 1 once the cooldown has
            // passed. Heat is then cleared and every dash charge returns at once.
            if (m_HeatRatio == 1f)
            {
                m_WeaponOverHeating = false;
                m_WeaponOverHeatBar.fillAmount = 0f;
                m_WeaponOverHeatBackground.SetActive(false);
                m_Heat = 0f;
                m_ExhaustedPopup.SetActive(false);
                m_CurrentTeleCharges = m_TeleportCharges;
                SetTeleportChargeIcons();
                ShakeAllTeleCharges(true);
            }
        }
        else
        {
            // Reaching heat 1 starts the cooldown and hides the charge icons. The charge count is
            // left as it is, but dashing stays blocked while overheating and ends with a full
            // refill.
            if (m_Heat >= 1)
            {
                m_WeaponOverHeating = true;
                m_OverHeatStart = Time.time;
                m_WeaponOverHeatBackground.SetActive(true);
                m_WeaponOverHeatBar.fillAmount = 1f;
                foreach (var icons in m_TeleChargeIcons)
                {
                    icons.SetActive(false);
                }
            }
        }

        // One charge returns per interval while not overheating. With 1.5 + 0.5 and a dash at t =
        // 10 that leaves 2 of 3 charges, the third returns after t = 12.
        var rechargeTime = m_TeleportRecharge + m_TeleportRechargeBase;
        if (!m_WeaponOverHeating && m_CurrentTeleCharges < m_TeleportCharges && Time.time > m_TeleRechargeStart + rechargeTime)
        {
            m_CurrentTeleCharges++;
            if (m_CurrentTeleCharges == m_TeleportCharges)
            {
                m_DashKillsWithoutResting = 0;
            }
            m_TeleRechargeStart = Time.time;
            SetTeleportChargeIcons();
            // The shaken icon is the one just filled, at index count minus 1.
            ShakeTeleCharges(m_CurrentTeleCharges-1, true);
        }

        #region Input Detection

        // Only the input mode is updated here; aiming below always reads the right stick axes.
        if (m_CurrentInput == InputType.mouse)
        {
            var input = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
            if (input.magnitude > 0.5f)
            {
                m_CurrentInput = InputType.xbox;
            }
        }
        else if (m_CurrentInput == InputType.xbox)
        {
            if (Input.GetButtonDown("MouseSwitch"))
            {
                m_CurrentInput = InputType.mouse;
            }
        }
        #endregion

        if (doubleShot)
        {
            if (Time.time > doubleShotTimer + 0.075f)
            {
                doubleShot = false;
                m_WeaponScript.Fire(doubleAimDir, gameObject, null);
            }
        }
        
        if (!PublicVars.instance.PlayerDead)
        {
            #region ShootingControl

            // Uses the full-range vertical axis with a 0.5 magnitude deadzone.
            rightStickDir = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVerticalFull"));
            stickMagnitude = rightStickDir.magnitude;

            aimDir = Vector2.zero;
            
            if (stickMagnitude > 0.5f)
            {
                aimDir = rightStickDir;

                // Ties go horizontal: a stick at (0.6, -0.6) aims right, because |x| >= |y| and
                // Sign(0.6) is 1.
                if (Mathf.Abs(aimDir.x) >= Mathf.Abs(aimDir.y))//Horizontal
                {
                    aimDir = new Vector2(Mathf.Sign(aimDir.x), 0);

                    if (aimDir.x > 0f)
                        _projOrigin = _projOriginRight;
                    else
                        _projOrigin = _projOriginLeft;
                }
                else//Vertical
                {
                    aimDir = new Vector2(0, Mathf.Sign(aimDir.y));
                    if (aimDir.y > 0f)
                        _projOrigin = _projOriginUp;
                    else
                        _projOrigin = _projOriginDown;
                }
                anim.SetFloat("HorAim", aimDir.x);
                anim.SetFloat("VertAim", aimDir.y);
            }
            else
            {
                aimDir = Vector2.zero;
                
                // The facing threshold uses the squared magnitude, so movement must exceed about
                // 0.707 in length.
                if (_movementInfo.sqrMagnitude > 0.5f)
                {
                    if (Mathf.Abs(_movementInfo.x) >= Mathf.Abs(_movementInfo.y))//Horizontal
                    {
                        _movementInfo = new Vector2(Mathf.Sign(_movementInfo.x), 0);
                    }
                    else//Vertical
                    {
                        _movementInfo = new Vector2(0, Mathf.Sign(_movementInfo.y));
                    }
                    anim.SetFloat("HorAim", _movementInfo.x);
                    anim.SetFloat("VertAim", _movementInfo.y);
                }
            }
            
            #region Actual Shooting

            // The conditional operator binds looser than +, so this is either the bleeding
            // interval alone or the sum of the two fire intervals.
            scaledInterval = m_Health.Bleeding ? m_BleedingFireInterval : m_FireInterval + _fireIntervalBase;

            // Without stick aim, only held-button secondary firing with ammo can pass, and only
            // when explosionActive is set.
            if (aimDir.magnitude > 0.5f || (explosionActive && SecondaryHeld() && m_CurrentSecondaryAmmo > 0))
            {
                // The && binds tighter than ||: this passes when the secondary is held with
                // secondary ammo, or when any primary ammo remains. Holding secondary with none
                // left therefore falls back to primary.
                if (SecondaryHeld() && m_CurrentSecondaryAmmo > 0 || m_CurrentAmmo > 0)
                {
                    //Fire out a projectile at a max interval
                    if (Time.time > m_LastFired + scaledInterval && Math.Abs(Time.timeScale) > 0.01f)
                    {
                        _hasShot = true;
                        var secondary = SecondaryHeld() && m_CurrentSecondaryAmmo > 0;
                        if (secondary) { _hasAltFired = true; }
                        m_LastFired = Time.time;
                        // The shot direction comes from the chosen origin's orientation. With
                        // held-button firing and no stick aim, the last chosen origin is reused.
                        aimDir = _projOrigin.up;

                        var weapon = secondary ? m_SecondaryWeaponScript : m_RegularWeaponScript;
                        
                        var bullets = Mathf.Floor(_bulletChance);
                        if (UnityEngine.Random.value < _bulletChance - bullets)
                        {
                            bullets += 1f;
                        }

                        for(int i = 0; i < bullets; i++)
                        {
                            var actualAim = aimDir;
                            // Bullets after the first get independent jitter of up to 0.2 on each
                            // axis of the unnormalized direction.
                            if (i > 0)
                            {
                                actualAim = aimDir + new Vector2(UnityEngine.Random.Range(-0.2f, 0.2f), UnityEngine.Random.Range(-0.2f, 0.2f));
                            }
                            weapon.Fire(actualAim, gameObject, _projOrigin);
                        }

                        // One unit of ammo is spent per trigger, however many bullets were fired.
                        DecrementAmmo(secondary);
                        
                        // Kicks the camera opposite the shot, scaled by the weapon's kickback and
                        // the camera's preference scale.
                        CameraFollow.instance.transform.position -= new Vector3(aimDir.normalized.x, aimDir.normalized.y, 0) * weapon.KickBackAmount * CameraFollow.instance.PreferenceScale;
                    }
                }
            }

            #endregion

            #region Teleportation

            // The && binds tighter than ||, so a dash fires on the Teleport button, on a re-armed
            // left trigger above 0.7, or on the left bumper.
            if (Input.GetButtonDown("Teleport") || (m_TeleTriggerUp && Input.GetAxisRaw("LeftTrigger") > 0.7f || Input.GetButtonDown("LeftBumper")))
            {
                if (!m_WeaponOverHeating && m_CurrentTeleCharges > 0)
                {
                    _hasDashed = true;
                    m_TeleTriggerUp = false;
                    
                    m_TeleportOrigin = this.transform.position;
                    var tpDir = Vector3.zero;
                    // With no movement input this direction is zero, so tpDir stays zero below and
                    // no charge is spent.
                    m_TeleportDir = new Vector3(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;

                    //Store if we have space to move up, right, left, down
                    var moveDist = m_TeleportDistance + m_TeleportDamageOvershoot;
                    // When pressed against a floor or ceiling and dashing purely sideways, the
                    // check box uses half the height, so that surface does not count as blocking.
                    // With HalfBounds (0.5, 1), the box is 1 by 1 instead of 1 by 2. Wall contact
                    // with a purely vertical dash halves the width the same way.
                    var boxSize = m_Gravity.HalfBounds * 2;
                    if (m_Gravity.Grounded || m_Gravity.Ceilinged)
                    {
                        if (m_TeleportDir.y == 0f)
                        {
                            boxSize = new Vector2(m_Gravity.HalfBounds.x * 2, m_Gravity.HalfBounds.y);
                        }
                    }
                    if (m_Gravity.LeftWalled || m_Gravity.RightWalled)
                    {
                        if (m_TeleportDir.x == 0f)
                        {
                            boxSize = new Vector2(m_Gravity.HalfBounds.x, m_Gravity.HalfBounds.y * 2);
                        }
                    }
                    //check if we have a wall in between us and where the player intends to go
                    if (Physics2D.OverlapBox(transform.position + m_TeleportDir*m_TeleportDistance, boxSize, 0f, m_WallLayers))
                    {
                        //store how much distance we could move before we would hit a wall.
                        var foundFreeSpot = false;
                        // Scans from 1.125 times the distance down to 0 in steps of 1/16 and keeps
                        // the first box that is free. With distance 4 it tries 4.5, 4.25, 4.0 and
                        // so on. Because 1.125 is tried first, a free spot just past a thin wall
                        // is taken. foundFreeSpot makes the remaining passes do nothing.
                        for (float i = 1.125f; i >= 0f; i -= 0.0625f)
                        {
                            if (foundFreeSpot) continue;
                            if (!Physics2D.OverlapBox(transform.position + m_TeleportDir*i*m_TeleportDistance, boxSize, 0f, m_WallLayers))
                            {
                                tpDir = m_TeleportDir * i * m_TeleportDistance;
                                moveDist = (m_TeleportDistance * i) + m_TeleportDamageOvershoot;
                                foundFreeSpot = true;
                            }
                        }
                    }
                    else
                    {
                        //if there is no wall, move in the intended direction
                        tpDir = m_TeleportDir * m_TeleportDistance;
                        // moveDist sets the trample cast length: the dash distance plus the damage
                        // overshoot.
                        moveDist = m_TeleportDistance + m_TeleportDamageOvershoot;
                    }

                    // Nothing happens, and no charge or ammo changes, unless some nonzero move was
                    // found.
                    if (tpDir != Vector3.zero)
                    {
                        //Spend teleport charge
                        DecrementTeleCharges();

                        // A dash refills primary ammo to the maximum, which is why the Reload
                        // tutorial clears once a dash has been made.
                        ResetAmmo(false);
                        
                        m_Health.OnDash();

                        // Captured before moving so the ghost trail starts where the sprite was.
                        var origin = m_SpriteObject.transform.position;
                    
                        transform.position += tpDir;

                        //Play SFX
                        SFX.instance.PlayEffect(SFX.SFXTypes.Teleport);

                        m_TeleportTime = Time.time;

                        // Dash width is 1 plus the upgraded bonus. A bonus of 0.5 gives a cast
                        // radius of 0.75.
                        var playerWidth = 1f + m_TeleportBonusWidth;
                        var playerRadius = playerWidth / 2f;

                        // The casts below start 1 unit behind the origin, so one unit is added
                        // back. With distance 4 and overshoot 1, moveDist is 5 and the cast of
                        // length 6 covers from 1 behind the start to 5 ahead.
                        var overshootMult = moveDist + 1f;

                        for (int i = 0; i < m_DashGhosts.Length; i++)
                        {
                            m_DashGhosts[i].SetDashGhost(i + 1, m_DashGhosts.Length, origin, origin + tpDir.normalized * (overshootMult - 1), sr);
                            
                        }

                        // Every collider on the enemy layers must carry EnemyHealth on the hit
                        // object's GameObject, since the result is used without a check.
                        var hitEnemies = Physics2D.CircleCastAll(m_TeleportOrigin - tpDir.normalized * 1f, playerRadius, tpDir,
                            overshootMult, m_EnemyLayers);
                        
                        if (hitEnemies.Length > 0)
                        {
                            _hasTrampled = true;
                            // Ten or more enemies in a single dash add one to the score multiplier
                            // and unlock the multi-trample achievement.
                            if (hitEnemies.Length >= 10)
                            {
                                PublicVars.instance.Score.IncreaseMultiplier(1f, true);
                                GameManager.instance.AchievementManager.UnlockAchievement(Achievement.MultiTrample10);
                            }

                            // The streak only grows on dashes that leave fewer than 2 charges. The
                            // third such dash and every later one add to the multiplier. The recharge
                            // resets the streak once all charges are back.
                            if (m_CurrentTeleCharges < 2)
                            {
                                if (m_DashKillsWithoutResting >= 2)
                                {
                                    PublicVars.instance.Score.IncreaseMultiplier(1f, true);
                                }

                                m_DashKillsWithoutResting++;

                                if (m_DashKillsWithoutResting >= 10)
                                {
                                    GameManager.instance.AchievementManager.UnlockAchievement(Achievement.SequentialTrample10);
                                }
                            }
                            
                            SFX.instance.PlayEffect(SFX.SFXTypes.BloodSplat);
                            // The default secondary argument applies, so trampling grants 2
                            // secondary ammo, capped at its maximum.
                            IncrementAmmo(2);
                            UpdateAmmoIcons(false);

                            var damage = -1f;
                            foreach (var enemy in hitEnemies)
                            {
                                enemy.transform.gameObject.GetComponent<EnemyHealth>().ChangeHealth(damage, m_TeleportDir, 3);
                            }
                            SFX.instance.PlayFX(m_TeleportSquish, m_SquishVolume);

                            if (hitEnemies.Length > 1)
                            {
                                SFX.instance.PlayFX(m_TeleMultiBlip, m_MultiBlipVolume);
                            }
                        }

#region Bloodbag Pickups
                        // Uses the same swept circle as the enemy cast. Hits without a BloodBag
                        // component are skipped.
                        var bloodbags = Physics2D.CircleCastAll(m_TeleportOrigin - tpDir.normalized * 1f, playerRadius, tpDir,
                            overshootMult, m_BloodBagLayers);
                        
                        if (bloodbags.Length > 0)
                        {
                            foreach (var bag in bloodbags)
                            {
                                if (!bag.transform.gameObject.GetComponent<BloodBag>()) continue;
                                
                                bag.transform.gameObject.GetComponent<BloodBag>().ExtTrigger();
                            }
                        }
#endregion
                        
#region Upgrade Acquisition
                        
                        // Upgrades use a thin line along the actual move only, without width or
                        // overshoot, and only the first hit is collected.
                        var upgradeHit = Physics2D.Linecast(m_TeleportOrigin, m_TeleportOrigin + tpDir, m_UpgradeLayers);
                        
                        if (upgradeHit)
                        {
                            var upgradeObj = upgradeHit.collider.gameObject.GetComponent<Upgrade>();

                            if (upgradeObj)
                            {
                                upgradeObj.OnCollect();
                            }
                            
                        }

#endregion
                    }
                }
            }

            // Re-arms trigger dashing once the left trigger drops below 0.6.
            if (!m_TeleTriggerUp)
            {
                if (Input.GetAxisRaw("LeftTrigger") < 0.6f)
                {
                    m_TeleTriggerUp = true;
                }
            }
#endregion
        }

            #endregion
    }

    /// <summary>
    /// Called at the start of every Update. The Shooting and Trample popups are attempted until
    /// accepted, AltFire only once secondary ammo exists, and Reload only once primary ammo is
    /// empty. Each popup is cleared once its matching action flag is set.
    /// </summary>
    void Tutorials()
    {
        if (!_shootTutorial)
        {
            if(TutorialManager.instance.AttemptTutorialPopup(TutorialType.Shooting))
            {
                _shootTutorial = true;
            }
        }

        if (_hasShot && !_shootTutorialCleared)
        {
            _shootTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.Shooting);
        }

        if (!_altFireTutorial)
        {
            if (m_CurrentSecondaryAmmo > 0)
            {
                if (TutorialManager.instance.AttemptTutorialPopup(TutorialType.AltFire))
                {
                    _altFireTutorial = true;
                }
            }
        }

        if (_hasAltFired && !_altFireTutorialCleared)
        {
            _altFireTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.AltFire);
        }
        
        if (!_dashTutorial)
        {
            if (m_CurrentAmmo == 0)
            {
                if(TutorialManager.instance.AttemptTutorialPopup(TutorialType.Reload))
                {
                    _dashTutorial = true;
                }
            }
        }

        if (_hasDashed && !_dashTutorialCleared)
        {
            _dashTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.Reload);
        }

        if (!_trampleTutorial)
        {
            if (TutorialManager.instance.AttemptTutorialPopup(TutorialType.Trample))
            {
                _trampleTutorial = true;
            }
        }

        if (_hasTrampled && !_trampleTutorialCleared)
        {
            _trampleTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.Trample);
        }
    }

    /// <summary>
    /// True while any of the three secondary inputs is held: button, axis above 0.5, or right
    /// bumper.
    /// </summary>
    private bool SecondaryHeld()
    {
        return Input.GetButton("SecondaryButton") || Input.GetAxisRaw("SecondaryAxis") > .5f || Input.GetButton("RightBumper");
    }

    public void StoreMovementInfo(Vector2 info)
    {
        _movementInfo = info;
    }

    

    /// <summary>
    /// Starts a cooldown at once, regardless of heat. It zeroes the charges, and Update's countdown
    /// then restores them all when the ratio reaches 1. m_Heat is not changed here and is reset
    /// when the cooldown ends.
    /// </summary>
    public void StartOverHeat()
    {
        m_WeaponOverHeating = true;
        m_OverHeatStart = Time.time;
        m_WeaponOverHeatBackground.SetActive(true);
        CameraFollow.instance.Shake(1f, 2f, 0f);
        PublicVars.instance.Music.SetLowCut(1f);
        if (m_Neon)
        {
            PostProcessingRuntime.instance.SetBloom(1f);
        }
        else
        {
            PostProcessingRuntime.instance.SetBloom(1f);
        }
        m_CurrentTeleCharges = 0;
        SetTeleportChargeIcons();
        ShakeAllTeleCharges(false);
    }

    /// <summary>
    /// Fills one ammo type to its maximum and redraws its icons without a shell.
    /// </summary>
    private void ResetAmmo(bool secondary)
    {
        if (secondary)
        {
            m_CurrentSecondaryAmmo = m_MaxSecondaryAmmo;
        }
        else
        {
            m_CurrentAmmo = m_MaxAmmo;
        }
        UpdateBulletUI(false, secondary);
    }

    /// <summary>
    /// Adds ammo capped at the maximum. The default targets secondary ammo, as the trample refill
    /// relies on.
    /// </summary>
    private void IncrementAmmo(int amount, bool secondary = true)
    {
        if (secondary)
        {
            m_CurrentSecondaryAmmo += amount;
            
            if (m_CurrentSecondaryAmmo > m_MaxSecondaryAmmo)
            {
                m_CurrentSecondaryAmmo = m_MaxSecondaryAmmo;
            }
        }
        else
        {
            m_CurrentAmmo += amount;
            
            if (m_CurrentAmmo > m_MaxAmmo)
            {
                m_CurrentAmmo = m_MaxAmmo;
            }
        }

        UpdateBulletUI(false, secondary);
    }

    /// <summary>
    /// There is no lower bound here; the only shown caller checks ammo above zero first. Plays the
    /// shell effect through UpdateBulletUI.
    /// </summary>
    private void DecrementAmmo(bool secondary)
    {
        if (secondary)
        {
            m_CurrentSecondaryAmmo--;
        }
        else
        {
            m_CurrentAmmo--;
        }
        UpdateBulletUI(true, secondary);
    }

    /// <summary>
    /// Empties one ammo type and redraws its icons.
    /// </summary>
    public void LoseAllAmmo(bool secondary)
    {
        if (secondary)
        {
            m_CurrentSecondaryAmmo = 0;
        }
        else
        {
            m_CurrentAmmo = 0;
        }
        UpdateBulletUI(false, secondary);
    }

    /// <summary>
    /// Shows bullet icon i when i is below the current ammo. The mini icon array must be at least
    /// as long as the main one.
    /// </summary>
    private void UpdateBulletUI(bool spawnShell, bool secondary)
    {
        var uiBullets = (secondary ? m_UIBulletsSecondary : m_UIBullets);
        var miniUiBullets = (secondary ? m_MiniUIBulletsSecondary : m_MiniUIBullets);
        var slideAnim = (secondary ? m_BulletSlideSecondaryAnim : m_BulletSlideAnim);
        var currentAmmo = (secondary ? m_CurrentSecondaryAmmo : m_CurrentAmmo);
        for (int i = 0; i < uiBullets.Length; i++)
        {

            uiBullets[i].SetActive(i < currentAmmo);
            miniUiBullets[i].SetActive(i < currentAmmo);
        }

        // The slide animation always plays on a shot; the shell only plays when the preference is
        // on.
        if (spawnShell)
        {
            slideAnim.SetTrigger("Trigger");
            if (!_showShells)
            {
                return;
            } 
            //shell
            var currentShellIndex = secondary ? m_ShellIndexSecondary : m_ShellIndex;
            var bulletShells = secondary ? m_BulletShellsSecondary : m_BulletsShells;
                    
            // The index advances before use, so from 0 the first shell shown is index 1, wrapping
            // at the array length.
            currentShellIndex = (currentShellIndex + 1) % bulletShells.Length;
            if (secondary)
            {
                m_ShellIndexSecondary = currentShellIndex;
            }
            else
            {
                m_ShellIndex = currentShellIndex;
            }
            bulletShells[currentShellIndex].gameObject.SetActive(true);

            // The shared counter cycles 1, 2, 3, 0, so triggers "Trigger 1" through "Trigger 0"
            // alternate across both ammo types.
            m_ShellAnimIndex = (m_ShellAnimIndex + 1) % 4;
            bulletShells[currentShellIndex].SetTrigger("Trigger "+m_ShellAnimIndex);
        }
    }

    /// <summary>
    /// Has no effect while overheating. The clamp to 0..max lets a negative amount remove primary
    /// ammo.
    /// </summary>
    public void AddAmmo(int extraAmmo)
    {
        if (!m_WeaponOverHeating)
        {
            m_CurrentAmmo = Mathf.Clamp(m_CurrentAmmo + extraAmmo, 0, m_MaxAmmo);
            UpdateBulletUI(false, false);
        }
    }

    /// <summary>
    /// Callers must ensure a charge remains (Update checks above zero). Restarts the recharge wait
    /// and shakes the icon of the slot just emptied.
    /// </summary>
    private void DecrementTeleCharges()
    {
        m_CurrentTeleCharges--;
        m_TeleRechargeStart = Time.time;
        SetTeleportChargeIcons();
        ShakeTeleCharges(m_CurrentTeleCharges, false);
    }

    /// <summary>
    /// index must be valid for both the shake and noise arrays. The sound plays only when a charge
    /// is gained.
    /// </summary>
    private void ShakeTeleCharges(int index, bool goingUp)
    {
        m_TeleIconShakes[index].StartShake();
        if (goingUp)
        {
            SFX.instance.PlayFX(m_TeleIconNoises[index]);
        }
    }

    /// <summary>
    /// Shakes every charge icon, and on refill plays the noise at index 2, so that array needs at
    /// least 3 entries.
    /// </summary>
    private void ShakeAllTeleCharges(bool goingUp)
    {
        for (int i = 0; i < m_TeleportCharges; i++)
        {
            m_TeleIconShakes[i].StartShake();
        }

        if (goingUp)
        {
            SFX.instance.PlayFX(m_TeleIconNoises[2]);
        }
    }

    /// <summary>
    /// Shows icon i only when i is below the current charge count, for both the main and mini sets.
    /// </summary>
    private void SetTeleportChargeIcons()
    {
        for (int i = 0; i < m_TeleportCharges; i++)
        {
            m_TeleChargeIcons[i].SetActive(i < m_CurrentTeleCharges);
            m_MiniTeleChargeIcons[i].SetActive(i < m_CurrentTeleCharges);
        }
    }

    private void UpdateAmmoIcons(bool down)
    {
    }

    /// <summary>
    /// Returns the cutoff curve at the current cooldown ratio while overheating, and 1 otherwise.
    /// </summary>
    public float HeatSpeedReduction()
    {
        if (m_WeaponOverHeating)
        {
            return m_HeatCutoffCurve.Evaluate(m_HeatRatio);
        }
        else
        {
            return 1f;
        }
    }

    /// <summary>
    /// Counts toward Statue only while standing still.
    /// </summary>
    public void EnemyDied()
    {
        if (m_Gravity.PlayerStandingStill)
        {
            m_EnemiesKilledWhileStationary++;
        }
    }
    
    //Switch to a different alternative weapon
    public void ChangeWeapon(Weapons weapon)
    {
        // Changes only the secondary weapon; choosing regular makes the secondary the same as the
        // primary. explosionActive is not changed. An unknown value throws before the sprite is
        // swapped.
        switch (weapon)
        {
            case Weapons.regular:
                m_SecondaryWeaponScript = m_RegularWeaponScript;
                break;
            case Weapons.scatter:
                m_SecondaryWeaponScript = m_ScatterWeaponScript;
                break;
            case Weapons.radius:
                m_SecondaryWeaponScript = m_RadiusWeaponScript;
                break;
            case Weapons.grenade:
                m_SecondaryWeaponScript = m_GrenadeWeaponScript;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(weapon), weapon, null);
        }

        m_WeaponSpriteRenderer.sprite = m_WeaponsSpriteDict[weapon];
    }

    /// <summary>
    /// Each case changes one stat and shows a popup of the resulting value, to two decimals, at the
    /// camera's position.
    /// </summary>
    public void Upgrade(UpgradeType type)
    {
        switch (type)
        {
            // Scales only the variable part of the recharge. With 2 and a ratio of 0.8 it becomes
            // 1.6, and the popup adds the base.
            case UpgradeType.DashCooldown:
                var dashCooldown = m_TeleportRecharge;
                dashCooldown *= _teleportUpgradeRatio;
                m_TeleportRecharge = dashCooldown;
                PublicVars.instance.Popup.DisplayScore(string.Format("Dash Recharge\n{0:n2}", m_TeleportRecharge+m_TeleportRechargeBase),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            case UpgradeType.BulletChance:
                _bulletChance += _bulletChanceUpgrade;
                PublicVars.instance.Popup.DisplayScore(string.Format("Bullet Chance\n{0:n2}", _bulletChance),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            case UpgradeType.FireRate:
                var fireInterval = m_FireInterval;
                fireInterval *= _firerateUpgradeRatio;
                m_FireInterval = fireInterval;
                PublicVars.instance.Popup.DisplayScore(string.Format("Fire Rate\n{0:n2}", (1f/(m_FireInterval + _fireIntervalBase))),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            // Keeps a fraction of the gap to the cap. With distance 4, cap 8 and factor 0.5, the
            // gap 4 becomes 2, giving 6, then 7 after a second upgrade.
            case UpgradeType.DashDistance:
                var distance = m_TeleportMaxDistance - m_TeleportDistance;
                distance *= m_TeleportDistanceUpgrade;
                m_TeleportDistance = m_TeleportMaxDistance - distance;
                PublicVars.instance.Popup.DisplayScore(string.Format("Dash Distance\n{0:n2}", m_TeleportDistance),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            // Works like distance on the bonus width. The popup shows the full width, 1 plus the
            // bonus.
            case UpgradeType.DashWidth:
                var width = m_TeleportMaxBonusWidth - m_TeleportBonusWidth;
                width *= m_TeleportWidthUpgrade;
                m_TeleportBonusWidth = m_TeleportMaxBonusWidth - width;
                PublicVars.instance.Popup.DisplayScore(string.Format("Dash Width\n{0:n2}", 1f + m_TeleportBonusWidth),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            // Compounds on the static multiplier: from 1 with 1.1 it gives 1.1, then 1.21.
            case UpgradeType.BulletSpeed:
                _bulletSpeed *= _bulletSpeedUpgrade;
                PublicVars.instance.Popup.DisplayScore(string.Format("Bullet Speed\n{0:n2}", _bulletSpeed),
                    new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
