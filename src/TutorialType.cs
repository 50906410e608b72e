/*
 * Tutorial kinds, with None as the zero default ahead of six topics.
 */
using UnityEngine;

public enum TutorialType
{
    None,
    Movement,
    Shooting,
    StopBleeding,
    Reload,
    Trample,
    AltFire
}
