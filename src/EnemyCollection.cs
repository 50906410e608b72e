/*
 * Serializable pair of an EnemyCollectionType tag and its list of enemy GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct EnemyCollection{ public EnemyCollectionType Type; public List<GameObject> Enemies; }
