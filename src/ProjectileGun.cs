/*
 * Fires an enemy or player shot in one of two ways. The player type instantiates projectiles[0]
 * and pushes it with physics force. Every other type takes a projectile from
 * PublicVars.instance.ProjPool, places it at the muzzle, rotates it to face the shot and starts it
 * with the firer's sprite.
 */
using UnityEngine;

public class ProjectileGun : Weapon
{
    [SerializeField] private Projectile.ProjTypes m_Type;
    [SerializeField] private GameObject[] projectiles;
    [SerializeField] private GameObject m_FrenziedProjectile;
    [SerializeField] private float force;

    private Sprite m_FirerSprite;

    private void Start()
    {
        // GetComponentInChildren also checks this object itself. The sprite found here is handed
        // to each pooled projectile when it is fired.
        m_FirerSprite = GetComponentInChildren<SpriteRenderer>().sprite;
    }

    public GameObject FrenziedProjectile { set => m_FrenziedProjectile = value; }

    public override void Fire(Vector2 direction, GameObject source, Transform originOverride = null)
    {
        base.Fire(direction, source);
        Transform orgn = originOverride == null ? origin : originOverride;

        if (m_Type == Projectile.ProjTypes.player)
        {
            Projectile proj = Instantiate(projectiles[0], orgn.position, Quaternion.identity).GetComponent<Projectile>();
            proj.AddForce(direction.normalized * force);
            proj.SetSourceObject(source);
        }
        else
        {
            Projectile proj = PublicVars.instance.ProjPool.GetProj(m_Type);
            proj.SetSourceObject(source);
            proj.transform.position = orgn.position;

            // Atan2 returns radians in (-π, π]. Converting to degrees and adding 360 to negatives
            // keeps the angle in [0, 360), so direction (0, -1) gives -90 and then 270.
            float angle = Mathf.Atan2(direction.y, direction.x) / Mathf.PI * 180;
            if (angle < 0) angle += 360;

            proj.transform.rotation = Quaternion.Euler(0, 0, angle);
            proj.Fire(m_FirerSprite);
        }
    }

    public override int BulletCount()
    {
        return projectiles.Length;
    }
}
