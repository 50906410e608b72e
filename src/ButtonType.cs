using UnityEngine;

/// <summary>
/// MAP has value 0, so defaults resolve to MAP; ACTION (1) is the one U reads.
/// </summary>
public enum ButtonType { 
    MAP,
    ACTION
}
