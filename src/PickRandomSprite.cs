/*
 * Shows a randomly chosen sprite, either at once or after m_TurnOnDelay seconds.
 */
using UnityEngine;

public class PickRandomSprite : MonoBehaviour
{
    [SerializeField] Sprite[] m_Sprites;
    private SpriteRenderer m_SR;

    [SerializeField] private float m_TurnOnDelay;
    private float m_SpawnTime;
    private bool m_On;

    void Start()
    {
        m_SR = GetComponent<SpriteRenderer>();
        // Integer Random.Range excludes its upper bound, so any index of m_Sprites can be picked.
        m_SR.sprite = m_Sprites[Random.Range(0, m_Sprites.Length)];

        if (m_TurnOnDelay == 0)
        {
            m_On = true;
            m_SR.enabled = true;
        }
        else
        {
            m_SpawnTime = Time.time;
            m_SR.enabled = false;
        }
    }
    void Update()
    {
        // m_On stops this from re-enabling the renderer every frame.
        if (!m_On && Time.time > m_SpawnTime + m_TurnOnDelay)
        {
            m_On = true;
            m_SR.enabled = true;
        }
    }
}
