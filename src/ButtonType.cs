using UnityEngine;

/// <summary>
/// MAP is the only member and has value 0, so defaults also resolve to MAP.
/// </summary>
public enum ButtonType { 
    MAP
}
