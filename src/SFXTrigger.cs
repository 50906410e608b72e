/*
 * Plays a configured sound effect through the SFX singleton, either on Awake or when TriggerSFX is
 * called, with an optional camera shake.
 */
using UnityEngine;

public class SFXTrigger : MonoBehaviour
{
    [SerializeField]
    private SFX.SFXTypes m_SFXType;
    [SerializeField]
    private bool m_PlayOnAwake;
    [SerializeField]
    private bool m_DontPlayInStory;
    [SerializeField]
    private float m_AccompanyingScreenShake;

    private void Awake()
    {
        if (m_PlayOnAwake)
        {
            PlaySFX();
        }
    }

    public void TriggerSFX()
    {
        PlaySFX();
    }

    private void PlaySFX()
    {
        // Effects flagged for it stay silent on story levels; a shake follows only when
        // m_AccompanyingScreenShake exceeds 0.01.
        if (m_DontPlayInStory && PublicVars.instance.StoryLevel)
        {
            return;
        }
        SFX.instance.PlayEffect(m_SFXType);
        if (m_AccompanyingScreenShake> 0.01f)
        {
            CameraFollow.instance.Shake(0.25f, m_AccompanyingScreenShake);
        }
    }
}
