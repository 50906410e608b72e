/*
 * Keeps the last bloom, red and aberration intensities passed to its setters, and exposes them
 * read-only through the static instance.
 */
using UnityEngine;

/// <summary>
/// Holds the run-time post-processing intensities (bloom, red vignette, chromatic aberration).
/// </summary>
public class PostProcessingRuntime : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so the last copy to wake is the one reached.
    /// </summary>
    public static PostProcessingRuntime instance;

    public float Bloom { get; private set; }
    public float Red { get; private set; }
    public float Aberration { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void SetBloom(float intensity)
    {
        Bloom = intensity;
    }

    public void SetRed(float intensity)
    {
        Red = intensity;
    }

    public void SetAberration(float intensity)
    {
        Aberration = intensity;
    }
}
