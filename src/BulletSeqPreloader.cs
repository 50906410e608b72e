/*
 * Parses eleven JSON text assets into bullet patterns at Start and keeps them keyed by the
 * BulletSeqs enum, for lookup through getBulletSequence. JsonUtility fills the nested serializable
 * structs by field name, so each file needs a top-level segments array whose items hold a bullets
 * list, each entry with bullet and angle, plus a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletSeqPreloader : MonoBehaviour
{
    public enum BulletSeqs
    {
        FourWay,
        EightWay,
        Yellow,
        IntermittentYellow,
        MechHorseSwitch,
        MechHorseSpiral,
        RedAndYellow,
        Red,
        Unicorn,
        SixteenWay,
        Ball
    }
    [System.Serializable]
    public struct BulletAndAngle
    {
        public Projectile.ProjTypes bullet;
        public float angle;
    }


    [System.Serializable]
    public struct Segment
    {
        public List<BulletAndAngle> bullets;
        public float delay;
    }

    [System.Serializable]
    public struct Segments
    {
        public List<Segment> segments;
    }


    [SerializeField] private TextAsset m_FourWayFile;
    [SerializeField] private TextAsset m_EightWayFile;
    [SerializeField] private TextAsset m_YellowFile;
    [SerializeField] private TextAsset m_IntermittentYellowFile;
    [SerializeField] private TextAsset m_MechHorseSwitchFile;
    [SerializeField] private TextAsset m_MechHorseSpiralFile;
    [SerializeField] private TextAsset m_RedAndYellowFile;
    [SerializeField] private TextAsset m_RedFile;
    [SerializeField] private TextAsset m_UnicornFile;
    [SerializeField] private TextAsset m_SixteenWayFile;
    [SerializeField] private TextAsset m_BallFile;

    private string m_SeqFileString;
    private string[] m_SeqListString;
    private string[] m_SeqString;
    private string[] m_BulletAndAngleString;

    /// <summary>
    /// Filled once per sequence in Start and empty until then.
    /// </summary>
    private Dictionary<BulletSeqs, List<Segment>> SegmentsDict = new Dictionary<BulletSeqs, List<Segment>>();



    private Dictionary<string, Projectile.ProjTypes> projDict = new Dictionary<string, Projectile.ProjTypes>();

    // Start is called before the first frame update
    void Start()
    {
        projDict.Add("Reg", Projectile.ProjTypes.selfPropReg);
        projDict.Add("RegA", Projectile.ProjTypes.selfAimReg);
        projDict.Add("Heat", Projectile.ProjTypes.selfPropHeat);
        projDict.Add("HeatA", Projectile.ProjTypes.selfAimHeat);

        ReadFile(BulletSeqs.FourWay, m_FourWayFile);
        ReadFile(BulletSeqs.EightWay, m_EightWayFile);
        ReadFile(BulletSeqs.Yellow, m_YellowFile);
        ReadFile(BulletSeqs.IntermittentYellow, m_IntermittentYellowFile);
        ReadFile(BulletSeqs.MechHorseSwitch, m_MechHorseSwitchFile);
        ReadFile(BulletSeqs.MechHorseSpiral, m_MechHorseSpiralFile);
        ReadFile(BulletSeqs.RedAndYellow, m_RedAndYellowFile);
        ReadFile(BulletSeqs.Red, m_RedFile);
        ReadFile(BulletSeqs.Unicorn, m_UnicornFile);
        ReadFile(BulletSeqs.SixteenWay, m_SixteenWayFile);
        ReadFile(BulletSeqs.Ball, m_BallFile);
    }

    /// <summary>
    /// Each sequence key can be stored only once, because Dictionary.Add throws on a repeated key;
    /// an unassigned asset fails at file.text.
    /// </summary>
    private void ReadFile(BulletSeqs seq, TextAsset file)
    {
        m_SeqFileString = file.text;
        // TextAsset.ToString yields the asset's text, so this parses the same string held in
        // m_SeqFileString.
        Segments segs = JsonUtility.FromJson<Segments>(file.ToString());

        SegmentsDict.Add(seq, segs.segments);
    }

    /// <summary>
    /// Throws if asked for a key before Start has loaded it. It returns the stored list itself, so
    /// a caller that edits the list changes what later callers get.
    /// </summary>
    public List<Segment> getBulletSequence(BulletSeqs sequence)
    {
        return SegmentsDict[sequence];
    }


}
