/*
 * A single static flag, readable without an instance, that defaults to true.
 */
using UnityEngine;

public class BuildConfig : MonoBehaviour
{
    public static bool Debug = true;
}
