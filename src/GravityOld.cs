/*
 * Moves one object up and down under a gravity that depends on the water level, and sideways on
 * request, stopping it at colliders found by short raycasts. Each frame, Update integrates
 * velocity with drag and casts two rays down and two rays up from corner points set inside the
 * box. It then either snaps the object to the nearest surface and zeroes velocity, or moves it the
 * full frame step. TryHorizontalMovement, called from outside, does the same sideways against wall
 * layers and tells the Movement component to reset its speed on contact. The corner offsets are
 * computed once in Start from m_HalfBounds and m_Inset, so later changes to either are not picked
 * up.
 */
using UnityEngine;

public class GravityOld : MonoBehaviour
{
    /// <summary>
    /// The first GravityOld to run Awake claims this; any later one destroys its own GameObject.
    /// </summary>
    public static GravityOld instance;

    [SerializeField] float m_Gravity;
    [SerializeField] float m_GravityScale;
    [SerializeField] float m_WaterLevel;
    [SerializeField] GameObject m_SeaCover;
    [SerializeField] float m_Drag;
    [SerializeField] float m_Velocity;
    float m_PerFrameVelocity;
    float m_PerFrameSpeed;
    [SerializeField] Vector2 m_HalfBounds;
    [SerializeField] float m_Inset;
    [SerializeField] LayerMask m_GroundLayers;
    [SerializeField] LayerMask m_WallLayers;
    [SerializeField] LayerMask m_CeilingLayers;
    [SerializeField] float m_GroundDistance;
    [SerializeField] float m_CeilingDistance;
    [SerializeField] float m_LeftWallDistance;
    [SerializeField] float m_RightWallDistance;
    /// <summary>
    /// Comparing these lets Update call OnLand only on the frame grounding begins.
    /// </summary>
    bool m_Grounded, m_GroundedLastFrame;
    [SerializeField] AudioClip m_LandSFX;
    bool m_UseGravity, m_Dead;
    RaycastHit2D m_FrontHit, m_BackHit;
    RaycastHit2D m_TopHit, m_BottomHit;
    Vector3 m_TopLeft, m_TopRight;
    Vector3 m_BottomLeft, m_BottomRight;
    Vector3 m_LeftUp, m_LeftDown;
    Vector3 m_RightUp, m_RightDown;

    public bool Grounded { get { return m_Grounded; } }
    public bool Dead { get { return m_Dead; } }
    public float Velocity { get { return m_Velocity; } }

