using UnityEngine;

/// <summary>
/// Base for triggers that react only to a collider tagged "Player"; subclasses override
/// OnPlayerEnter.
/// </summary>
public class PlayerTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            OnPlayerEnter();
        }
    }

    protected virtual void OnPlayerEnter()
    {
    }
}
