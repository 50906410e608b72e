/*
 * Plays sound effects through one AudioSource held by a scene-wide singleton. PlayFX plays a given
 * clip, while PlayEffect picks one clip at random from the array configured for the requested
 * effect type. PlayOneShot lets clips overlap rather than cut each other off.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFX : MonoBehaviour
{
    public static SFX instance;

    public enum SFXTypes
    {
        LightGun,
        MediumGun,
        HeavyGun,
        PlayerBulletBurst,
        SmallEnemyDeath,
        Teleport,
        BloodDrip,
        BloodSplat,
    }

    [SerializeField]
    private AudioClip[] m_LightGunClips;
    [SerializeField]
    private AudioClip[] m_MediumGunClips;
    [SerializeField]
    private AudioClip[] m_HeavyGunClips;
    [SerializeField]
    private AudioClip[] m_PlayerBulletBursts;
    [SerializeField]
    private AudioClip[] m_SmallEnemyDeaths;
    [SerializeField]
    private AudioClip[] m_Teleports;

    [SerializeField]
    private AudioClip[] m_BloodDrips;
    [SerializeField]
    private AudioClip[] m_BloodSplats;

    private AudioSource aud;

    /// <summary>
    /// The first SFX to wake becomes instance, and any later one destroys its whole GameObject.
    /// Awake runs before Start, so other scripts can use instance from their own Start onward.
    /// </summary>
    void Awake()
    {
        aud = GetComponent<AudioSource>();
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void PlayFX(AudioClip clip)
    {
        aud.PlayOneShot(clip);
    }

    public void PlayFX(AudioClip clip, float volume)
    {
        aud.PlayOneShot(clip, volume);
    }

    public void PlayEffect(SFXTypes sfxType)
    {
        switch (sfxType)
        {
            case SFXTypes.LightGun:
                // The int overload of Random.Range excludes its maximum, so indices run from 0 to
                // Length - 1. An empty array gives index 0, and the array access then throws.
                aud.PlayOneShot(m_LightGunClips[Random.Range(0, m_LightGunClips.Length)]);
                break;
            case SFXTypes.MediumGun:
                aud.PlayOneShot(m_MediumGunClips[Random.Range(0, m_MediumGunClips.Length)]);
                break;
            case SFXTypes.HeavyGun:
                aud.PlayOneShot(m_HeavyGunClips[Random.Range(0, m_HeavyGunClips.Length)]);
                break;

            case SFXTypes.PlayerBulletBurst:
                aud.PlayOneShot(m_PlayerBulletBursts[Random.Range(0, m_PlayerBulletBursts.Length)]);
                break;

            case SFXTypes.SmallEnemyDeath:
                aud.PlayOneShot(m_SmallEnemyDeaths[Random.Range(0, m_SmallEnemyDeaths.Length)]);
                break;

            case SFXTypes.Teleport:
                aud.PlayOneShot(m_Teleports[Random.Range(0, m_Teleports.Length)]);
                break;

            case SFXTypes.BloodDrip:
                aud.PlayOneShot(m_BloodDrips[Random.Range(0, m_BloodDrips.Length)]);
                break;

            case SFXTypes.BloodSplat:
                aud.PlayOneShot(m_BloodSplats[Random.Range(0, m_BloodSplats.Length)]);
                break;
        }
    }
}
