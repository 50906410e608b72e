/*
 * Launches a spawned blood droplet along its spawn-time up direction with a random force, then
 * zeroes its rotation. Land detaches the visual child, restores that saved rotation and turns it
 * into a random ground splotch before destroying the droplet.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AddForceOnSpawn : MonoBehaviour
{
    [SerializeField]
    private Vector2 m_Speed;

    [SerializeField]
    private Transform m_VisualPosition;
    [SerializeField]
    private Sprite[] m_Splotches;
    [SerializeField]
    private Material m_SplatterMaterial;

    private Quaternion m_OriginalRotation;


    private void Start()
    {
        GetComponent<Rigidbody2D>().AddForce(transform.up * Random.Range(m_Speed.x, m_Speed.y));
        m_OriginalRotation = transform.rotation;
        transform.rotation = Quaternion.identity;
    }

    public void Land()
    {
        // Reparenting first keeps the splotch in the scene after Destroy removes this object.
        m_VisualPosition.parent = transform.parent;
        m_VisualPosition.rotation = m_OriginalRotation;

        SpriteRenderer sr = m_VisualPosition.gameObject.GetComponent<SpriteRenderer>();

        SFX.instance.PlayEffect(SFX.SFXTypes.BloodDrip);

        sr.sprite = m_Splotches[Random.Range(0, m_Splotches.Length)];

        sr.sortingLayerName = "Default";
        sr.sortingOrder = -20;

        sr.material = m_SplatterMaterial;

        Destroy(gameObject);

    }
}
