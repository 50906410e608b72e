/*
 * Adds enemy bookkeeping to the shared Health base. Start records the spawn time, registers with a
 * room and can rebuild the path grid, and Update drives a boss health bar and a one-minute
 * survival achievement. On death, remote triggers fire and a grid rebuild is queued; the rest runs
 * once behind m_Dead: unless the enemy is a crate it reports score, kills and quick-kill rewards
 * to shared managers, and an enemy with a health bar also blasts nearby Health objects. The public
 * Die with reset is a lighter variant that records no corpse or aim kill and calls OutOfDanger
 * only when reset is true.
 */
using UnityEngine;

public class EnemyHealth : Health
{
    [SerializeField] private float m_FrenzyScale;
    [SerializeField] private GameObject m_Container;
    [SerializeField] private bool m_DoesntStopBleed;
    [SerializeField] private bool m_Crate;
    [SerializeField] private bool m_BypassRegularDeath;
    [SerializeField] private GameObject[] m_TriggerOnDeath;
    [SerializeField] private UnityEngine.UI.Image m_HealthBar;
    [SerializeField] private float m_ScoreValue;
    /// <summary>
    /// This property treats an enemy as a boss when it has a health bar; the separate _boss flag
    /// drives scoring and the long-life achievement.
    /// </summary>
    public bool IsBoss
    {
        get
        {
            return m_HealthBar != null;
        }
    }

    [SerializeField] private bool m_ChangeSpriteOnDamage;
    [SerializeField] private bool m_ChangeAnimationOnDamage;
    [SerializeField] private bool _remakeGrid;
    [SerializeField] private Sprite[] m_DamageSprites;
    [SerializeField] private SpriteRenderer m_SpriteRenderer;
    [SerializeField] private Animator m_SpriteAnimator;

    private MusicTrigger m_MusicTrigger;

    private RoomObject _room;

    private float m_SpawnTime;
    private bool m_Dead;

    [SerializeField] private bool _boss;
    [SerializeField] private Sprite m_Sprite;
    private AchievementManager _achievements;
    private Transform _player;


    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        _achievements = GameManager.instance.AchievementManager;
        m_SpawnTime = Time.time;
        if(m_Sprite == null)
        {
            m_Sprite = GetComponentInChildren<SpriteRenderer>().sprite;
        }

        if(_room != null)
        {
            _room.RegisterEnemy(this);
        }

        if (_remakeGrid)
        {
            AStarGrid.instance.RemakeGrid();
        }

        _player = Gravity.instance.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Checked each frame until unlocked: a _boss enemy still alive 60 seconds after Start
        // earns it.
        if (!_achievements.Unlocked(Achievement.LongLifeBoss) && _boss && Time.time > m_SpawnTime + 60)
            _achievements.UnlockAchievement(Achievement.LongLifeBoss);

