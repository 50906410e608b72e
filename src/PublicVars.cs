using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-scene registry of the player and the level's managers; each scene's copy replaces the last.
/// </summary>
public class PublicVars : MonoBehaviour
{
    public static PublicVars instance;

    public Transform Player;
    public Aim PlayerAim;
    public PlayerHealth PlayerHealth;
    public ScoreManager Score;
    public MusicManager Music;
    public ScorePopup Popup;
    public ProjectilePool ProjPool;
    public BulletSeqPreloader BulletSeqPreloader;
    public EnemiesKilledDisplay EnemiesKilledDisplay;
    public bool StoryLevel;

    public LevelPiece CurrentLevel;
    public List<Projectile> CurrentlyActivePlayerProjectiles = new List<Projectile>();
    public bool PlayerDead;
    public List<DeadEnemy> m_KilledEnemies = new List<DeadEnemy>();
    public Sprite m_KillerEnemySprite;
    public bool GridRemakeQueued;

    private IWaveManager m_WaveManager;
    private bool m_GridRemakeDue;

    public struct DeadEnemy
    {
        public Sprite Sprite;
        public Vector3 Position;

        public DeadEnemy(Sprite sprite, Vector3 position)
        {
            Sprite = sprite;
            Position = position;
        }
    }

    /// <summary>
    /// The engine can't serialize an interface, so the scene's wave manager is looked up on first use.
    /// </summary>
    public IWaveManager WaveManager
    {
        get
        {
            if (m_WaveManager == null)
            {
                foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
                {
                    if (mb is IWaveManager waveManager)
                    {
                        m_WaveManager = waveManager;
                        break;
                    }
                }
            }
            return m_WaveManager;
        }
    }

    void Awake()
    {
        instance = this;
    }

    private void LateUpdate()
    {
        // The grid is remade one frame after the flag is seen, once the dead enemy's container has
        // really been destroyed, so its collider no longer marks nodes as walls.
        if (m_GridRemakeDue)
        {
            m_GridRemakeDue = false;
            AStarGrid.instance.RemakeGrid();
        }
        if (GridRemakeQueued)
        {
            GridRemakeQueued = false;
            m_GridRemakeDue = true;
        }
    }
}
