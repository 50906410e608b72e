using UnityEngine;

/// <summary>
/// Briefly jitters its own transform around its resting position. Runs on unscaled time so it
/// still shakes while the game is slowed or paused.
/// </summary>
public class GUIShake : MonoBehaviour
{
    [SerializeField] private float m_Duration = 0.2f;
    [SerializeField] private float m_Magnitude = 5f;

    private Vector3 m_RestPosition;
    private float m_ShakeEnd;
    private bool m_Shaking;

    public void StartShake()
    {
        // A shake already running keeps its rest position, so overlapping shakes never drift.
        if (!m_Shaking)
        {
            m_RestPosition = transform.localPosition;
            m_Shaking = true;
        }
        m_ShakeEnd = Time.unscaledTime + m_Duration;
    }

    void Update()
    {
        if (!m_Shaking) return;

        if (Time.unscaledTime < m_ShakeEnd)
        {
            transform.localPosition = m_RestPosition + new Vector3(Random.Range(-m_Magnitude, m_Magnitude), Random.Range(-m_Magnitude, m_Magnitude));
        }
        else
        {
            transform.localPosition = m_RestPosition;
            m_Shaking = false;
        }
    }
}
