/*
 * Trinket kinds, listing ten items first and then ten abilities, as the trailing comments mark;
 * GoldenApple is the default.
 */
using UnityEngine;

public enum TrinketType { 
    GoldenApple, Hat, Teeth, Sapphire, Cape, Snowman, Key, BlueKey, GreenKey, PurpleKey, // Items 
    TeleballAbility, FrogFeetAbility, GrappleAbility, AbsorbAbility, SlowfallAbility, WhirlWand, DashAbility, AirDashAbility, TargetedGrappleAbility, EnemyGrappleAbility, // Abilities
}
