using UnityEngine;

public class TriggerAnimation : MonoBehaviour, IRemoteTrigger
{
    [SerializeField]
    string m_TriggerName;
    [SerializeField]
    string m_UnTriggerName;

    Animator anim;

    void Start()
    {
        // Fetched once at Start; if no Animator is attached, anim stays null and both remote calls
        // silently do nothing.
        anim = GetComponent<Animator>();
    }

    public void onRemoteTrigger()
    {
        if (anim != null)
        {
            anim.SetTrigger(m_TriggerName);
        }
    }

    public void onRemoteUnTrigger()
    {
        if (anim != null)
        {
            // Sets a second, separately named trigger rather than resetting the first.
            anim.SetTrigger(m_UnTriggerName);
        }
    }
}
