/*
 * Exposes a method an animation event can call to switch off a chosen Animator.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour
{
    [Header("Required for DisableAnimator()")]
    [SerializeField]
    private Animator _animToDisable;

    public void DisableAnimator()
    {
        _animToDisable.enabled = false;
    }
}
