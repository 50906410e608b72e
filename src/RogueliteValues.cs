using UnityEngine;

/// <summary>
/// Tuning values for the roguelite mode, e.g. how far player bullets travel.
/// </summary>
public class RogueliteValues : MonoBehaviour
{
    public static RogueliteValues instance;

    [SerializeField] private float m_BulletDistance;

    public float BulletDistance => m_BulletDistance;

    void Awake()
    {
        instance = this;
    }
}
