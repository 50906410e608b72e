/*
 * Fires once when the player comes within m_TriggerDistance of this object's position plus
 * m_Offset, playing an optional sound and an optional animator trigger. Start caches the player
 * Transform from PublicVars and the squared distance; Update compares squared magnitudes every
 * frame until Triggered sets the flag. Subclasses can override Start and Triggered, calling the
 * base versions to keep the setup and the flag.
 */
using UnityEngine;

public class TriggerWhenPlayerNear : MonoBehaviour {

    #region definitions

    [SerializeField]
    private float m_TriggerDistance;
    private float m_SqrDistance;
    [SerializeField]
    private Vector3 m_Offset;

    [SerializeField]
    private AudioClip m_CollectSFX;

    private Transform m_Triggerer;
    private bool m_Triggered;

    [SerializeField]
    private Animator anim;

    private AudioSource m_Audio;

    #endregion

    #region base overrides

    // Use this for initialization
    protected virtual void Start ()
    {
        if(m_CollectSFX)
        {
            m_Audio = GetComponent<AudioSource>();
        }

        // Squaring once here lets Update compare sqrMagnitude without a square root; e.g. a
        // distance of 3 becomes 9.
        m_SqrDistance = m_TriggerDistance * m_TriggerDistance;
        m_Triggerer = PublicVars.instance.Player;
    }
	
	// Update is called once per frame
	void Update () {

        if (!m_Triggered)
        {
			// A strict less-than means a player exactly at the trigger distance does not fire it.
			if ((m_Triggerer.position - (transform.position + m_Offset)).sqrMagnitude < m_SqrDistance)
			{
				Triggered();

			}
		}
	}

    #endregion

    #region protected methods

    protected virtual void Triggered()
    {
        m_Triggered = true;

        // sfx
        if (m_CollectSFX)
        {
            m_Audio.PlayOneShot(m_CollectSFX);
        }

        // Animation
        if(anim)
        {
            anim.SetTrigger("Trigger");
        }
    }

    #endregion
}
