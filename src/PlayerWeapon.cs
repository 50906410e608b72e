/*
 * A Weapon subclass whose Start and Update methods are empty.
 */
using UnityEngine;

public class PlayerWeapon : Weapon
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
