/*
 * Two typing states; without an access modifier the enum is internal to its assembly.
 */
using UnityEngine;

enum TypingStates { TYPING, IDLE }
