/*
 * Jump variant that fires only below m_WaterLevel and shakes the camera. It adds m_JumpForce to
 * the current velocity, capped at m_JumpForce: with force 5, velocity 3 becomes 5 and velocity -4
 * becomes 1.
 */
using UnityEngine;

public class InfiniteJump : RegularJump
{
    [SerializeField] float m_WaterLevel;

    protected override void TryJump()
    {
        if (transform.position.y < m_WaterLevel)
        {
            StartJump();
            CameraFollow.instance.Shake(0.125f, 0.3f);
        }
    }

    protected override void StartJump()
    {
        grav.SetVelocity(Mathf.Clamp(grav.Velocity + m_JumpForce, float.NegativeInfinity, m_JumpForce));
        m_JumpStartTime = Time.time;
        grav.PlayClip(m_JumpSFX);
        mvmt.Anim.SetTrigger("Boost");
    }
}
