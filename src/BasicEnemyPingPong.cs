/*
 * Moves an object back and forth between two points captured at start, one round trip per full
 * period, and flips its sprite by direction.
 */
using UnityEngine;

public class BasicEnemyPingPong : MonoBehaviour
{
    [SerializeField]
    private Transform m_LeftPoint;
    [SerializeField]
    private Transform m_RightPoint;

    private Vector3 m_LeftVector;
    private Vector3 m_RightVector;
    
    [SerializeField]
    private float m_FullPeriod;
    private float m_HalfPeriod;   
    private float m_PingPongTime;
    private float m_Ratio;
    private SpriteRenderer sr;

    

    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();

        m_LeftVector = m_LeftPoint.position;
        m_RightVector = m_RightPoint.position;

        m_HalfPeriod = m_FullPeriod / 2;
    }

    // Update is called once per frame
    void Update()
    {
        // Example with full period 4: half is 2. At time 3 the phase is 3, which folds back to
        // 2-(3-2)=1, so ratio 0.5 places it midway while it heads back to the left point.
        m_PingPongTime = Time.time % m_FullPeriod;

        if(m_PingPongTime > m_HalfPeriod)
        {
            m_PingPongTime = m_HalfPeriod - (m_PingPongTime - m_HalfPeriod);
            sr.flipX = false;
        }
        else
        {
            sr.flipX = true;
        }
        
        m_Ratio = m_PingPongTime / m_HalfPeriod;

        transform.position = Vector3.Lerp(m_LeftVector, m_RightVector, m_Ratio);

    }
}
