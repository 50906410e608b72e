/*
 * Each time the shell is enabled, it gets a fixed push plus a random offset within a circle of
 * radius mRandomScale; the Rigidbody2D is fetched once.
 */
using UnityEngine;

public class BulletShell : MonoBehaviour
{
    [SerializeField]
    private Vector2 mBaseForce;
    [SerializeField]
    private int mRandomScale;

    Rigidbody2D _rb;

    void OnEnable()
    {
        if(_rb == null)
        {
            _rb = GetComponent<Rigidbody2D>();
        }
        _rb.AddForce(mBaseForce + Random.insideUnitCircle * mRandomScale);
    }

}
