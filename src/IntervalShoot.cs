/*
 * Runs an enemy's shooting cycle as a timed state machine alongside its `Pursue` and `Weapon`
 * components. While pursuing, it periodically checks line of sight to the player. On a clear line
 * it stops pursuit and winds up, then fires the weapon's bullet count at the player one interval
 * apart. After a cooldown it resumes pursuit and waits before it may look for the player again.
 */
using UnityEngine;

public class IntervalShoot : MonoBehaviour
{
    enum ShootingStates
    {
        pursue,
        windup,
        shooting,
        cooldown,
        pursueNoShoot
    }

    [SerializeField] ShootingStates m_State;

    [SerializeField] float m_Windup;
    [SerializeField] float m_BulletInterval;
    [SerializeField] float m_Cooldown;
    [SerializeField] float m_CanShootAgain;
    float m_Timer;
    int m_BulletIndex;

    [SerializeField] float m_CheckForPlayerInterval;
    float m_LastChecked;
    float m_CheckOffset;

    [SerializeField] private LayerMask m_BlocksSight;

    Weapon m_Weapon;
    Pursue m_Pursue;

    [SerializeField] Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        m_Weapon = GetComponent<Weapon>();
        m_Pursue = GetComponent<Pursue>();
        // A random offset within one interval spreads the sight checks of different enemies over
        // different frames.
        m_CheckOffset = Random.Range(0, m_CheckForPlayerInterval);
        m_State = ShootingStates.pursue;
    }

    // Update is called once per frame
    void Update()
    {
        // `m_LastChecked` advances by exactly one interval per passing check, so checks keep a
        // fixed rhythm. If frames lag, it catches up one step per frame.
        if (Time.time + m_CheckOffset > m_LastChecked + m_CheckForPlayerInterval)
        {
            m_LastChecked += m_CheckForPlayerInterval;
            if (m_State == ShootingStates.pursue && !Physics2D.Linecast(transform.position, PublicVars.instance.Player.position, m_BlocksSight))
            {
                m_State = ShootingStates.windup;
                m_Timer = Time.time;
                m_Pursue.Active = false;
                anim.SetTrigger("Windup");
            }
        }

        switch (m_State)
        {
            case ShootingStates.windup:
                if (Time.time > m_Timer + m_Windup)
                {
                    m_State = ShootingStates.shooting;
                    // With the timer pushed forward, the first shot lands two intervals after
                    // windup ends. For example, an interval of 0.2 gives the first bullet at 0.4
                    // s.
                    m_Timer = Time.time + m_BulletInterval; //To ensure we don't start firing straight away https://answers.unity.com/questions/658490/using-time-in-your-code.html#answer-1305623
                    m_BulletIndex = 0;
                    anim.SetTrigger("Idle");
                    anim.SetFloat("Magnitude", 1);
                }
                break;
            case ShootingStates.shooting:
                if (Time.time > m_Timer + m_BulletInterval)
                {
                    // After the last bullet, one more interval passes before cooldown begins.
                    if (m_BulletIndex < m_Weapon.BulletCount())
                    {
                        m_Weapon.Fire(PublicVars.instance.Player.position - transform.position, gameObject);
                        m_Timer = Time.time;
                        m_BulletIndex++;
                    }
                    else
                    {
                        m_State = ShootingStates.cooldown;
                        m_Timer = Time.time;
                    }
                    anim.SetTrigger("Idle");
                    anim.SetFloat("Magnitude", 1);
                }
                break;
            case ShootingStates.cooldown:
                if (Time.time > m_Timer + m_Cooldown)
                {
                    // Pursuit resumes immediately, but sight checks only act again once the state
                    // returns to `pursue` after `m_CanShootAgain`.
                    m_State = ShootingStates.pursueNoShoot;
                    m_Timer = Time.time;
                    m_Pursue.Active = true;
                    anim.SetTrigger("Run");
                }
                break;
            case ShootingStates.pursueNoShoot:
                if (Time.time > m_Timer + m_CanShootAgain)
                {
                    m_State = ShootingStates.pursue;
                    m_Timer = Time.time;
                }
                break;
        }
    }
}
