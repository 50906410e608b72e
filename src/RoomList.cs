/*
 * Serializable pair of a RoomType and its list of room GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct RoomList { public RoomType Type; public List<GameObject> List;}
