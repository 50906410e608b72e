/*
 * Shows one sprite picked at random from a list on start, and picks again whenever R is pressed.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ChooseRandomSprite : MonoBehaviour
{
    [SerializeField]
    private Sprite[] m_PossibleSprites;

    private SpriteRenderer m_SpriteRenderer;
    void Start()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // The int overload of Range excludes its top, so the index runs from 0 to Length-1.
        m_SpriteRenderer.sprite = m_PossibleSprites[Random.Range(0, m_PossibleSprites.Length)];
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.R))
        {
            m_SpriteRenderer.sprite = m_PossibleSprites[Random.Range(0, m_PossibleSprites.Length)];
        }
    }
}
