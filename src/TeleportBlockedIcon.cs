/*
 * Moves the icon to a given position and fires its "Trigger" animation; the Animator is cached in
 * Start, so ShowIcon depends on Start having run.
 */
using UnityEngine;

public class TeleportBlockedIcon : MonoBehaviour
{
    #region definitions

    private Animator m_Anim;

    #endregion

    #region base overrides

    void Start () {
        m_Anim = GetComponent<Animator>();
	}

    #endregion

    #region  public methods
    public void ShowIcon(Vector3 pos)
    {
        transform.position = pos;
        m_Anim.SetTrigger("Trigger");
    }

    #endregion
}
