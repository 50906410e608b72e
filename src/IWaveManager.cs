/*
 * Single-method contract through which callers report that an enemy has died.
 */
using UnityEngine;

public interface IWaveManager
{
    void EnemyDied();
}
