/*
 * Eight collection tags numbered 0 to 7 in declaration order, with EASY as the default.
 */
using UnityEngine;

public enum EnemyCollectionType { EASY, MEDIUM, HARD, BASIC, UPGRADED, TECH, UTILITY, MINIBOSS }
