/*
 * When the saved "Arena" preference is "Random", fills each spawn position on Start with a wall, a
 * pit or nothing.
 */
using UnityEngine;

public class LevelRandomiser : MonoBehaviour 
{

	private enum SpawnThings { wall, pit, nothing };

	[SerializeField] private SpawnThings[] m_SpawnChanceList;

	[SerializeField] private GameObject m_Wall;
	[SerializeField] private GameObject m_Pit;

	[SerializeField] private Transform[] m_SpawnPositions; 

	// Use this for initialization
	void Start () 
	{
		if (PlayerPrefs.GetString("Arena") == "Random")
		{
			
		foreach (Transform trans in m_SpawnPositions)
		{
			// Random.Range with ints excludes its upper bound, so each list entry is equally
			// likely. Repeats set the weights: with wall, wall, nothing, a position gets a wall
			// two times in three.
			switch (m_SpawnChanceList[Random.Range(0, m_SpawnChanceList.Length)])
			{
				case SpawnThings.wall:
					Instantiate(m_Wall, trans.position, Quaternion.identity);
					break;
				case SpawnThings.pit:
					Instantiate(m_Pit, trans.position, Quaternion.identity);
					break;
				case SpawnThings.nothing:
					break;
			}
		}
		}
	}
}
