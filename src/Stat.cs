/*
 * Single-member enum, so Kills is both value zero and the only stat.
 */
using UnityEngine;

public enum Stat { Kills }
