/*
 * Five ability kinds, numbered 0 to 4 in declaration order, with Hover as the default value.
 */
using UnityEngine;
using Steamworks;

public enum Ability { 
    Hover, 
    DirectionalHover, 
    ChargeShot, 
    Rocket, 
    ExplosiveShot
}
