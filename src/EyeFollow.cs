/*
 * Picks one of several directional sprites each frame so the sprite faces the player.
 */
using UnityEngine;

public class EyeFollow : MonoBehaviour
{
    [SerializeField] private Sprite[] m_PossibleSprites;

    private Transform m_Target;

    private SpriteRenderer sr;

    [SerializeField] private float m_Angle;
    [SerializeField] private float m_Ratio;
    [SerializeField] private float m_IndexFloat;
    [SerializeField] private int m_Index;

    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        m_Target = PublicVars.instance.Player;
    }

    // Update is called once per frame
    void Update()
    {
        // The angle runs clockwise from up over 0 to 360 and is shifted by half a sector so each
        // sprite centres on its direction: with 8 sprites and the player to the right, 90 plus
        // 22.5 gives a ratio of 0.3125 and index 2.
        m_Angle = Vector3.Angle(Vector3.up, m_Target.position - transform.position);
        if (m_Target.position.x < transform.position.x)
        {
            m_Angle = 360 - m_Angle;
        }
        m_Angle += (360f / m_PossibleSprites.Length) / 2f;
        m_Angle %= 360;
        m_Ratio = Mathf.InverseLerp(0, 360, m_Angle);
        m_IndexFloat = m_Ratio * m_PossibleSprites.Length;
        m_Index = Mathf.FloorToInt(m_IndexFloat);
        sr.sprite = m_PossibleSprites[m_Index];
    }
}
