/*
 * None is zero, so a default BackgroundData carries no background type alongside its object.
 */
using System;
using UnityEngine;

public enum Background
{
    None,
    DiscordSwirls
}

[Serializable]
public struct BackgroundData { public Background BackgroundType; public GameObject Object; }
