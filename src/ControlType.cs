/*
 * Three input schemes, with XBOX at zero and therefore the default value.
 */
using UnityEngine;

public enum ControlType { 
  XBOX,
  KEYBOARD, 
  PS4 
}
