using UnityEngine;

/// <summary>
/// Resets any rotation inherited from the spawner on the first frame.
/// </summary>
public class RotateToIdentityOnSpawn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        transform.rotation = Quaternion.identity;
    }
}
