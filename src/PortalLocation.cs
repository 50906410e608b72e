/*
 * Portal destinations, with None as the zero default ahead of four places.
 */
using UnityEngine;

public enum PortalLocation
{
    None,
    Farm,
    Yakyakistan,
    Cave,
    Cloud
}
