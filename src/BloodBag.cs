/*
 * When triggered, through the base class or ExtTrigger, calls the player's ChangeBleedTime(1) and
 * destroys itself; it also starts unrotated.
 */
using UnityEngine;

public class BloodBag : TriggerWhenPlayerNear
{
    protected override void Start()
    {
        base.Start();
        transform.rotation = Quaternion.identity;
    }

    protected override void Triggered()
    {
        base.Triggered();
        PublicVars.instance.PlayerHealth.ChangeBleedTime(1);
        Destroy(gameObject);
    }

    public void ExtTrigger() 
    {
        Triggered();
    }

}
