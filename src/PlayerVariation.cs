/*
 * Holds settings for a player variant: an animator override, a frenzy interval and bullet, and two
 * bullet flags.
 */
using UnityEngine;

public class PlayerVariation : MonoBehaviour
{
    public enum MainCharacters
    {
        Explodo,
        Penny,
        Manwell,
        Brutine
    }
    public AnimatorOverrideController m_AnimatorOverride;

    public float m_FrenzyIntervalMult;

    public GameObject m_FrenzyBullet;

    public bool Penetrate;
    public bool Explode;
}
