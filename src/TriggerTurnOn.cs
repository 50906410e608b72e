/*
 * On trigger, activates every GameObject in m_ToTurnOn; whether it can fire more than once depends
 * on the base class's m_ReTrigger flag.
 */
using UnityEngine;

public class TriggerTurnOn : TriggeredByPlayer
{
    #region definitions

    [SerializeField]
    private GameObject[] m_ToTurnOn;

    #endregion

    #region protected methods
    protected override void OnTrigger()
    {
        base.OnTrigger();

        foreach(GameObject go in m_ToTurnOn)
        {
            go.SetActive(true);
        }
    }
    #endregion
}