        if (m_HealthBar)
        {
            m_HealthBar.fillAmount = m_CurrentHealth / m_MaxHealth;
        }
    }

    private void BlowUp()
    {
    }

    public void SetMusicTrigger(MusicTrigger musicTrigger)
    {
        m_MusicTrigger = musicTrigger;
    }

    /// <summary>
    /// Runs on any destruction, not just death, so the music trigger and the room also hear of
    /// removals such as a scene unload.
    /// </summary>
    private void OnDestroy()
    {
        if (m_MusicTrigger != null)
        {
            m_MusicTrigger.onRemoteTrigger();
        }

        if(_room != null)
        {
            _room.OnEnemyDied(this);
        }
    }

    protected override void Die(Vector2 damageDirection, int multiplier)
    {
        // The triggers and the grid flag come before the m_Dead guard, so they run on every call.
        TriggerTriggers();

        if (_remakeGrid)
        {
            PublicVars.instance.GridRemakeQueued = true;
        }

        // Bypass marks the enemy dead and leaves everything else to the base, so no score, kill
        // reports or boss blast follow.
        if (m_BypassRegularDeath)
        {
            m_Dead = true;
            base.Die(damageDirection, multiplier);
            return;
        }

        if (!m_Dead)
        {
            m_Dead = true;
            base.Die(damageDirection, multiplier);
            if (!m_DoesntStopBleed)
            {
                PublicVars.instance.PlayerHealth.OutOfDanger();
            }
            if (!m_Crate)
            {
                // Stores the sprite and position of this kill in the shared dead-enemy list.
                PublicVars.instance.m_KilledEnemies.Add(new PublicVars.DeadEnemy(m_Sprite, transform.position));
                PublicVars.instance.Score.AddScore(m_ScoreValue, transform.position, m_MultiplierWorth);

                PublicVars.instance.PlayerAim.EnemyDied();
                PublicVars.instance.Score.EnemyDied(_boss);
                PublicVars.instance.WaveManager.EnemyDied();

                // A kill within half a second of Start is a quick kill: it raises the multiplier
                // by 1. Beyond 19 units, compared as a squared distance of 361 to skip a square
                // root, it also unlocks the long-range achievement.
                if (Time.time < m_SpawnTime + .5f)
                {
                    GameManager.instance.AchievementManager.IncrementQuickKills();
                    PublicVars.instance.Score.IncreaseMultiplier(1, true);
                    if((_player.transform.position - transform.position).sqrMagnitude > 19*19)
                    {
                        GameManager.instance.AchievementManager.UnlockAchievement(Achievement.LongRangeQuickKill);
                    }
                }
            }
            

            if (m_HealthBar)
            {
                // Boss death blast: every other collider within 5 units that has Health, apart
                // from those parented directly to the player transform, takes 1000 damage with a
                // direction pointing away from the boss.
                Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 5);

                if (cols.Length > 0)
                {
                    foreach (Collider2D col in cols)
                    {
                        if(col.gameObject != gameObject && col.gameObject.GetComponent<Health>()
                            && col.transform.parent != PublicVars.instance.Player)
                        {
                            col.gameObject.GetComponent<Health>().ChangeHealth(-1000, col.transform.position - transform.position);
                        }
                    }
                }
                PublicVars.instance.PlayerHealth.BossDied();
            }

            BlowUp();

            Destroy(m_Container);
        }
    }

    public override void Die(Vector2 damageDirection, int multiplier, bool reset)
    {
        TriggerTriggers();

        if (_remakeGrid)
        {
            PublicVars.instance.GridRemakeQueued = true;
        }

        if (m_BypassRegularDeath)
        {
            m_Dead = true;
            base.Die(damageDirection, multiplier);
            return;
        }

        if (!m_Dead)
        {
            m_Dead = true;
            base.Die(damageDirection, multiplier);
            if(reset && !m_DoesntStopBleed)
            {
                PublicVars.instance.PlayerHealth.OutOfDanger();
            }
            if (!m_Crate){
                PublicVars.instance.Score.AddScore(m_ScoreValue, transform.position, m_MultiplierWorth);
                
                PublicVars.instance.Score.EnemyDied(_boss);
                PublicVars.instance.WaveManager.EnemyDied();

                if (Time.time < m_SpawnTime + .5f)
                {
                    GameManager.instance.AchievementManager.IncrementQuickKills();
                    PublicVars.instance.Score.IncreaseMultiplier(1, true);
                }
            }
            

            if (m_HealthBar)
            {
                Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 5);

                if (cols.Length > 0)
                {
                    foreach (Collider2D col in cols)
                    {
                        if(col.gameObject != gameObject && col.gameObject.GetComponent<Health>()
                            && col.transform.parent != PublicVars.instance.Player)
                        {
                            col.gameObject.GetComponent<Health>().ChangeHealth(-1000, col.transform.position - transform.position);
                        }
                    }
                }
                PublicVars.instance.PlayerHealth.BossDied();
            }

            BlowUp();

            Destroy(m_Container);
        }
    }

    private void TriggerTriggers()
    {
        foreach(GameObject toTrigger in m_TriggerOnDeath)
        {
            // The ?. operator skips listed objects whose IRemoteTrigger lookup returns null.
            toTrigger.GetComponent<IRemoteTrigger>()?.onRemoteTrigger();
        }
    }

    protected override void HealthChanged()
    {
        if(m_ChangeSpriteOnDamage && m_SpriteRenderer != null && m_CurrentHealth > 0)
        {
            // The sprite index is health minus one after truncation, e.g. 3 health shows
            // m_DamageSprites[2] and 2.5 shows index 1, so the array needs one sprite per health
            // point up to the highest.
            m_SpriteRenderer.sprite = m_DamageSprites[(int)m_CurrentHealth - 1];
        }

        if(m_ChangeAnimationOnDamage && m_SpriteAnimator != null && m_CurrentHealth > 0)
        {
            m_SpriteAnimator.SetTrigger("Damage");
        }
    }


    /// <summary>
    /// Must be called before Start for the room to get RegisterEnemy; OnDestroy reports to whatever
    /// room is set.
    /// </summary>
    public void SetRoom(RoomObject room)
    {
        _room = room;
    }
}
