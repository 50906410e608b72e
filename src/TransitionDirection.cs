/*
 * Three transition directions, with Up at zero and therefore the default value.
 */
using UnityEngine;

public enum TransitionDirection
{
    Up,
    Down,
    Sideways
}
