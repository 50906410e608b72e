/*
 * Hides the required SpriteRenderer when the object starts, so the sprite is not drawn during
 * play.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TurnOffSprite : MonoBehaviour
{
    #region base overrides

    void Start ()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }

    #endregion

}
