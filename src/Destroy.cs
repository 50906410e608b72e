/*
 * Offers a public method that destroys this component's whole GameObject.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    public void Trigger()
    {
        Destroy(this.gameObject);
    }
}
