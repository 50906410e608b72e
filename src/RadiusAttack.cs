/*
 * Runs an enemy's close-range area attack as a repeating cycle. The enemy pursues until the player
 * is within trigger distance, winds up while standing still, strikes, then cools down before
 * pursuing again. It pauses and resumes the Pursue component on the same object through its Active
 * flag. When the windup ends it deals one point of damage to the player if the player is inside
 * the damage radius. It can also trigger a SequencedBulletFirer, spawn a visual with a sound, or
 * kill its own enemy after striking. m_Timer records when the current state began.
 */
using UnityEngine;

public class RadiusAttack : MonoBehaviour
{
    enum AttackStates
    {
        windup,
        cooldown,
        pursue,
    }

    private AttackStates m_State;

    [SerializeField]
    private bool m_DieWhenAttacking;

    [SerializeField]
    private float m_TriggerDistance;
    /// <summary>
    /// Squared in Start so Update can compare against sqrMagnitude without square roots.
    /// </summary>
    private float m_SqrTrigDist;

    [SerializeField]
    private float m_DamageRadius;
    private float m_SqrDamDist;

    [SerializeField]
    private float m_Windup;

    [SerializeField]
    private float m_Cooldown;
    private float m_Timer;

    [SerializeField]
    private Transform m_AttackCentre;
    [SerializeField]
    private Transform m_TriggerCentre;

    [SerializeField]
    private GameObject m_AttackVisual;

    private Transform m_Target;
    private Pursue m_Pursue;

    private SequencedBulletFirer m_SBF;
    private bool m_SequencedBullets;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private Sprite m_FirerSprite;

    // Start is called before the first frame update
    void Start()
    {
        m_SqrTrigDist = m_TriggerDistance * m_TriggerDistance;
        m_SqrDamDist = m_DamageRadius * m_DamageRadius;

        // Falls back to the first sprite on this object or its children. The sprite is passed to
        // ChangeHealth along with the damage.
        if (m_FirerSprite == null)
        {
            m_FirerSprite = GetComponentInChildren<SpriteRenderer>().sprite;
        }

        m_Target = PublicVars.instance.Player;

        m_Pursue = GetComponent<Pursue>();

        // The sequenced firer is optional. m_SequencedBullets caches whether one exists, so each
        // strike doesn't need to look it up again.
        if (GetComponent<SequencedBulletFirer>())
        {
            m_SBF = GetComponent<SequencedBulletFirer>();
            m_SequencedBullets = true;
        }

        m_State = AttackStates.pursue;
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_State)
        {
            case AttackStates.windup:
                
                // Damage is checked from the attack centre at the moment the windup ends, so a
                // player who leaves the radius during the windup is not hit.
                if (Time.time > m_Timer + m_Windup)
                {
                    //Damage
                    if ((m_AttackCentre.position - m_Target.position).sqrMagnitude < m_SqrDamDist)
                        PublicVars.instance.PlayerHealth.ChangeHealth(-1, m_Target.position - m_AttackCentre.position, m_FirerSprite);
                    
                    //Fire bullets if that sort of thing has been set up.
                    if (m_SequencedBullets)
                    {
                        m_SBF.TriggerFire();
                    }

                    m_State = AttackStates.cooldown;
                    if (anim)
                    {
                        anim.SetTrigger("Idle");
                    }

                    //I have no idea why it sometimes works and other times not but  FINE
                    if (anim)
                    {
                        anim.SetFloat("Magnitude", 1);
                    }

                    // Restarts the timer so the cooldown is measured from the strike.
                    m_Timer = Time.time;

                    if (m_AttackVisual)
                    {
                        SFX.instance.PlayEffect(SFX.SFXTypes.HeavyGun);
                        Instantiate(m_AttackVisual, m_AttackCentre.position, Quaternion.identity);
                    }

                    // Returning right after Die skips any further work this frame for an enemy
                    // that is being killed.
                    if (m_DieWhenAttacking)
                    {
                        GetComponent<EnemyHealth>().Die(Vector2.up, 1, false);
                        return;
                    }
                }
                break;

            case AttackStates.cooldown:
                if (Time.time > m_Timer + m_Cooldown)
                {
                    m_Pursue.Active = true;
                    m_State = AttackStates.pursue;
                    if (anim)
                    {
                        anim.SetTrigger("Run");
                    }

                    m_Timer = Time.time;
                }
                break;

            //Don't Have very readable enums okay?
            case AttackStates.pursue:
                if ((m_TriggerCentre.position - m_Target.position).sqrMagnitude < m_SqrTrigDist)
                {
                    // Deactivating Pursue zeroes the enemy's velocity every frame until the
                    // cooldown ends.
                    m_Pursue.Active = false;
                    m_State = AttackStates.windup;
                    if (anim)
                    {
                        anim.SetTrigger("Windup");
                    }

                    m_Timer = Time.time;
                }
                break;
        }
    }
}
