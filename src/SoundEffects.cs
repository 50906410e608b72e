/*
 * Singleton that plays one-shot sound clips through the AudioSource on its GameObject; Awake keeps
 * the first instance and destroys the GameObjects of later duplicates. The AudioSource is fetched
 * in Start, so PlayEffect depends on Start having run.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
    #region definitions

    public static SoundEffects instance;

    private AudioSource audioS;

    #endregion

    #region base overrides

    // Instantly make the sfx manager the singleton instance we want
    void Awake ()
    {
        if(instance == null)
        {
            instance = this;
        }

        if(instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start ()
    {
        audioS = GetComponent<AudioSource>();
    }

    void Update () {
	}

    #endregion

    #region public methods

    public void PlayEffect(AudioClip clip)
    {
        audioS.PlayOneShot(clip);
    }

    public void PlayEffect(AudioClip clip, float volume)
    {
        // The volume is passed on to PlayOneShot as a scale for this clip alone.
        audioS.PlayOneShot(clip, volume);
    }

    #endregion
}
