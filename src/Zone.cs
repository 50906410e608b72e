/*
 * Ten zones numbered 0 to 9, a second row of five variant names following the first.
 */
using UnityEngine;

public enum Zone { Starting, Mechanical, Bridge, Storage, Waste,
                    StartingD, Mechanical2, Bridge2, Storage2, Waste2}
