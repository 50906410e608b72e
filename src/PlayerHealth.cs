/*
 * Runs the player's bleed-out mechanic: a hit that passes the invulnerability checks starts a
 * timed bleed, and Update drives the danger bar, red screen and music filter from how far the
 * bleed has run, calling Die when it runs out. OutOfDanger ends a bleed and grants a short
 * invulnerability. ChangeBleedTime lengthens or shortens the allowance, and each new bleed
 * shortens it. Die sets PlayerDead in the shared PublicVars, after which Update slows time to zero
 * over two real seconds and then calls EndLevel.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class PlayerHealth : Health
{
    /// <summary>
    /// m_DangerTime is the stored bleed allowance in seconds and includes one extra
    /// m_DangerTimeReduction, which the next bleed subtracts.
    /// </summary>
    [SerializeField] private float m_DangerTime, m_DangerTimeReduction, m_InvulnerableTime, m_DashInvulnerableTime, m_ExtraHitTimePenalty;

    /// <summary>
    /// Time stamps: bleed start, and the starts of the post-bleed and dash invulnerability windows.
    /// </summary>
    private float m_DangerStart, _iFrameStart, _dashIFrameStart;

    /// <summary>
    /// Shared by two phases: bleed progress 0 to 1 while alive, then the 1 to 0 time-scale ramp
    /// after death.
    /// </summary>
    private float m_Ratio;

    [SerializeField] private ScorePopup m_BleedTimePopup;

    [SerializeField] private GameObject m_DangerBarBG;

    [SerializeField] private Image m_DangerBar;

    [SerializeField] private SpriteRenderer m_SpriteRenderer;

    [SerializeField] private float m_FlashInteval;

    [SerializeField] private ParticleSystem m_BleedParticles, m_BurstParticles;

    [SerializeField] private GameObject m_BleedPopup;
    [SerializeField] private Text m_BleedTimeText;

    [SerializeField] private GUIShake m_BleedPopupTimeShake;
    [SerializeField] private float m_BleedPopupInterval;

    private float m_BleedTimer;

    [SerializeField] private ParticleSystem m_BloodBagPop;

    [SerializeField] private AudioClip m_BloodBagSFX;

    [SerializeField] private TrailRenderer m_TrailRenderer;

    [SerializeField] private Color m_BleedTrailColor;

    private Color m_RegularTrailColor;

    private bool m_InDanger;

    [SerializeField] private Animator m_Anim;

    private Aim m_Aim;

    private float m_TimeDied;

    private bool m_LevelEnded;


    public bool Bleeding => m_InDanger;

    /// <summary>
    /// Passed to PublicVars on death so the killer's sprite can be shown.
    /// </summary>
    private Sprite m_MostRecentAttacker;

    /// <summary>
    /// Tutorial flags keep the stop-bleeding popup from being shown or cleared more than once.
    /// </summary>
    bool _bleedTutorial;
    bool _bleedTutorialCleared;
    bool _hasStoppedBleeding;

    protected override void Start()
    {
        base.Start();

        m_Aim = GetComponentInParent<Aim>();
        m_RegularTrailColor = m_TrailRenderer.startColor;
        // The label shows the allowance before the extra reduction is added below. E.g. 5 with
        // reduction 1: the label reads 5, the stored value becomes 6, and the first hit's
        // ChangeBleedTime(-1) gives a 5 second bleed.
        m_BleedTimeText.text = m_DangerTime.ToString();
        m_DangerTime += m_DangerTimeReduction;
    }

    void Update()
    {
        // m_LevelEnded stops this block after EndLevel has run once.
        if (PublicVars.instance.PlayerDead && !m_LevelEnded)
        {
            // Uses unscaled time because the time scale itself is being lowered. One real second
            // after death the ratio is 0.5, so the game runs at half speed and half pitch.
            m_Ratio = 1 - Mathf.InverseLerp(m_TimeDied, m_TimeDied + 2f, Time.unscaledTime);
            Time.timeScale = m_Ratio;
            PublicVars.instance.Music.SetAudioPitch(m_Ratio);
            // InverseLerp clamps, so the ratio reaches exactly 0 after two seconds.
            if(m_Ratio == 0)
            {
                EndLevel();
            }
        }
        // Retried every frame of a bleed until the tutorial manager accepts the popup.
        if (!_bleedTutorial && m_InDanger && TutorialManager.instance.AttemptTutorialPopup(TutorialType.StopBleeding))
        {
            _bleedTutorial = true;
        }
        if(_hasStoppedBleeding && !_bleedTutorialCleared)
        {
            // Retried each frame until the clear call reports success.
            _bleedTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.StopBleeding);
        }
        if (m_InDanger == true && !PublicVars.instance.PlayerDead)
        {
            // Flashes during the first m_InvulnerableTime of a bleed. The sprite is shown in the
            // second half of each flash period; with an interval of 0.2 it is visible while
            // Time.time % 0.2 is above 0.1.
            if (Time.time < m_DangerStart + m_InvulnerableTime)
            {
                m_SpriteRenderer.enabled = Time.time % m_FlashInteval > (m_FlashInteval / 2);
            }
            else
            {
                m_SpriteRenderer.enabled = true;
            }

            // The popup shows for the first third of each interval.
            m_BleedPopup.SetActive((Time.time % m_BleedPopupInterval < m_BleedPopupInterval / 3));

            m_DangerBarBG.SetActive(true);

            // Clamped bleed progress: 0 at the hit, 1 when m_DangerTime seconds have passed.
            m_Ratio = (Mathf.InverseLerp(m_DangerStart, m_DangerStart + m_DangerTime, Time.time));

            // The bar empties by 80% progress and stays empty after that; at 0.4 progress it is
            // half full.
            m_DangerBar.fillAmount = Mathf.InverseLerp(0.8f, 0, m_Ratio);

            PublicVars.instance.Music.SetHighCut(Mathf.Lerp(0.5f, 1f, m_Ratio));

            PostProcessingRuntime.instance.SetRed(m_Ratio);
            PostProcessingRuntime.instance.SetAberration(m_Ratio);

            // Exact equality works because InverseLerp clamps to 1 once time passes the end.
            if (m_Ratio == 1)
            {
                Die();
            }
        }
        else
        {
            m_BleedPopup.SetActive(false);

            m_DangerBarBG.SetActive(false);
        }
    }

    /// <summary>
    /// The amount and direction are not used; every accepted hit acts the same.
    /// </summary>
    public override void ChangeHealth(float difference, Vector2 damageDirection, Sprite attackerSprite)
    {
        // Hits are ignored while dead, teleporting, after the level has ended, and inside the
        // post-bleed and dash invulnerability windows.
        if (!PublicVars.instance.PlayerDead &&
            !m_Aim.m_TeleportInvulnerable &&
            !PublicVars.instance.Score.LevelEnded &&
            Time.time > _iFrameStart + m_InvulnerableTime &&
            Time.time > _dashIFrameStart + m_DashInvulnerableTime)
        {
            //This'll be the sprite shown when the player gets killed.
            //Some enemies won't move the player, but they'll watch the player die, so whatever.
            m_MostRecentAttacker = attackerSprite;

            // A hit during a bleed, once its opening invulnerability has passed, moves the bleed's
            // start earlier, so the deadline comes m_ExtraHitTimePenalty seconds sooner.
            if (m_InDanger == true && PublicVars.instance.PlayerDead == false && Time.time > m_DangerStart + m_InvulnerableTime)
            {
                m_BurstParticles.Play();

                m_DangerStart -= m_ExtraHitTimePenalty;
            }
            else if(m_InDanger == false)
            {
                // A stored allowance of 1 or less kills outright instead of starting a bleed.
                if (m_DangerTime <= 1)
                {
                    Die();
                    return;
                }
                m_InDanger = true;
                // Each bleed permanently shortens the allowance for this one and all later bleeds.
                ChangeBleedTime(-m_DangerTimeReduction);
                m_DangerStart = Time.time;
                CameraFollow.instance.Shake(1, 2);
                m_TrailRenderer.startColor = m_BleedTrailColor;
                m_TrailRenderer.endColor = m_BleedTrailColor;

                m_BurstParticles.Play();
                m_BleedParticles.Play();

                // The list is copied because Despawn removes each projectile from the live list;
                // changing that list inside its own foreach would throw.
                List<Projectile> liveList = new List<Projectile>(PublicVars.instance.CurrentlyActivePlayerProjectiles);
                foreach (Projectile p in liveList)
                {
                    p.Despawn();
                }
                PublicVars.instance.Score.ResetMultiplier();
            }
        }
    }

    public void Die()
    {
        // The guard makes the death sequence run only once.
        if (!PublicVars.instance.PlayerDead)
        {
            PublicVars.instance.PlayerDead = true;
            PublicVars.instance.m_KillerEnemySprite = m_MostRecentAttacker;
            m_Anim.SetTrigger("Die");
            // Read by Update as the start of the two-second slowdown.
            m_TimeDied = Time.unscaledTime;
            PublicVars.instance.Score.EndLevel();

            PostProcessingRuntime.instance.SetRed(1);
            PostProcessingRuntime.instance.SetAberration(1);
        }
    }

    public void BossDied()
    {
    }

    /// <summary>
    /// A positive dif lengthens the allowance and a negative one shortens it. The result is clamped
    /// at zero, so it cannot go negative.
    /// </summary>
    public void ChangeBleedTime(float dif)
    {
        m_DangerTime += dif;

        m_DangerTime = Mathf.Clamp(m_DangerTime, 0, float.PositiveInfinity);
        // The label shows the next bleed's length, not the stored value that includes the extra
        // reduction.
        m_BleedTimeText.text = (m_DangerTime - m_DangerTimeReduction).ToString();

        // Mathf.Sign returns 1 for zero, so a dif of 0 also plays the pickup effects.
        if (Mathf.Sign(dif) > 0)
        {
            SFX.instance.PlayFX(m_BloodBagSFX);

            m_BloodBagPop.Play();

            CameraFollow.instance.Shake(1, 1);
        }

        // The label shakes on every change, in either direction.
        m_BleedPopupTimeShake.StartShake();
    }
    /// <summary>
    /// Called once the death slowdown reaches zero.
    /// </summary>
    public void EndLevel()
    {
        m_LevelEnded = true;
        // A story level is failed: its stats go to the stat scene, which retries it.
        if (PublicVars.instance.StoryLevel)
        {
            LevelManager.instance.SendLevelStats(PublicVars.instance.Score.Score, PublicVars.instance.Score.LevelTime, false);
            LevelManager.instance.LoadStatScene(4f, false);
            return;
        }
        // Outside story levels, the score is uploaded and the enemies-killed display takes over.
        LeaderboardUI.instance.UploadScore(PublicVars.instance.Score.Score);
        GameManager.instance.TurnOffMiniHUD();
        PublicVars.instance.EnemiesKilledDisplay.StartDisplay();
        PublicVars.instance.Music.SetLowCut(0);
        PublicVars.instance.Music.SetHighCut(0);
    }

    public void OutOfDanger()
    {
        // Calls within 0.0125 seconds of a bleed starting are ignored, so they do not end it.
        if (!PublicVars.instance.PlayerDead && Time.time > m_DangerStart + 0.0125f)
        {
            //since player stayed alive during danger time, we add a small i-frame
            if (m_InDanger)
            {
                _hasStoppedBleeding = true;
                // Starts the window that ChangeHealth checks against m_InvulnerableTime.
                _iFrameStart = Time.time;
            }

            m_InDanger = false;

            // Swaps in a fresh copy of the bleed emitter. The old one stops emitting, so its
            // particles fade out where they are, while the clone takes its place on the player for
            // the next bleed.
            if (m_BleedParticles.isPlaying)
            {
                ParticleSystem newTrail = Instantiate(m_BleedParticles, m_BleedParticles.transform.parent);
                if (Settings.Roguelite)
                {
                    // In roguelite mode the stopped emitter is moved under the current room.
                    m_BleedParticles.transform.parent = RoomManager.instance.CurrentRoomObject.transform;
                }
                m_BleedParticles.Stop();
                // Clear removes any particles that were copied along with the emitter.
                newTrail.Clear();
                newTrail.gameObject.name = "Bleed Particles(Clone)";
                m_BleedParticles = newTrail;
            }

            m_TrailRenderer.startColor = m_RegularTrailColor;
            m_TrailRenderer.endColor = m_RegularTrailColor;
            m_SpriteRenderer.enabled = true;
            PublicVars.instance.Music.SetHighCut(0);
            PostProcessingRuntime.instance.SetRed(0);
            PostProcessingRuntime.instance.SetAberration(0);
        }
    }
    /// <summary>
    /// Starts the dash invulnerability window that ChangeHealth checks against
    /// m_DashInvulnerableTime.
    /// </summary>
    public void OnDash()
    {
        _dashIFrameStart = Time.time;
    }

}