    Movement mvmt;
    AudioSource m_Audio;
    SpriteRenderer sr;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        mvmt = GetComponent<Movement>();
        m_Audio = GetComponent<AudioSource>();
        sr = GetComponentInChildren<SpriteRenderer>();
        CalculateOrigins();
        m_UseGravity = true;
    }

    void Update()
    {
        // Velocity is reduced by m_Gravity, so the positive value above m_WaterLevel pulls the
        // object down and the negative one below pushes it up. These assignments overwrite the
        // serialized m_Gravity every frame.
        if (transform.position.y > m_WaterLevel)
        {
            m_Gravity = 10;
        }
        else
        {
            m_Gravity = -5;
        }

        m_SeaCover.SetActive(transform.position.y > m_WaterLevel);

        if (m_UseGravity)
        {
            m_Velocity -= m_Gravity * Time.deltaTime;
        }
        // Drag removes a fraction of velocity each frame: with drag 1 and a 0.02 s frame, a
        // velocity of -0.2 becomes -0.196, giving a step of about -0.0039.
        m_Velocity -= m_Velocity * m_Drag * Time.deltaTime;
        m_PerFrameVelocity = m_Velocity * Time.deltaTime;

        // Both casts reach only as far as this frame's step, and both write m_FrontHit and
        // m_BackHit, so those fields hold the ceiling results afterwards.
        m_GroundDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.down, m_BottomLeft, m_BottomRight, Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_CeilingDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.up, m_TopLeft, m_TopRight, Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

        // If the gap below is shorter than the downward step, the object moves exactly onto the
        // surface; a negative gap, from a ray that hits within the inset, moves it up and out
        // instead.
        if (m_PerFrameVelocity < 0 && m_GroundDistance < Mathf.Abs(m_PerFrameVelocity))
        {
            transform.position += Vector3.down * m_GroundDistance;
            m_Velocity = 0;
            // While the object rests, gravity makes the next step negative again, so this branch
            // keeps m_Grounded true frame after frame.
            m_Grounded = true;
        }
        else if (m_PerFrameVelocity > 0 && m_CeilingDistance < Mathf.Abs(m_PerFrameVelocity))
        {
            // A ceiling hit stops upward motion but leaves m_Grounded as it was.
            transform.position += Vector3.up * m_CeilingDistance;
            m_Velocity = 0;
        }
        else
        {
            // A step of exactly zero also lands here and clears m_Grounded.
            transform.position += Vector3.up * m_PerFrameVelocity;
            m_Grounded = false;
        }

        if (m_Grounded && !m_GroundedLastFrame)
        {
            OnLand();
        }
        m_GroundedLastFrame = m_Grounded;

        // The sprite flips only while the object is sinking more than 0.25 below the water level.
        sr.flipY = m_Velocity < 0 && transform.position.y < m_WaterLevel - 0.25f;
    }

    /// <summary>
    /// Ignored once Die has been called. Both wall casts run whatever the sign of speed, and the
    /// one facing the motion decides whether to stop at the wall.
    /// </summary>
    public void TryHorizontalMovement(float speed)
    {
        if (!m_Dead)
        {
            m_PerFrameSpeed = speed * Time.deltaTime;

            m_LeftWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.left, m_TopLeft, m_BottomLeft, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);
            m_RightWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.right, m_TopRight, m_BottomRight, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);

            if (m_PerFrameSpeed < 0 && m_LeftWallDistance < Mathf.Abs(m_PerFrameSpeed))
            {
                transform.position += Vector3.left * m_LeftWallDistance;
                mvmt.ResetSpeed();
            }
            else if (m_PerFrameSpeed > 0 && m_RightWallDistance < Mathf.Abs(m_PerFrameSpeed))
            {
                transform.position += Vector3.right * m_RightWallDistance;
                mvmt.ResetSpeed();
            }
            else
            {
                transform.position += Vector3.right * m_PerFrameSpeed;
            }
        }
    }

    /// <summary>
    /// Casts from the top or bottom edge depending on the sign of m_GravityScale, and returns the
    /// smaller gap minus the inset, or 100 with no hit, as CastRays does.
    /// </summary>
    float CastGroundRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, (m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.up * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, (m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.up * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);

        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
            {
                return m_FrontHit.distance - m_Inset;
            }
            else
            {
                return m_BackHit.distance - m_Inset;
            }
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }

        return 100;
    }

    /// <summary>
    /// Mirrors CastGroundRays, starting from the opposite edge.
    /// </summary>
    float CastCeilingRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.down * m_GravityScale, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset) * m_GravityScale), Vector2.down * Mathf.Sign(m_GravityScale), m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
            {
                return m_FrontHit.distance - m_Inset;
            }
            else
            {
                return m_BackHit.distance - m_Inset;
            }
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }

        return 100;
    }

    /// <summary>
    /// Rays start m_Inset inside the box and run m_Inset past the requested distance, so
    /// subtracting m_Inset gives the gap from the box edge. With inset 0.05 and distance 0.1, hits
    /// at 0.08 and 0.12 return 0.03. A return of 100 means neither ray hit, and it is larger than
    /// any step under 100 units.
    /// </summary>
    float CastRays(out RaycastHit2D iHit, out RaycastHit2D jHit, Vector2 castDirection, Vector3 castOrigin1, Vector3 castOrigin2, float distance, LayerMask layers)
    {
        iHit = Physics2D.Raycast(transform.position + castOrigin1, castDirection, distance + m_Inset, layers);
        jHit = Physics2D.Raycast(transform.position + castOrigin2, castDirection, distance + m_Inset, layers);

        if (iHit && jHit)
        {
            if (iHit.distance < jHit.distance)
            {
                return iHit.distance - m_Inset;
            }
            else
            {
                return jHit.distance - m_Inset;
            }
        }
        else if (iHit)
        {
            return iHit.distance - m_Inset;
        }
        else if (jHit)
        {
            return jHit.distance - m_Inset;
        }

        return 100;
    }

    /// <summary>
    /// Top and bottom points are inset on both axes, while the Left/Right Up/Down points are inset
    /// only vertically; all are offsets added to transform.position at cast time.
    /// </summary>
    void CalculateOrigins()
    {
        m_LeftUp = new Vector3(-m_HalfBounds.x, m_HalfBounds.y - m_Inset);
        m_LeftDown = new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));
        m_RightUp = new Vector3(m_HalfBounds.x, m_HalfBounds.y - m_Inset);
        m_RightDown = new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset));

        m_TopLeft = new Vector3(-(m_HalfBounds.x - m_Inset), m_HalfBounds.y - m_Inset);
        m_TopRight = new Vector3(m_HalfBounds.x - m_Inset, m_HalfBounds.y - m_Inset);
        m_BottomLeft = new Vector3(-(m_HalfBounds.x - m_Inset), -(m_HalfBounds.y - m_Inset));
        m_BottomRight = new Vector3(m_HalfBounds.x - m_Inset, -(m_HalfBounds.y - m_Inset));
    }

    void OnLand()
    {
        PlayClip(m_LandSFX);
    }

    public void SetVelocity(float velocity)
    {
        m_Velocity = velocity;
    }

    public void SetGravityScale(float gravity)
    {
        m_GravityScale = gravity;
    }

    /// <summary>
    /// With gravity off, drag still slows the velocity toward zero.
    /// </summary>
    public void GravityActive(bool b)
    {
        m_UseGravity = b;
    }

    /// <summary>
    /// This only blocks horizontal movement; Update keeps applying vertical motion.
    /// </summary>
    public void Die()
    {
        m_Dead = true;
    }

    /// <summary>
    /// PlayOneShot lets the clip overlap any sound already playing on this source.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        m_Audio.PlayOneShot(clip);
    }
}
