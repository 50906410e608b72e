/*
 * Steers an enemy toward a target, away from it, or to a standstill near it. It re-decides its
 * behaviour on a staggered tick and applies the result every frame. Tick picks a state from line
 * of sight and squared distance. It then turns the stored move direction toward the target when
 * the target is visible, or along the pathfinding grid's flow vector when it is not. Update turns
 * that direction into Rigidbody2D velocity, sprite flipping and animator values. While Active is
 * false it zeroes velocity, which RadiusAttack uses to hold the enemy still during an attack.
 */
using UnityEngine;

public class Pursue : MonoBehaviour
{
    enum PursueStates
    {
        chase,
        happy,
        flee
    }

    enum TurnTypes
    {
        lerp,
        slerp
    }

    [SerializeField]
    private Pursue.PursueStates m_State;
    [SerializeField]
    private Pursue.TurnTypes m_TurnType;
    [SerializeField]
    private float m_Speed;
    [SerializeField]
    private float m_TurnSpeed;

    [SerializeField]
    private Transform m_Target;
    /// <summary>
    /// x is the closest the enemy wants to be and y the farthest. Start stores both squared in
    /// m_MinDist and m_MaxDist.
    /// </summary>
    [SerializeField]
    private Vector2 m_TargetDistanceRange;
    private float m_MinDist, m_MaxDist;
    /// <summary>
    /// When set, the enemy stops whenever it can see the target, regardless of distance.
    /// </summary>
    [SerializeField]
    private bool OnlyPursueIfCantSee;
    /// <summary>
    /// When set, losing line of sight forces chase before any distance check is made.
    /// </summary>
    [SerializeField]
    private bool AlwaysPursueIfCantSee;
    [SerializeField]
    private LayerMask m_Walls;

    /// <summary>
    /// Smoothed heading toward the target, updated only in Tick. The flee state moves along its
    /// negation.
    /// </summary>
    private Vector3 m_MoveDirection;


    private float m_AnimX, m_AnimY;

    //Tick Rate
    [SerializeField]
    private float m_TickRate;
    private float m_TickOffset;
    private float m_LastTick;

    private Rigidbody2D rb;

    [SerializeField]
    private Animator anim;

    [SerializeField]
    private SpriteRenderer _sprite;

    [SerializeField]
    private Transform _fireOrigin;

    [SerializeField]
    private bool m_IgnoreAnim;

    public bool Active;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        if (_sprite == null)
        {
            _sprite = GetComponentInChildren<SpriteRenderer>();
        }

        if (!m_Target)
        {
            m_Target = PublicVars.instance.Player;
        }

        //Seems like a decent way of having tickrate
        m_TickOffset = Random.value;

        Active = true;

