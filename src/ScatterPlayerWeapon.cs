/*
 * A player weapon that fires three projectiles per call: one along the aim and two rotated by plus
 * and minus angle degrees about the Z axis. For example, an angle of 15 sends shots at -15, 0 and
 * +15 degrees.
 */
using UnityEngine;

public class ScatterPlayerWeapon : PlayerWeapon
{
    [SerializeField]
    private GameObject projectile;

    [SerializeField]
    private float angle;

    [SerializeField]
    private float force;

    public override void Fire(Vector2 direction, GameObject source, Transform originOverride = null)
    {
        Transform orgn = originOverride == null ? origin : originOverride;

        ActuallyFire(direction, source, orgn);
        ActuallyFire(Quaternion.Euler(0, 0, angle) * (Vector3)direction, source, orgn);
        ActuallyFire(Quaternion.Euler(0, 0, -angle) * (Vector3)direction, source, orgn);
    }

    void ActuallyFire(Vector2 direction, GameObject source, Transform orgn)
    {
        // base.Fire runs once per projectile, so any per-shot work it does happens three times per
        // Fire call.
        base.Fire(direction, source);
        Projectile proj = Instantiate(projectile, orgn.position, Quaternion.identity).GetComponent<Projectile>();
        proj.AddForce(direction.normalized * force * Aim._bulletSpeed);
        proj.SetSourceObject(source);
    }
}
