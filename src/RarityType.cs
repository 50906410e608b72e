/*
 * Three rarity levels; without an access modifier the enum is internal to its assembly.
 */
using UnityEngine;

enum RarityType { Common, Uncommon, Rare }
