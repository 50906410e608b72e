/*
 * Adds itself to SeaManager's coin count on start and reports its collection when triggered.
 */
using UnityEngine;

public class Coin : TriggerWhenPlayerNear
{
    protected override void Start()
    {
        base.Start();
        SeaManager.instance.AddCoin();
    }

    protected override void Triggered()
    {
        base.Triggered();
        SeaManager.instance.CollectCoin();
    }
}
