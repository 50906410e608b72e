/*
 * Moves the player through thrust, drag and collision and fades the thruster sound. Each frame
 * `Update` runs `ThrustMovement`. It applies drag to the stored momentum, adds normalized input
 * thrust, and then calls `TryVerticalMovement` and `TryHorizontalMovement`. Those two call
 * `CastRays` from corner points built by `CalculateOrigins` to measure the gap to ground, ceiling
 * and walls. When a move would reach a surface, the player snaps to it and momentum on that axis
 * is zeroed. The cast distances also feed the contact properties, the animator and the thruster
 * volume, which `SetThrusterVolume` fades between 0 and 0.4.
 */
using UnityEngine;

public class Gravity : MonoBehaviour
{
    public static Gravity instance;
    private float m_PerFrameVelocity;
    private float m_PerFrameSpeed;

    [SerializeField] private Vector2 m_HalfBounds;
    [SerializeField] private float m_Inset;
    [SerializeField] private LayerMask m_GroundLayers;
    [SerializeField] private LayerMask m_WallLayers;
    [SerializeField] private LayerMask m_CeilingLayers;
    [SerializeField] private float m_GroundDistance;
    [SerializeField] private float m_CeilingDistance;
    [SerializeField] private float m_LeftWallDistance;
    [SerializeField] private float m_RightWallDistance;
    public Vector2 HalfBounds => m_HalfBounds;
    private bool m_Grounded;
    /// <summary>
    /// Each contact property compares the most recent cast distance with 0.05. The value therefore
    /// reflects the last `Update`, and a distance of 100 (no hit) always reads as not touching.
    /// </summary>
    public bool Grounded => m_GroundDistance < 0.05f;
    private bool m_Ceilinged;
    public bool Ceilinged => m_CeilingDistance < 0.05f;
    public bool LeftWalled => m_LeftWallDistance < 0.05f;
    public bool RightWalled => m_RightWallDistance < 0.05f;

    private bool m_UseGravity;
    public bool UseGravity { get => m_UseGravity; set => m_UseGravity = value; }

    private Vector2 m_ThrustDirection;
    [SerializeField] private Vector2 m_MomentumDirection;
    [SerializeField] private float m_ThrustForce;
    [SerializeField] private float m_SpaceDrag;
    [SerializeField] private float m_OverHeatDrag;
    [SerializeField] private float m_FiringBonusDrag;

    [SerializeField] private SpriteRenderer m_Sprite;
    private bool m_FacingLeft;
    [SerializeField] private float m_AudioFadeTime;
    private float m_FadeStartTime;
    private float m_AudioStart;
    private float m_AudioTarget;
    private float m_AudioRatio;
    private bool m_Running;

    private AudioSource m_Audio;

    private RaycastHit2D m_FrontHit;
    private RaycastHit2D m_BackHit;
    private RaycastHit2D m_TopHit;
    private RaycastHit2D m_BottomHit;

    private Vector3 m_TopLeft;
    private Vector3 m_TopRight;
    private Vector3 m_BottomLeft;
    private Vector3 m_BottomRight;
    private Vector3 m_LeftUp;
    private Vector3 m_LeftDown;
    private Vector3 m_RightUp;
    private Vector3 m_RightDown;

    private bool m_MenuOpen;

    private bool m_FreezeMovement;
    public bool FreezeMovement { get => m_FreezeMovement; set => m_FreezeMovement = value; }

    private Animator m_Anim;
    public Animator Anim => m_Anim;

    private Aim m_Aim;

    private LeadingCameraTarget camTarget;

    /// <summary>
    /// The test uses the squared magnitude, so 0.1 corresponds to a speed of about 0.316 units per
    /// second.
    /// </summary>
    public bool PlayerStandingStill => m_MomentumDirection.sqrMagnitude < 0.1f;

    private void Awake()
    {
        // The first instance to wake becomes the shared one. Any later copy destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_Anim = GetComponentInChildren<Animator>();
        m_Audio = GetComponent<AudioSource>();
        m_Aim = GetComponent<Aim>();
        camTarget = GetComponent<LeadingCameraTarget>();

        // The corner origins are computed only once, here. Changing `m_HalfBounds` or `m_Inset`
        // after `Start` will not move the rays.
        CalculateOrigins();

        m_UseGravity = true;
        m_HasInitialized = true;

        m_FreezeMovement = true;
        m_MenuOpen = true;
    }
    private bool m_HasInitialized;

    // Update is called once per frame
    void Update()
    {
        // While the player is dead none of this runs, so momentum and audio volume keep their last
        // values.
        if (!PublicVars.instance.PlayerDead)
        {
            ThrustMovement();
            m_Anim.SetFloat("AbsSpeed", m_MomentumDirection.sqrMagnitude);
            m_Aim.StoreMovementInfo(m_MomentumDirection);
            SetThrusterVolume();
        }
    }

