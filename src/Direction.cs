/*
 * Four directions plus NONE, which is last (value 4), so the default value is UP, not NONE.
 */
using UnityEngine;

public enum Direction
{
    UP,
    DOWN,
    LEFT,
    RIGHT,
    NONE
}
