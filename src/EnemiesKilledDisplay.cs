using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-run panel: an icon for each enemy killed this run and the sprite of the killer, then
/// asks for the results table.
/// </summary>
public class EnemiesKilledDisplay : MonoBehaviour
{
    [SerializeField] private Image m_IconPrefab;
    [SerializeField] private Transform m_IconParent;
    [SerializeField] private Image m_KillerImage;

    public void StartDisplay()
    {
        // Shown all at once: time scale has already been run down to zero at this point.
        gameObject.SetActive(true);
        foreach (PublicVars.DeadEnemy enemy in PublicVars.instance.m_KilledEnemies)
        {
            Image icon = Instantiate(m_IconPrefab, m_IconParent);
            icon.sprite = enemy.Sprite;
        }

        m_KillerImage.sprite = PublicVars.instance.m_KillerEnemySprite;

        LeaderboardUI.instance.RequestLeaderboard();
    }
}
