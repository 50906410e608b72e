/*
 * Serializable struct grouping an arena's scene object, decal objects, 2D bounds, starting
 * position, name and index.
 */
using System;
using UnityEngine;

[Serializable]
public struct ArenaData
{
    public GameObject ArenaObject;
    public GameObject[] DecalObjects;
    public Vector2 Bounds;
    public Vector3 StartingPosition;
    public string ArenaName;
    public int ArenaIndex;
}
