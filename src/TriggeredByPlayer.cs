/*
 * Base class for 2D trigger zones: a collider entering calls the virtual OnTrigger, only once
 * unless m_ReTrigger is set; subclasses override OnTrigger and call the base version.
 */
using UnityEngine;

public class TriggeredByPlayer : MonoBehaviour
{
    #region definitions

    [SerializeField]
    private bool m_ReTrigger;

    private bool m_Untriggered;

    #endregion

    #region base overrides

    void Start ()
    {
        m_Untriggered = true;
    }

    /// <summary>
    /// Any Collider2D counts, not only the player's; m_Untriggered stays false until Start sets it,
    /// so without m_ReTrigger nothing fires before Start.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        // Check to re-trigger
        if(m_ReTrigger || m_Untriggered)
        {
            OnTrigger();
            m_Untriggered = false;
        }
    }

    #endregion

    #region protected methods

    protected virtual void OnTrigger()
    {

    }

    #endregion
}
