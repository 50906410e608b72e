/*
 * Fires one pooled projectile from every firing point each interval, tagging it with this object
 * as its source and with the firer's sprite, and aiming it by the point's z rotation only.
 */
using UnityEngine;

public class AlignedBulletFirer : MonoBehaviour
{
    [SerializeField] private Projectile.ProjTypes _projTypes;
    [SerializeField] private Transform[] _firingPositions;
    [SerializeField] private float _interval;
    private float _timer;
    [SerializeField] private Sprite m_FirerSprite;

    // Start is called before the first frame update
    void Start()
    {
        _timer = Time.time;

        if(m_FirerSprite == null)
        {
            m_FirerSprite = GetComponentInChildren<SpriteRenderer>().sprite;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if(Time.time > _timer)
        {
            // Stepping the timer by the interval keeps a fixed cadence; if a frame runs long,
            // missed shots fire one per frame until the timer catches up.
            _timer += _interval;
            Fire();
        }
    }

    private void Fire()
    {
        foreach(Transform position in _firingPositions)
        {
            var proj = PublicVars.instance.ProjPool.GetProj(_projTypes);
            proj.SetSourceObject(gameObject);
            proj.transform.position = position.position;
            proj.transform.rotation = Quaternion.Euler(0, 0, position.rotation.eulerAngles.z);
            proj.Fire(m_FirerSprite);

        }
    }
}
