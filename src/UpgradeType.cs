/*
 * Six upgrade kinds numbered 0 to 5, with DashCooldown as the default.
 */
using UnityEngine;

public enum UpgradeType { DashCooldown, BulletChance, FireRate, DashDistance, DashWidth, BulletSpeed }
