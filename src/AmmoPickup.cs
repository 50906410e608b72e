/*
 * Each frame checks the player's distance. Within range, it grants ammo, releases and shows a
 * pickup effect object, and destroys itself.
 */
using UnityEngine;

public class AmmoPickup : MonoBehaviour
{
    [SerializeField]
    private float m_TriggerDistance;
    private float m_SqrTrigDist;

    [SerializeField]
    private int m_AmmoAmount;

    [SerializeField]
    private GameObject m_PickUpSpawn;

    private void Start()
    {
        // Squared once so Update can compare with sqrMagnitude and skip the square root; e.g. 2
        // gives 4.
        m_SqrTrigDist = m_TriggerDistance * m_TriggerDistance;
    }

    private void Update()
    {
        if ((transform.position - PublicVars.instance.Player.position).sqrMagnitude < m_SqrTrigDist)
        {
            PublicVars.instance.PlayerAim.AddAmmo(m_AmmoAmount);
            m_PickUpSpawn.transform.parent = null;
            m_PickUpSpawn.SetActive(true);
            Destroy(gameObject);
        }
    }


}