    private void SetThrusterVolume()
    {
        // The thruster fades in only when the player is nearly still and gravity is off. It fades
        // out once movement starts again. `m_Running` makes each fade start just once per change.
        if (m_MomentumDirection.sqrMagnitude < 0.1f)
        {
            if (!m_Running && !m_UseGravity)
            {
                m_Running = true;
                m_FadeStartTime = Time.time;
                m_AudioStart = 0;
                m_AudioTarget = 0.4f;
            }
        }
        else if (m_Running)
        {
            m_Running = false;
            m_FadeStartTime = Time.time;
            m_AudioStart = 0.4f;
            m_AudioTarget = 0;
        }
        // `InverseLerp` clamps to 0..1. For example, with a fade time of 0.5, at 0.25 s after a
        // fade-in starts the ratio is 0.5 and the volume is 0.2.
        m_AudioRatio = Mathf.InverseLerp(m_FadeStartTime, m_FadeStartTime + m_AudioFadeTime, Time.time);
        m_Audio.volume = Mathf.Lerp(m_AudioStart, m_AudioTarget, m_AudioRatio);
    }

    private bool _moveTutorial, _moveTutorialCleared, _hasMoved;
    private void ThrustMovement()
    {
        // `HeatSpeedReduction` picks a drag between the overheat value (at 0) and the normal space
        // drag (at 1). Within 0.2 s of the last shot the firing bonus is added on top.
        float drag = Mathf.Lerp(m_OverHeatDrag, m_SpaceDrag, m_Aim.HeatSpeedReduction());
        if (Time.time < m_Aim.LastFired + 0.2f)
            drag += m_FiringBonusDrag;
        // Removing a fraction of momentum scaled by `deltaTime` gives roughly exponential
        // slowdown. For example, drag 2 at 60 fps removes about 3.3% of the momentum per frame.
        m_MomentumDirection -= m_MomentumDirection * drag * Time.deltaTime;

        // Normalizing keeps diagonal input as strong as straight input. With no input the vector
        // stays zero and only drag acts.
        m_ThrustDirection = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
        m_MomentumDirection = m_MomentumDirection + m_ThrustDirection * (m_ThrustForce * Time.deltaTime);
        // The vertical move runs first, so the horizontal casts start from the position already
        // adjusted vertically.
        TryVerticalMovement(m_MomentumDirection.y);
        TryHorizontalMovement(m_MomentumDirection.x);

        // Once the player has moved, this flag stays true.
        _hasMoved = _hasMoved || !PlayerStandingStill;

        // The popup request is retried every frame until the tutorial manager accepts it. Clearing
        // is likewise retried until it succeeds after the first movement.
        if (!_moveTutorial && TutorialManager.instance.AttemptTutorialPopup(TutorialType.Movement))
        {
            _moveTutorial = true;
        }

        if (_hasMoved && !_moveTutorialCleared)
        {
            _moveTutorialCleared = TutorialManager.instance.ClearTutorialPopup(TutorialType.Movement);
        }
    }

    public void NewScene(bool vacuum)
    {
        if (m_HasInitialized)
        {
            m_Anim.SetTrigger("NewScene");
        }
    }

    public void DoorsOpening()
    {
        m_FreezeMovement = true;
        m_Anim.SetTrigger("SceneTransition");
    }

    public void DoorReset()
    {
        m_FreezeMovement = false;
        m_MomentumDirection = Vector2.zero;
        m_MomentumDirection *= 0;
    }

    public void Die()
    {
        m_FreezeMovement = true;
        m_MomentumDirection = Vector2.zero;
        m_MomentumDirection *= 0;
        m_Anim.SetTrigger("Die");
    }

    private void TryVerticalMovement(float speed)
    {
        bool movingVertically = System.Math.Abs(speed) > 0.01f;
        // When there is almost no vertical speed, a speed of 1 is still used for the probe length.
        // Ground and ceiling distances stay measured (`deltaTime` long) so the contact flags keep
        // working, but no vertical move happens.
        speed = movingVertically ? speed : 1;
        m_PerFrameVelocity = speed * Time.deltaTime;
        // Both directions are cast every frame, whichever way the player is moving, so `Grounded`
        // and `Ceilinged` are always current.
        m_GroundDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.down, m_BottomLeft, m_BottomRight, Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_CeilingDistance = CastRays(out m_FrontHit, out m_BackHit, Vector2.up, m_TopLeft, m_TopRight, Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);

        if (movingVertically)
        {
            if (m_PerFrameVelocity < 0)
            {
                m_Ceilinged = false;

                //Gravity
                if(m_GroundDistance < Mathf.Abs(m_PerFrameVelocity))
                {
                    // The step would reach the ground, so the player moves only the measured gap.
                    // For example, a step of 0.2 with the ground 0.15 away moves down 0.15 and
                    // zeroes vertical momentum.
                    transform.position += Vector3.down * m_GroundDistance;
                    m_MomentumDirection = new Vector2(m_MomentumDirection.x, 0);
                    m_Grounded = true;
                }
                else
                {
                    // `m_PerFrameVelocity` is negative here, so moving "up" by it moves the player
                    // down.
                    transform.position += Vector3.up * m_PerFrameVelocity;
                }
            }
            else if (m_PerFrameVelocity > 0)
            {
                if(m_CeilingDistance < Mathf.Abs(m_PerFrameVelocity))
                {
                    transform.position += Vector3.up * m_CeilingDistance;
                    m_MomentumDirection = new Vector2(m_MomentumDirection.x, 0);
                    m_Ceilinged = true;
                }
                else
                {
                    transform.position += Vector3.up * m_PerFrameVelocity;
                }
            }
        }

        // The animator gets the threshold-based `Grounded` value computed from the cast just
        // above.
        m_Anim.SetBool("Grounded", Grounded);
    }

