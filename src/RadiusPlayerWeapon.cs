/*
 * A player weapon that affects everything within m_Radius of itself instead of shooting along a
 * direction. It damages each collider on the enemy layers that has a Health component and despawns
 * each Projectile found on the projectile layers. Its sprite flashes on for 0.1 seconds after each
 * use.
 */
using UnityEngine;
using Steamworks;

public class RadiusPlayerWeapon : PlayerWeapon
{
    private SpriteRenderer m_Sprite;

    [SerializeField]
    private float m_Radius;
    [SerializeField]
    private LayerMask m_EnemyLayers;
    [SerializeField]
    private LayerMask _projectileLayers;

    private float m_Timer;

    private void Start()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        // Hides the flash once 0.1 seconds have passed since the last Fire reset m_Timer.
        if (Time.time > m_Timer + 0.1f)
        {
            m_Sprite.enabled = false;
        }
    }

    public override void Fire(Vector2 direction, GameObject source, Transform originOverride = null)
    {
        base.Fire(direction, source);

        m_Sprite.enabled = true;
        m_Timer = Time.time;

        // Discard inputted direction and just nuke surroundings
        Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, m_Radius, m_EnemyLayers);
        if (enemies.Length != 0)
        {
            // This counts colliders, so an enemy with several colliders counts once per collider
            // toward the threshold and is also damaged once per collider.
            if (enemies.Length >= 20)
            {
                GameManager.instance.AchievementManager.UnlockAchievement(Achievement.MultiRadius);
            }

            foreach (Collider2D enemy in enemies)
            {
                Transform enemyPos = enemy.gameObject.transform;
                if (enemy.gameObject.GetComponent<Health>())
                {
                    // Knockback points from the weapon toward the enemy.
                    enemy.gameObject.GetComponent<Health>().ChangeHealth(-1, enemyPos.position - transform.position);
                }
            }
        }

        Collider2D[] ebullets = Physics2D.OverlapCircleAll(transform.position, m_Radius, _projectileLayers);
        if (ebullets.Length != 0)
        {
            foreach (Collider2D ebullet in ebullets)
            {
                Projectile pcol = ebullet.gameObject.GetComponent<Projectile>();
                if (pcol)
                {
                    pcol.Despawn();
                }
            }
        }
    }
}
