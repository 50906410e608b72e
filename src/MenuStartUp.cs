using UnityEngine;

public class MenuStartUp : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		// Undoes any pause left over from a previous scene.
		Time.timeScale = 1;
	}
}
