/*
 * Two game modes, with ENDLESS at zero and therefore the default value.
 */
using UnityEngine;

public enum GameMode { ENDLESS, ROGUELITE }