        // Squaring lets Tick compare against sqrMagnitude without taking a square root. A range of
        // (2, 5) gives 4 and 25, so a target 3 units away (squared distance 9) leaves the enemy in
        // the happy state.
        m_MinDist = m_TargetDistanceRange.x * m_TargetDistanceRange.x;
        m_MaxDist = m_TargetDistanceRange.y * m_TargetDistanceRange.y;
    }

    // Update is called once per frame
    void Update()
    {
        //Tick
        if (Time.time + m_TickRate * m_TickOffset > m_LastTick + m_TickRate)
        {
            m_LastTick += m_TickRate;
            Tick();
        }

        if (Active)
        {
            if (!m_IgnoreAnim)
            {
                // A component counts only if it is at least 1/√2 of the unit direction, that is,
                // within 45° of that axis. So (0.9, 0.3) gives X = 1 and Y = 0.
                m_AnimX = Mathf.Abs(m_MoveDirection.normalized.x) < 0.7071f ? 0 : Mathf.Sign(m_MoveDirection.x);
                m_AnimY = Mathf.Abs(m_MoveDirection.normalized.y) < 0.7071f ? 0 : Mathf.Sign(m_MoveDirection.y);

                // The sprite should face where the body actually moves, which during flee is
                // opposite m_MoveDirection. The < comparison binds before !=, so this flips only
                // when facing and movement disagree, and the fire origin's x is mirrored at the
                // same time.
                if (_sprite.flipX != (m_State == PursueStates.flee ? -m_MoveDirection.x : m_MoveDirection.x) < 0)
                {
                    _sprite.flipX = !_sprite.flipX;

                    if (_fireOrigin)
                    {
                        Vector3 pos = _fireOrigin.localPosition;
                        pos = new Vector3(-pos.x, pos.y, pos.z);
                        _fireOrigin.localPosition = pos;
                    }
                }
            }

            //Using the move direction, do everything else
            switch (m_State)
            {
                case PursueStates.chase:
                    rb.velocity = m_MoveDirection * m_Speed;
                    if (!m_IgnoreAnim && anim)
                    {
                        anim.SetFloat("VelocityX", m_AnimX);
                        anim.SetFloat("VelocityY", m_AnimY);
                        anim.SetFloat("Magnitude", 2);
                    }
                    break;
                case PursueStates.happy:
                    rb.velocity = Vector2.zero;
                    if (!m_IgnoreAnim && anim)
                    {
                        anim.SetFloat("VelocityX", m_AnimX);
                        anim.SetFloat("VelocityY", m_AnimY);
                        anim.SetFloat("Magnitude", 0);
                    }
                    break;
                case PursueStates.flee:
                    // Fleeing negates the direction for both velocity and animation, so the enemy
                    // backs away along the line it would chase.
                    rb.velocity = m_MoveDirection * -m_Speed;
                    if (!m_IgnoreAnim && anim)
                    {
                        anim.SetFloat("VelocityX", -m_AnimX);
                        anim.SetFloat("VelocityY", -m_AnimY);
                        anim.SetFloat("Magnitude", 2);
                    }
                    break;
            }
        }
        else
        {
            // Tick still runs while the enemy is inactive, so the heading keeps tracking the
            // target and movement resumes from it when Active is true again.
            rb.velocity = Vector2.zero;
        }
    } 

    void Tick()
    {
        float dist = (transform.position - m_Target.position).sqrMagnitude;

        // Checks run in priority order. The line-of-sight rules come first; then too far means
        // chase, too close means flee, and anything within the range means happy.
        if (AlwaysPursueIfCantSee && !CanSeeTarget())
        {
            m_State = PursueStates.chase;
        }
        else if (OnlyPursueIfCantSee && CanSeeTarget())
        {
            m_State = PursueStates.happy;
        }
        else if (dist > m_MaxDist)
        {
            m_State = PursueStates.chase;
        }
        else if (dist < m_MinDist)
        {
            m_State = PursueStates.flee;
        }
        else
        {
            m_State = PursueStates.happy;
        }

        switch (m_TurnType)
        {
            case TurnTypes.lerp:
                // m_TurnSpeed is the blend fraction per tick, and Lerp and Slerp clamp it to 0..1,
                // so 1 snaps straight to the new heading and 0 never turns. Without line of sight
                // the heading follows the grid node's flow vector instead of a straight line to
                // the target.
                if (CanSeeTarget())
                {
                    m_MoveDirection = Vector3.Lerp(m_MoveDirection, (m_Target.position - transform.position).normalized, m_TurnSpeed);
                } else
                {
                    m_MoveDirection = Vector3.Lerp(m_MoveDirection, PathFinding.instance.m_Grid.NodeFromWorldPosistion(transform.position).FlowVector, m_TurnSpeed);
                }
                break;

            case TurnTypes.slerp:
                if (CanSeeTarget())
                {
                    m_MoveDirection = Vector3.Slerp(m_MoveDirection, (m_Target.position - transform.position).normalized, m_TurnSpeed);
                } else
                {
                    m_MoveDirection = Vector3.Slerp(m_MoveDirection, PathFinding.instance.m_Grid.NodeFromWorldPosistion(transform.position).FlowVector, m_TurnSpeed);
                }
                break;
        }
    }

    public bool CanSeeTarget()
    {
        // Any collider on the m_Walls layers along the segment blocks sight. Tick may call this
        // several times per tick, and each call is a separate linecast.
        if (Physics2D.Linecast((Vector2)transform.position, (Vector2)m_Target.position, m_Walls))
        {
            return false;
        }
        return true;
    }
}
