/*
 * Tracks the score, a decaying multiplier, kill batches and the level timer, and drives their UI.
 * AddScore queues awards; once m_MultikillPeriod passes without a new one, Update hands the batch
 * to ProcessPendingScores. That method adds each award to m_Score, raises the multiplier once per
 * award and shows a combined popup. Each frame Update drains the multiplier bar over the grace
 * period and resets the multiplier when the bar empties. EndLevel flushes any pending awards and
 * freezes the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    [SerializeField]
    private List<ScoreAndPos> m_PendingScores = new List<ScoreAndPos>();
    [SerializeField]
    private List<ScorePopup> m_ScorePopups = new List<ScorePopup>();
    [SerializeField]
    private List<ScorePopup> m_MultikillPopup = new List<ScorePopup>();

    public int AllTimeScore = 0;
    public int WeeklyScore = 0;
    public int DailyScore = 0;
    public bool HighScoresLoaded = false;

    private ulong m_Score = 0;
    [SerializeField]
    private float m_Multiplier;
    [SerializeField]
    private float m_MultiplierWaterMark;
    [SerializeField]
    private float m_MultiplierGracePeriod;
    [SerializeField]
    private float m_MultiplierIncrease;
    /// <summary>
    /// The grace period in use: CoolOffStarted doubles the serialized one and CoolOffEnded restores
    /// it.
    /// </summary>
    private float m_ActualGracePeriod;
    private float m_TimeLastIncreased;
    private float m_Ratio;

    private int _enemiesKilled = 0;
    [SerializeField]
    private float m_MultikillPeriod;
    [SerializeField]
    private float m_MultikillShortPeriod;
    private float m_ActualMultikillPeriod;
    private float m_MultikillTimer = 0.0f;

    [SerializeField]
    private SpriteRenderer m_ScoreBGRenderer;

    [SerializeField]
    private Text m_ScoreText;
    [SerializeField]
    private Text m_MultiText;
    [SerializeField]
    private Image m_MultiBar;

    private float m_TimeLevelStarted;
    private float m_TimeLevelFinished;
    [SerializeField]
    private Text m_TimerText;


    private bool m_LevelEnded = false;


    [SerializeField]
    private GUIShake m_ScoreTextShake;
    [SerializeField]
    private GUIShake m_MultiTextShake;
    [SerializeField]
    private GUIShake m_MultiBarShake;

    private int m_PopupIndex = 0;
    private int m_MultikillPopupIndex = 0;

    private Vector2 m_MultikillPos;

    [SerializeField]
    private ParticleSystem[] _bonusMultiParticles;

    [SerializeField]
    private AudioClip m_IncreaseScoreSound;
    [SerializeField]
    private AudioClip m_MultiplierEndedSound;
    [SerializeField]
    private AudioClip m_MultikillSound;
    private AudioSource m_Audio;

    private Aim _aim;

    private bool _canRegainMultiplier = false;

    private AchievementManager _achievementManager;

    public ulong Score
    {
        get { return m_Score; }
    }

    public bool LevelEnded
    {
        get { return m_LevelEnded; }
    }

    public float LevelTime { get { return m_TimeLevelFinished - m_TimeLevelStarted; } }

    private void Start()
    {
        m_Audio = GetComponent<AudioSource>();
        _aim = Aim.instance;

        m_TimeLevelStarted = Time.unscaledTime;

        m_ActualGracePeriod = m_MultiplierGracePeriod;

        _achievementManager = GameManager.instance.AchievementManager;
    }

    public void CoolOffStarted()
    {
        m_ActualGracePeriod = m_MultiplierGracePeriod * 2.0f;
        // Shifts the start time so the bar keeps its fill. At ratio 0.5, going from 4 to 8 seconds
        // moves the start to 4 seconds ago, and 4/8 is still 0.5, now draining half as fast.
        m_TimeLastIncreased = Time.time - m_Ratio * m_ActualGracePeriod;
    }

    public void CoolOffEnded()
    {
        m_ActualGracePeriod = m_MultiplierGracePeriod;
        m_TimeLastIncreased = Time.time - m_Ratio * m_ActualGracePeriod;
    }


    private void Update()
    {
        // Every AddScore restarts m_MultikillTimer, so awards less than m_MultikillPeriod apart
        // are batched together.
        if (m_PendingScores.Count > 0 && Time.time > m_MultikillTimer + m_MultikillPeriod)
        {
            ProcessPendingScores();
        }
        if (!m_LevelEnded)
        {
            // The clock uses unscaled time while the multiplier decay below uses scaled Time.time,
            // so a zero timeScale stops the decay but not the clock.
            m_TimerText.text = Utils.GetFormattedTimeString(Time.unscaledTime - m_TimeLevelStarted);
            // Share of the grace period gone since the last increase; the bar shows what is left.
            m_Ratio = Mathf.InverseLerp(m_TimeLastIncreased, m_TimeLastIncreased + m_ActualGracePeriod, Time.time);
            m_MultiBar.fillAmount = 1 - m_Ratio;
            // InverseLerp clamps, so this holds on every frame after expiry; ResetMultiplier only
            // acts above x1, so the later calls do nothing.
            if (m_Ratio == 1)
            {
                ResetMultiplier();
            }
        }
    }

    public void ResetMultiplier()
    {
        if (m_Multiplier > 1.0f)
        {
            // Losing a multiplier of 100 or more arms the RegainMultiplier achievement for the
            // next time 100 is reached.
            if (m_Multiplier >= 100.0f)
            {
                _canRegainMultiplier = true;
            }
            m_Multiplier = 1.0f;
            m_MultiText.text = "x1";
            m_Audio.pitch = 1.0f;
            m_Audio.PlayOneShot(m_MultiplierEndedSound);
            m_MultiBarShake.StartShake();

            PublicVars.instance.Popup.DisplayScore("Multiplier Lost", new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y), true);
        }
    }

    public void IncreaseMultiplier(float multiplier, bool bonus = false)
    {
        m_Multiplier += m_MultiplierIncrease * multiplier;
        // Below m_MultiplierWaterMark, which then tracks the highest multiplier, an extra base
        // step is added. With increase 0.5, watermark 4 and multiplier 1, a factor of 1 gives 1.5
        // and then 2.0.
        if (m_Multiplier < m_MultiplierWaterMark)
        {
            m_Multiplier += m_MultiplierIncrease;
        }
        if (m_Multiplier > m_MultiplierWaterMark)
        {
            m_MultiplierWaterMark = m_Multiplier;
        }
        // Restarts the grace period, so the bar is full again.
        m_TimeLastIncreased = Time.time;
        m_MultiBar.fillAmount = 1.0f;
        m_MultiText.text = "x" + m_Multiplier.ToString();

        if (m_Multiplier >= 100.0f && _canRegainMultiplier)
        {
            _achievementManager.UnlockAchievement(Achievement.RegainMultiplier);
        }

        if (m_Multiplier >= 100.0f && !_aim.HasShot)
        {
            _achievementManager.UnlockAchievement(Achievement.NoFirex100);
        }

        if (m_Multiplier >= 100.0f && !_aim.HasTrampled)
        {
            _achievementManager.UnlockAchievement(Achievement.NoTramplex100);
        }

        m_MultiTextShake.StartShake();
        if (bonus)
        {
            foreach (ParticleSystem effect in _bonusMultiParticles)
            {
                effect.Play();
            }
        }
        else
        {
            m_ScoreTextShake.StartShake();
        }
    }


    public void EnemyDied(bool boss = false)
    {
        // Both conditions are evaluated; a boss as the very first kill grants a bonus multiplier
        // increase.
        if (_enemiesKilled == 0 & boss)
        {
            PublicVars.instance.Score.IncreaseMultiplier(1.0f, true);
            _achievementManager.UnlockAchievement(Achievement.BossFirst);
        }

        _enemiesKilled += 1;

        // The counts are checked for equality, so each kill achievement is requested once, on the
        // 50th or the 500th kill.
        if (_enemiesKilled == 50)
        {
            _achievementManager.UnlockAchievement(Achievement.KillRound50);
        }
        else if (_enemiesKilled == 500)
        {
            _achievementManager.UnlockAchievement(Achievement.KillRound500);
        }
    }

    public void AddScore(float value, Vector2 pos, float multiplier)
    {
        m_MultikillTimer = Time.time;
        m_PendingScores.Add(new ScoreAndPos(value, pos, multiplier));

        // Popups are reused round-robin; this one shows the batch size so far, one unit above the
        // position.
        m_ScorePopups[m_PopupIndex].DisplayScore("x" + m_PendingScores.Count.ToString(), pos + Vector2.up);
        m_PopupIndex = (m_PopupIndex + 1) % m_ScorePopups.Count;
    }

    // Deal with all the scores we have right now
    private void ProcessPendingScores()
    {
        m_MultikillPos = Vector2.zero;

        float score = 0.0f;
        foreach (ScoreAndPos data in m_PendingScores)
        {
            // The popup total also multiplies by the batch size, and ProcessScore raises
            // m_Multiplier between entries. Two awards of 100 at x2, each raising it by 1, show
            // 100*2*2 + 100*2*3 = 1000, while m_Score gains 200 + 300.
            score += data.Value * m_PendingScores.Count * m_Multiplier;
            ProcessScore(data);
            m_MultikillPos += data.Pos;
        }
        // Both callers process only when the list is non-empty, so this average never divides by
        // zero.
        m_MultikillPos /= m_PendingScores.Count;

        m_MultikillPopup[m_MultikillPopupIndex].DisplayScore(Mathf.Floor(score).ToString(), m_MultikillPos);
        m_MultikillPopupIndex = (m_MultikillPopupIndex + 1) % m_MultikillPopup.Count;

        if (m_PendingScores.Count > 1)
        {
            m_Audio.pitch = 1.0f;
            m_Audio.PlayOneShot(m_MultikillSound);
        }
        else
        {
            // A single award raises the pitch with the multiplier: x6 gives 0.7 + 0.3 = 1.0.
            m_Audio.pitch = 0.7f + (m_Multiplier / 20.0f);
            m_Audio.PlayOneShot(m_IncreaseScoreSound);
        }
        m_PendingScores.Clear();
    }

    private void ProcessScore(ScoreAndPos sap)
    {
        ulong addTo = m_Score + (ulong)(sap.Value * m_Multiplier);

        // The whole ulong sum is kept, so a score past uint.MaxValue does not wrap.
        m_Score = addTo >= ulong.MaxValue ? ulong.MaxValue : addTo;

        IncreaseMultiplier(sap.MultiplierMultiplier);

        // The displayed score goes through the leaderboard conversion and back, then the n0 format
        // adds digit grouping.
        m_ScoreText.text = LeaderboardManager.ConvertScoreFromLeaderboard(LeaderboardManager.ConvertScoreToLeaderboard(m_Score)).ToString("n0");

        // The background width grows by 0.875 per character: "1,234" gives 0.8 + 5 × 0.875 =
        // 5.175.
        m_ScoreBGRenderer.size = new Vector2(0.8f + 0.875f * m_ScoreText.text.Length, m_ScoreBGRenderer.size.y);
    }

    public void NonScorePopup(string toDisplay, Vector2 pos)
    {
        m_ScorePopups[m_PopupIndex].DisplayScore(toDisplay, pos);
        m_PopupIndex = (m_PopupIndex + 1) % m_ScorePopups.Count;
    }

    public void EndLevel()
    {
        if (Time.timeSinceLevelLoad < 10.0f)
        {
            _achievementManager.UnlockAchievement(Achievement.SpeedRun);
        }
        // Flushes a batch that is still waiting, so the final score includes it.
        if (m_PendingScores.Count > 0)
        {
            ProcessPendingScores();
        }
        PublicVars.instance.PlayerHealth.OutOfDanger();
        _achievementManager.SetStat(Stat.Kills, _enemiesKilled);


        m_TimeLevelFinished = Time.unscaledTime;
        // Once this is set, Update stops the timer and the multiplier decay, and LevelTime stays
        // fixed.
        m_LevelEnded = true;
        m_TimerText.text = Utils.GetFormattedTimeString(LevelTime);
    }
}
