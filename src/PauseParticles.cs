/*
 * Pauses every listed particle system once m_Delay seconds have passed since Start, checking each
 * frame while m_Playing is set.
 */
using UnityEngine;

public class PauseParticles : MonoBehaviour
{
    [SerializeField] private ParticleSystem[] m_Particles;
    [SerializeField] private float m_Delay;
    private float m_SpawnTime;
    private bool m_Playing;

    void Start()
    {
        m_SpawnTime = Time.time;
        m_Playing = true;
    }

    void Update()
    {
        if (m_Playing && Time.time > m_SpawnTime + m_Delay)
        {
            foreach (ParticleSystem prt in m_Particles)
            {
                prt.Pause();
            }
        }
    }
}
