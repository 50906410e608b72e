/*
 * Inspector-edited bullet pattern data: an ordered array of segments, each pairing projectile
 * types with angles and carrying a delay.
 */
using UnityEngine;


[System.Serializable]
public class BulletSeq : MonoBehaviour
{
    [System.Serializable]
    public struct BulletAndAngle
    {
        [SerializeField] public Projectile.ProjTypes Bullet;
        [SerializeField] public float Angle;
    }


    [System.Serializable]
    public struct SequenceSegment
    {
        [SerializeField] public BulletAndAngle[] Bullets;
        [SerializeField] public float Delay;
    }

    public SequenceSegment[] m_SeqSeg;
}