    public void TryHorizontalMovement(float speed)
    {
        // Unlike the vertical case, there is no minimum probe length. With zero horizontal speed
        // the wall rays reach only `m_Inset`, so the wall distances read 100 unless a wall is
        // within the inset.
        m_PerFrameSpeed = speed * Time.deltaTime;
        m_LeftWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.left, m_TopLeft, m_BottomLeft, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);
        m_RightWallDistance = CastRays(out m_TopHit, out m_BottomHit, Vector2.right, m_TopRight, m_BottomRight, Mathf.Abs(m_PerFrameSpeed), m_WallLayers);

        if (m_PerFrameSpeed < 0)
        {
            if (m_LeftWallDistance < Mathf.Abs(m_PerFrameSpeed))
            {
                transform.position += Vector3.left * m_LeftWallDistance;
                m_MomentumDirection = new Vector2(0, m_MomentumDirection.y);
            }
            else
            {
                // `m_PerFrameSpeed` is negative in this branch, so adding `right` times it moves
                // left.
                transform.position += Vector3.right * m_PerFrameSpeed;
            }
        }
        else if (m_PerFrameSpeed > 0)
        {
            if (m_RightWallDistance < Mathf.Abs(m_PerFrameSpeed))
            {
                transform.position += Vector3.right * m_RightWallDistance;
                m_MomentumDirection = new Vector2(0, m_MomentumDirection.y);
            }
            else
            {
                transform.position += Vector3.right * m_PerFrameSpeed;
            }
        }
    }

    private float CastGroundRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, m_HalfBounds.y - m_Inset), Vector2.up, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, m_HalfBounds.y - m_Inset), Vector2.up, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_GroundLayers);
        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
                return m_FrontHit.distance - m_Inset;
            else
                return m_BackHit.distance - m_Inset;
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }
        else
        {
            return 100;
        }
    }

    private float CastCeilingRays()
    {
        m_FrontHit = Physics2D.Raycast(transform.position + new Vector3(m_HalfBounds.x, -(m_HalfBounds.y - m_Inset)), Vector2.down, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
        m_BackHit = Physics2D.Raycast(transform.position + new Vector3(-m_HalfBounds.x, -(m_HalfBounds.y - m_Inset)), Vector2.down, m_Inset + Mathf.Abs(m_PerFrameVelocity), m_CeilingLayers);
        if (m_FrontHit && m_BackHit)
        {
            if (m_FrontHit.distance < m_BackHit.distance)
                return m_FrontHit.distance - m_Inset;
            else
                return m_BackHit.distance - m_Inset;
        }
        else if (m_FrontHit)
        {
            return m_FrontHit.distance - m_Inset;
        }
        else if (m_BackHit)
        {
            return m_BackHit.distance - m_Inset;
        }
        else
        {
            return 100;
        }
    }

    /// <summary>
    /// Both rays start inside the body at an inset corner and extend `distance + m_Inset`. The
    /// inset is then subtracted, so the result is the gap from the body's edge. For example, with
    /// inset 0.1 and a step of 0.2, a hit at 0.25 returns 0.15. The nearer of the two hits wins,
    /// and 100 means neither ray hit.
    /// </summary>
    private float CastRays(out RaycastHit2D iHit, out RaycastHit2D jHit, Vector2 castDirection, Vector3 castOrigin1, Vector3 castOrigin2, float distance, LayerMask layers)
    {
        iHit = Physics2D.Raycast(transform.position + castOrigin1, castDirection, distance + m_Inset, layers);
        jHit = Physics2D.Raycast(transform.position + castOrigin2, castDirection, distance + m_Inset, layers);


        if (iHit && jHit)
        {
            if (iHit.distance < jHit.distance)
                return iHit.distance - m_Inset;
            else
                return jHit.distance - m_Inset;
        }
        else if (iHit)
        {
            return iHit.distance - m_Inset;
        }
        else if (jHit)
        {
            return jHit.distance - m_Inset;
        }
        else
        {
            return 100;
        }
    }

    /// <summary>
    /// The `Top`/`Bottom` points pull in by `m_Inset` on both axes, which keeps each ray's start
    /// inside the body. `CastRays` uses these inset corners for all four directions.
    /// </summary>
    private void CalculateOrigins()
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

    public void GravityActive(bool b)
    {
        m_UseGravity = b;
    }

    public void EndOfGame()
    {
        m_FreezeMovement = true;
    }

    public void BackToMenu()
    {
        m_MenuOpen = true;
        m_FreezeMovement = true;
    }

    public void Reset()
    {

    }
}
