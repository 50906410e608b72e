/*
 * A player weapon that fires a single instantiated projectile per call, from its origin or from
 * the given override transform.
 */
using UnityEngine;

public class RegularPlayerWeapon : PlayerWeapon
{
    [SerializeField]
    private GameObject projectile;

    [SerializeField]
    private float force;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public override void Fire(Vector2 direction, GameObject source, Transform originOverride = null)
    {
        base.Fire(direction, source);
        Transform orgn = originOverride == null ? origin : originOverride;

        Projectile proj = Instantiate(projectile, orgn.position, Quaternion.identity).GetComponent<Projectile>();
        // Normalising makes the speed depend only on force and the shared Aim._bulletSpeed, not on
        // the length of the aim vector.
        proj.AddForce(direction.normalized * force * Aim._bulletSpeed);
        proj.SetSourceObject(source);
    }
}
