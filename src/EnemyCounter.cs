using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the live enemies that count towards it and shows the number on its text.
/// </summary>
public class EnemyCounter : MonoBehaviour
{
    public static EnemyCounter instance;

    [SerializeField] private Text m_Text;

    private int m_Count;

    void Awake()
    {
        instance = this;
    }

    public void AddEnemy()
    {
        m_Count++;
        m_Text.text = m_Count.ToString();
    }

    public void RemoveEnemy()
    {
        m_Count--;
        m_Text.text = m_Count.ToString();
    }
}
