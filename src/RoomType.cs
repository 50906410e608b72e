/*
 * Six room kinds, with Dummy at zero and therefore the default value.
 */
using UnityEngine;

public enum RoomType { Dummy, Empty, Basic, DeadEndBattle, DeadEndStore, Boss }
