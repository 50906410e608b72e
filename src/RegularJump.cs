/*
 * A Jump press goes through TryJump, which checks GravityOld's grounded flag. StartJump then
 * passes m_JumpForce to SetVelocity, records the time, plays the sound and fires the animator's
 * Jump trigger.
 */
using UnityEngine;

/// <summary>
/// The swimmer's jump: pressing Jump while grounded launches it upward at m_JumpForce.
/// </summary>
public class RegularJump : MonoBehaviour
{
    [SerializeField] protected float m_JumpForce;
    [SerializeField] protected AudioClip m_JumpSFX;

    protected float m_JumpStartTime;
    protected GravityOld grav;
    protected Movement mvmt;

    /// <summary>
    /// Both components must be on the same object, since the later steps use them without null
    /// checks.
    /// </summary>
    protected virtual void Awake()
    {
        grav = GetComponent<GravityOld>();
        mvmt = GetComponent<Movement>();
    }

    protected virtual void Update()
    {
        if (Input.GetButtonDown("Jump"))
        {
            TryJump();
        }
    }

    /// <summary>
    /// Subclasses can override this check.
    /// </summary>
    protected virtual void TryJump()
    {
        if (grav.Grounded)
        {
            StartJump();
        }
    }

    protected virtual void StartJump()
    {
        grav.SetVelocity(m_JumpForce);
        m_JumpStartTime = Time.time;
        grav.PlayClip(m_JumpSFX);
        mvmt.Anim.SetTrigger("Jump");
    }
}
