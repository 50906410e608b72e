using UnityEngine;

public class DeleteParticlesOnEnd : MonoBehaviour
{

    private ParticleSystem _particles;

    // Start is called before the first frame update
    void Start()
    {
        _particles = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // Destroys the object on the first frame the system is not playing, so it must already be
        // playing by its first Update.
        if(!_particles.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
