/*
 * Achievement identifiers numbered from zero in declaration order, so inserting a member shifts
 * the value of every later one.
 */
using UnityEngine;
using Steamworks;

public enum Achievement {
    Kills100,
    Kills1000,
    Kills10000, 

    KillRound50, 
    KillRound500, 

    RegainMultiplier, 

    NoTramplex100, 
    NoFirex100, 

    MultiTrample10, 
    SequentialTrample10,
    QuickKill10,

    LongRangeQuickKill, 

    BossFirst, 
    LongLifeBoss, 

    Penetrator, 

    MaxChain,
    MultiRadius,

    SpeedRun
}
