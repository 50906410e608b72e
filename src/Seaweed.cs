/*
 * On Start, gives the sprite a random height between 2 and m_MaxHeight, rounded down to a whole
 * number, with the width kept at 1.
 */
using UnityEngine;

public class Seaweed : MonoBehaviour
{
    #region definitions

    [SerializeField]
    private SpriteRenderer m_Sprite;

    [SerializeField]
    private float m_MaxHeight;

    #endregion

    #region base overrides

    void Start () {
        m_Sprite.size = new Vector2(1.0f, Mathf.Floor(Random.Range(2.0f, m_MaxHeight)));
	}
	
	#endregion
}
