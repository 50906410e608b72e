using UnityEngine;

/// <summary>
/// Per-track music timings read by the music player.
/// </summary>
[CreateAssetMenu(fileName = "Music", menuName = "ScriptableObjects/Music Asset", order = 1)]
public class MusicAsset : ScriptableObject
{
    public AudioClip music;
    public float coolOffTime; //This is how much time until the music stops at the end of a level
    public double queueTime; //This is how long, in seconds, until the next song is faded into
    public float bossDelay; //Once the boss transition has begun, how long do we wait until the boss music is played?
    public float midBossTime; //Time into the mid boss section of the track when it changes to the boss music (if applicable)
}
