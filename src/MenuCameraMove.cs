/*
 * Glides the camera to a target position over a time proportional to the distance, eased by
 * m_MoveSmooth. MoveToPosition records the start point, the target and the start and end times;
 * Update then recomputes the position from the elapsed fraction every frame.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MenuCameraMove : MonoBehaviour
{
    private Vector3 m_Target;
    private Vector3 m_Origin;
    [SerializeField] private AnimationCurve m_MoveSmooth;
    [SerializeField] private float m_Speed;
    private float m_StartTime;
    private float m_EndTime;
    private float m_Ratio;
    [SerializeField] private AudioClip m_MoveSFX;
    private AudioSource m_Audio;
    
    void Start()
    {
        m_Audio = GetComponent<AudioSource>();
        m_Origin = transform.position;
        m_Target = transform.position;
    }

    void Update()
    {
        // Before any move, start and end are both 0 and origin equals target, so the camera stays
        // put.
        m_Ratio = Mathf.InverseLerp(m_StartTime, m_EndTime, Time.time);
        m_Ratio = m_MoveSmooth.Evaluate(m_Ratio);
        transform.position = Vector3.Lerp(m_Origin, m_Target, m_Ratio);
    }

    public void MoveToPosition(Transform target)
    {
        m_Origin = transform.position;
        m_Target = target.position;
        m_StartTime = Time.time;
        // Duration is distance divided by speed: 10 units at speed 5 take 2 seconds, so m_Speed
        // must be positive.
        m_EndTime = m_StartTime + (m_Origin - m_Target).magnitude / m_Speed;
        m_Audio.PlayOneShot(m_MoveSFX);
    }
}
