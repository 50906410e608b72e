using UnityEngine;

public class CorpseClearer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Corpse setting: 0 or any unknown value keeps corpses forever, 1 to 3 clear after 0 s, 30
        // s or 120 s.
        switch (PlayerPrefs.GetInt("corpse", 0))
        {
            default: // do nothing
                break;
            case 1: // immediately
                Invoke("Clean", 0);
                break;
            case 2: // 30 seconds
                Invoke("Clean", 30);
                break;
            case 3: //2 minutes
                Invoke("Clean", 120);
                break;
        }
    }

    private void Clean()
    {
        Destroy(gameObject);
    }
}
