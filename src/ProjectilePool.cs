/*
 * Keeps a list of inactive projectiles for each enemy projectile type and hands them out again, so
 * enemy shots reuse objects instead of always creating new ones. AddProj files a projectile under
 * its type. GetProj takes the front entry, reactivates it and removes it from the list. When that
 * list is empty, GetProj instead instantiates the type's prefab under the type's container and
 * calls Init on it. Each type has its own prefab, container and list, all set in the Inspector,
 * and a switch on Projectile.ProjTypes picks the matching set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectilePool : MonoBehaviour
{
    /// <summary>
    /// Prefabs instantiated when a type's list is empty. Each one needs a Projectile component,
    /// because GetProj reads it straight after instantiating.
    /// </summary>
    [SerializeField]
    private GameObject m_SelfAimedReg;
    [SerializeField]
    private GameObject m_SelfAimedHeat;
    [SerializeField]
    private GameObject m_SelfPropelledReg;
    [SerializeField]
    private GameObject m_SelfPropelledHeat;
    [SerializeField]
    private GameObject m_SelfHomingReg;
    [SerializeField]
    private GameObject m_SelfReAimReg;

    /// <summary>
    /// Parents for freshly instantiated projectiles of each type, which keeps them grouped in the
    /// hierarchy.
    /// </summary>
    [SerializeField]
    private Transform m_SelfAimedRegContainer;
    [SerializeField]
    private Transform m_SelfAimedHeatContainer;
    [SerializeField]
    private Transform m_SelfPropelledRegContainer;
    [SerializeField]
    private Transform m_SelfPropelledHeatContainer;
    [SerializeField]
    private Transform m_SelfHomingRegContainer;
    [SerializeField]
    private Transform m_SelfReAimRegContainer;

    // pooled, currently unused projectiles of each type.
    [SerializeField]
    private List<Projectile> m_SelfAimedRegList = new List<Projectile>();
    [SerializeField]
    private List<Projectile> m_SelfAimedHeatList = new List<Projectile>();
    [SerializeField]
    private List<Projectile> m_SelfPropelledRegList = new List<Projectile>();
    [SerializeField]
    private List<Projectile> m_SelfPropelledHeatList = new List<Projectile>();
    [SerializeField]
    private List<Projectile> m_SelfHomingRegList = new List<Projectile>();
    [SerializeField]
    private List<Projectile> m_SelfReAimRegList = new List<Projectile>();

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Puts a projectile in its type's list so a later GetProj can reuse it. The projectile is
    /// stored as given and is not deactivated here. Types with no case, such as the player type,
    /// are ignored, and adding the same projectile twice leaves two entries.
    /// </summary>
    public void AddProj(Projectile.ProjTypes type, Projectile proj)
    {
        switch (type)
        {
            case Projectile.ProjTypes.selfAimReg:
                m_SelfAimedRegList.Add(proj);
                break;
            case Projectile.ProjTypes.selfAimHeat:
                m_SelfAimedHeatList.Add(proj);
                break;
            case Projectile.ProjTypes.selfPropReg:
                m_SelfPropelledRegList.Add(proj);
                break;
            case Projectile.ProjTypes.selfPropHeat:
                m_SelfPropelledHeatList.Add(proj);
                break;
            case Projectile.ProjTypes.selfHomingReg:
                m_SelfHomingRegList.Add(proj);
                break;
            case Projectile.ProjTypes.selfReAimReg:
                m_SelfReAimRegList.Add(proj);
                break;
        }
    }

    /// <summary>
    /// Reports whether a pooled self-aimed regular projectile is waiting. The four methods below do
    /// the same for their own lists and change nothing.
    /// </summary>
    public bool CheckSelfAimReg()
    {
        return m_SelfAimedRegList.Count > 0;
    }

    public bool AddSelfAimHeat()
    {
        return m_SelfAimedHeatList.Count > 0;
    }

    public bool AddSelfPropReg()
    {
        return m_SelfPropelledRegList.Count > 0;
    }

    public bool AddSelfPropHeat()
    {
        return m_SelfPropelledHeatList.Count > 0;
    }

    public bool AddSelfHomiongReg()
    {
        return m_SelfHomingRegList.Count > 0;
    }

    /// <summary>
    /// Returns a ready projectile of the given type: either a pooled one reactivated with
    /// SetActive(true), or a newly instantiated and initialised one. Either way it keeps its old or
    /// prefab placement, so the caller must set position and rotation, as ProjectileGun does. Types
    /// without a case, such as the player type, return null.
    /// </summary>
    public Projectile GetProj(Projectile.ProjTypes type)
    {
        switch (type)
        {
            case Projectile.ProjTypes.selfAimReg:
                if (m_SelfAimedRegList.Count > 0)
                {
                    // Taking index 0 means the projectile that has been pooled longest is reused
                    // first. Remove then drops that same entry.
                    Projectile proj = m_SelfAimedRegList[0];
                    proj.gameObject.SetActive(true);
                    m_SelfAimedRegList.Remove(proj);
                    return proj;
                }
                else
                {
                    // Passing true for worldPositionStays keeps the prefab's world placement while
                    // parenting it to the container. Init runs only on new instances, never on
                    // reused ones.
                    GameObject projectile = Instantiate(m_SelfAimedReg, m_SelfAimedRegContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfAimHeat:
                if (m_SelfAimedHeatList.Count > 0)
                {
                    Projectile proj = m_SelfAimedHeatList[0];
                    proj.gameObject.SetActive(true);
                    m_SelfAimedHeatList.Remove(proj);
                    return proj;
                }
                else
                {
                    GameObject projectile = Instantiate(m_SelfAimedHeat, m_SelfAimedHeatContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfPropReg:
                if (m_SelfPropelledRegList.Count > 0)
                {
                    Projectile proj = m_SelfPropelledRegList[0];
                    proj.gameObject.SetActive(true); 
                    m_SelfPropelledRegList.Remove(proj);
                    return proj;
                }
                else
                {
                    GameObject projectile = Instantiate(m_SelfPropelledReg, m_SelfPropelledRegContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfPropHeat:
                if (m_SelfPropelledHeatList.Count > 0)
                {
                    Projectile proj = m_SelfPropelledHeatList[0];
                    proj.gameObject.SetActive(true); 
                    m_SelfPropelledHeatList.Remove(proj);
                    return proj;
                }
                else
                {
                    GameObject projectile = Instantiate(m_SelfPropelledHeat, m_SelfPropelledHeatContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfHomingReg:
                if (m_SelfHomingRegList.Count > 0)
                {
                    Projectile proj = m_SelfHomingRegList[0];
                    proj.gameObject.SetActive(true); 
                    m_SelfHomingRegList.Remove(proj);
                    return proj;
                }
                else
                {
                    GameObject projectile = Instantiate(m_SelfHomingReg, m_SelfHomingRegContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            case Projectile.ProjTypes.selfReAimReg:
                if (m_SelfReAimRegList.Count > 0)
                {
                    Projectile proj = m_SelfReAimRegList[0];
                    proj.gameObject.SetActive(true); 
                    m_SelfReAimRegList.Remove(proj);
                    return proj;
                }
                else
                {
                    GameObject projectile = Instantiate(m_SelfReAimReg, m_SelfReAimRegContainer, true);
                    projectile.GetComponent<Projectile>().Init();
                    return projectile.GetComponent<Projectile>();
                }
            default:
                return null;
        }
    }

    /// <summary>
    /// Takes the front projectile of the self-aimed heat list without reactivating it, unlike
    /// GetProj. On an empty list the List indexer throws ArgumentOutOfRangeException, so
    /// AddSelfAimHeat should report true first. The next two methods follow the same pattern for
    /// their own lists.
    /// </summary>
    public Projectile GetSelfAimHeat()
    {
        Projectile proj = m_SelfAimedHeatList[0];
        m_SelfAimedHeatList.RemoveAt(0);
        return proj;
    }

    public Projectile GetSelfPropReg()
    {
        Projectile proj = m_SelfPropelledRegList[0];
        m_SelfPropelledRegList.RemoveAt(0);
        return proj;
    }

    public Projectile GetSelfPropHeat()
    {
        Projectile proj = m_SelfPropelledHeatList[0];
        m_SelfPropelledHeatList.RemoveAt(0);
        return proj;
    }
}
