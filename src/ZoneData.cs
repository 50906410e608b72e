/*
 * Serializable record pairing a Zone with four colors and one music clip.
 */
using System;
using UnityEngine;

[Serializable]
public struct ZoneData
{
    public Zone Zone;
    public Color Color1;
    public Color Color2;
    public Color Color3;
    public Color Color4;
    public AudioClip Music;
}
