/*
 * Four axis kinds, the plain horizontal and vertical plus R-prefixed counterparts, with HORIZONTAL
 * as the default.
 */
using UnityEngine;

public enum AxisType {
    HORIZONTAL,
    VERTICAL,
    RHORIZONTAL,
    RVERTICAL
}
