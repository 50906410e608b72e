/*
 * Six preference keys, numbered 0 to 5 in declaration order, with Decals as default.
 */
using UnityEngine;

public enum Preference{
    Decals,
    Tutorials,
    ShellVisuals,
    MiniHUD,
    PeacefulIntro,
    Glow
}
