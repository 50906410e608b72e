/*
 * Plays the hover clip when PlayHoverSound is called, but ignores calls that come within
 * m_HoverSoundMinimumInterval of the last sound played. With an interval of 0.1, a call 0.05
 * seconds after a sound is skipped.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MenuHoverSound : MonoBehaviour
{
    [SerializeField] private AudioClip m_HoverSFX;
    [SerializeField] private float m_HoverSoundMinimumInterval;
    private float m_HoverLastPlayed;
    private AudioSource m_Audio;

    void Start()
    {
        m_Audio = GetComponent<AudioSource>();
    }

    public void PlayHoverSound()
    {
        if(Time.time > m_HoverLastPlayed + m_HoverSoundMinimumInterval)
        {
            m_Audio.PlayOneShot(m_HoverSFX);
            m_HoverLastPlayed = Time.time;
        }
    }
}
