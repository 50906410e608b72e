/*
 * A pending score award: its base value, its world position, and the factor passed to
 * IncreaseMultiplier when it is processed.
 */
using UnityEngine;

public struct ScoreAndPos
{
    public float Value;
    public Vector2 Pos;
    public float MultiplierMultiplier;

    public ScoreAndPos(float value, Vector2 pos, float multiplierMultiplier)
    {
        Value = value;
        Pos = pos;
        MultiplierMultiplier = multiplierMultiplier;
    }
}
