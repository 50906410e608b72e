using UnityEngine;

public class RandomCrateSpawner : MonoBehaviour
{
    [SerializeField]
    private float interval;

    private float timer;

    [SerializeField]
    private GameObject toSpawn;

    // Start is called before the first frame update
    void Start()
    {
        timer = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Adds the interval instead of resetting to now, so spawns keep a fixed rate; a stall of
        // several intervals spawns one crate per frame until caught up.
        if (Time.time > timer)
        {
            timer += interval;

            Instantiate(toSpawn, AStarGrid.instance.GetRandomFreeNodePos(), Quaternion.identity);
        }
    }
}
