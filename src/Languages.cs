/*
 * Only ENGLISH is defined, so it is also the default value of the enum.
 */
using UnityEngine;

public enum Languages
{
    ENGLISH
}
